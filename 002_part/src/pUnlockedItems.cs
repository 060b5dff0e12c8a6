/*
 * Popup that lists unlocked items. After setup and a half-second pause, it squashes the background
 * and scales it back while fading it in. The finished fade calls setupGrid, which adds an
 * UnlockedItem for each entry in UnlockedItemsList and fades in the clipped panel. Done closes the
 * popup through UIPopUp.OnClose, and a clicked item's avatar, name and description go to ShowInfo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class pUnlockedItems : BasicScreen
{
    GameObject grid, unlockItemResource;
    GameObject background;
    GameObject btnDone;
    GameObject clippedPanel;

    public List<GameObject> UnlockedItemsList = new List<GameObject>();

    // Use this for initialization
    void Start()
    {
        StartCoroutine(cStart());
    }

    IEnumerator cStart()
    {
        setupWidgets();

        yield return new WaitForSeconds(0.5f);

        // The real height is saved before shrinking to 0.1, so iTween can scale back to it.
        float bgHeight = background.transform.localScale.y;
        background.transform.localScale = new Vector3(background.transform.localScale.x, 0.1f, background.transform.localScale.z);
        
        TweenAlpha mta = TweenAlpha.Begin(background, 0.2f, 1.0f);
        mta.delay = 0.2f;

        // When the fade ends, TweenAlpha calls setupGrid on this object by name.
        mta.callWhenFinished = "setupGrid";
        mta.eventReceiver = gameObject;

        iTween.ScaleTo(background, iTween.Hash("time", 0.4f, "y", bgHeight, "islocal", true));
        UIEventListener.Get(btnDone).onClick += GetComponent<UIPopUp>().OnClose;
    }

    void setupWidgets()
    {
        grid = Util.utilizer.FindChildByName(transform, "Grid").gameObject;
        
        if(unlockItemResource == null)
        {
            unlockItemResource = (GameObject)Resources.Load("Prefabs/Object/UnlockedItem");
        }

        background = Util.utilizer.FindChildByName(transform, "Bg").gameObject;
        btnDone = Util.utilizer.FindChildByName(transform, "BtnDone").gameObject;
        clippedPanel = Util.utilizer.FindChildByName(transform, "ClippedPanel").gameObject;
        GetComponent<BasicScreen>().Panels.Add(clippedPanel);
    }

    void setupGrid()
    {
        // An empty list leaves the grid empty and the clipped panel unfaded.
        if (UnlockedItemsList.Count < 1)
            return;

        for (int i = 0; i < UnlockedItemsList.Count; i++)
        {
            GameObject item = NGUITools.AddChild(grid, unlockItemResource);
            item.AddComponent<UIDragScrollView>();
            item.GetComponent<UnlockedItem>().Setup(UnlockedItemsList[i]);
            grid.GetComponent<UIGrid>().Reposition();
        }


       // Shifts the grid left by half of 155 per child, offset by half a cell: a cellWidth of 150
       // and three children give 75 − 232.5 = −157.5.
       grid.transform.localPosition = new Vector3(grid.GetComponent<UIGrid>().cellWidth/2 - 155 *  grid.transform.childCount/2f, 0, 0);

        TweenAlpha.Begin(clippedPanel, 0.5f, 1.0f);
    }

    void OnUnlockedItemClicked(GameObject go)
    {
        if(go.GetComponent<UnlockedItem>() != null)
        {
			Util.utilizer.ShowInfo(go.GetComponent<UnlockedItem>().Item.GetComponent<BaseItem>().Avatar, go.GetComponent<UnlockedItem>().Item.GetComponent<BaseItem>().Name, go.GetComponent<UnlockedItem>().Item.GetComponent<BaseItem>().Description, GetComponent<UIPopUp>().ParentScreen, go, 0, null, string.Empty);
        }
    }
}

/*
 * Shows a short-lived notice popup. SetUp resets state, anchors the background around the text and
 * the optional free-diamond button, fades in and plays a zoom-in then zoom-out bounce. When the
 * bounce ends, fadeOut is scheduled after a delay that grows with text length, and the end of the
 * fade deactivates the object. SetText relies on SetUp having already cached the content label.
 */
using UnityEngine;

public class SimpleNoticePad : MonoBehaviour {
    #region Variables
	public GameObject Frame;
	public GameObject BtnGetDiamondFree;
    public Transform TrfGetDiamondFreeBg;
    private GameObject sprtBg;
    private GameObject txtContent;
    private Vector3 startingScale = new Vector3(0.9f, 0.9f, 1);
    private Vector3 zoomInScale = new Vector3(1.02f, 1.02f, 1);
    public int UIDepth = 400;
    /// <summary>
    /// Lets each showing handle at most one click; cleared by a click or when fading starts, reset
    /// by SetUp.
    /// </summary>
    private bool canGetDiamond = true;
    #endregion

    #region Functions
    public void SetUp(bool showBtnGetFreeDiamond = false) {
        canGetDiamond = true;
        // Child lookups happen once and are cached across repeated SetUp calls.
        if(sprtBg == null) {
            sprtBg = Util.utilizer.FindChildByName(Frame.transform, "SprtBg").gameObject;
        }
        if(txtContent == null) {
            txtContent = Util.utilizer.FindChildByName(this.transform, "TxtContent").gameObject;
        }
        if(showBtnGetFreeDiamond) {
            NGUITools.SetActive(BtnGetDiamondFree, true);
            UIEventListener.Get(BtnGetDiamondFree).onClick += OnGetFreeDiamondClicked;
            UIRect rect = sprtBg.GetComponent<UIRect>();
            if(sprtBg.GetComponent<UISprite>() != null) {
                // The background spans the label horizontally and reaches down to the button
                // background, padded 30 on each side, 50 above and 20 below.
                rect.topAnchor.target = txtContent.transform;                    
                rect.bottomAnchor.target = TrfGetDiamondFreeBg.transform;
                rect.rightAnchor.target = txtContent.transform;
                rect.leftAnchor.target = txtContent.transform;
                rect.leftAnchor.absolute = -30;
                rect.rightAnchor.absolute = 30;
                rect.topAnchor.absolute = 50;
                rect.bottomAnchor.absolute = -20;
        		sprtBg.GetComponent<UISprite>().MakePixelPerfect();
            }
        } else {
            NGUITools.SetActive(BtnGetDiamondFree, false);
            UIEventListener.Get(BtnGetDiamondFree).onClick -= OnGetFreeDiamondClicked;
            if(sprtBg.GetComponent<UISprite>() != null) {
                // Without the button, the background just wraps the label with 30 horizontal and
                // 50 vertical padding.
                sprtBg.GetComponent<UISprite>().SetAnchor(txtContent, -30, -50, 30, 50);
            }
        }
        // Cancels a fade still pending from an earlier showing, so a reused popup doesn't vanish
        // early.
        CancelInvoke("fadeOut");
        GetComponent<UIPanel>().depth = UIDepth;
        transform.localScale = startingScale;
        TweenAlpha.Begin(this.gameObject, 0.2f, 1);
        zoom("in");
    }
    public void SetText(string text) {
        if(txtContent.GetComponent<UILabel>() != null && text != null) {
            txtContent.GetComponent<UILabel>().text = text;
            int labelWidth;
            // Japanese counts double width per character: 10 characters give 480, otherwise 240.
            if(Util.utilizer.Language == "ja") {
                labelWidth = 24 * text.Length * 2;                
            }
            else {
                labelWidth = 24 * text.Length;
            }
            float labelMaxWidth = 630;
            float scale = 1;
            // Example: 240 gives 0.38, raised to the 0.6 floor; widths of 630 or more keep 1.
            if(labelWidth < labelMaxWidth) {
                scale = (float)labelWidth / (float)labelMaxWidth;
                if(scale < 0.6f) {
                    scale = 0.6f;
                }
            }
        }
    }
    private void zoom (string method) {
        switch (method) {
        case "in":
            // Grows to 1.02 in 0.1 s, then iTween calls zoom again with "out", producing the
            // bounce.
            iTween.ScaleTo(this.gameObject, iTween.Hash(
                "time", 0.1f,
                "scale", zoomInScale,
                "islocal", true,
                "oncomplete", "zoom",
                "oncompleteparams", "out",
                "oncompletetarget", this.gameObject
                ));
            break;
        case "out":
            // Settles to unit scale over 0.2 s, then starts the reading countdown.
            iTween.ScaleTo(this.gameObject, iTween.Hash(
                "time", 0.2f,
                "scale", Vector3.one,
                "islocal", true,
                "oncomplete", "onInfoShown",
                "oncompletetarget", this.gameObject
                ));
            break;
        default:
            break;
        }
    }
    private void onInfoShown() {
        // A 40-character text stays 40 / 20 + 0.5 = 2.5 seconds before fading.
        Invoke("fadeOut", txtContent.GetComponent<UILabel>().text.Length / 20.0f + 0.5f);
    }
    private void fadeOut() {
        canGetDiamond = false;
        TweenAlpha twAlpha = TweenAlpha.Begin(this.gameObject, 0.3f, 0);
        twAlpha.to = 0f;
        // NGUI calls autoDismiss on eventReceiver when the 0.3 s fade finishes.
        twAlpha.callWhenFinished = "autoDismiss";
        twAlpha.eventReceiver = this.gameObject;
    }
    void autoDismiss() {
        // Also clears a pending fade when the popup is dismissed through the button.
        CancelInvoke("fadeOut");
        NGUITools.SetActiveSelf(this.gameObject, false);
    }  
    void OnGetFreeDiamondClicked(GameObject go) {
        if(canGetDiamond) {
            canGetDiamond = false;
            Util.utilizer.ShowLoading();
            TapjoyPlugin.ShowOffers();
            autoDismiss();
        }
    }
    #endregion
}

/*
 * Animates an NGUI popup in and out and cleans up after it. Start multiplies the tween sizes by
 * the object's local scale, picks the panel to animate, sets its depth, and can add a dimming
 * background and fade the panel in. OnClose fades the background and starts a two-step iTween
 * chain: scale("up") grows the panel slightly, and when that finishes scale("down") shrinks and
 * fades it. destroy then re-enables or closes the parent screen, sends the close callback and
 * removes the popup.
 */
using UnityEngine;

[AddComponentMenu("Game/Util/UIPopUp")]
public class UIPopUp : MonoBehaviour
    {
    /// <summary>
    /// Alpha is the background's target opacity; the background starts at this color with alpha 0
    /// and fades to it.
    /// </summary>
    public Color popupBgColor = new Color(0, 0, 0, 0f);
    /// <summary>
    /// When false, a collider on the background blocks clicks from reaching what lies behind the
    /// popup.
    /// </summary>
    public bool canClickThrough = false;
    public bool autoFadeIn = false;
    private float fadeInDuration = 0.2f;
    private float fadeOutDuration = 0.4f;
    public bool hasTextureBackground = true;

    /// <summary>
    /// Relative factors; Start multiplies them by the object's local scale, so a local scale of 2
    /// turns 1.05 into 2.1.
    /// </summary>
    public Vector3 scaleUpTo = new Vector3(1.05f, 1.05f, 0);
    public Vector3 scaleDownTo = new Vector3(0.1f, 0.1f, 0);
    /// <summary>
    /// The size the panel shrinks to while closing, also scaled by local scale in Start.
    /// </summary>
    private Vector3 mScaleDownTo = new Vector3(0.5f, 0.5f, 0);

    [HideInInspector]
    public GameObject ParentScreen;

    public int UIDepth = 100;
    public int popupDepth = 10;

    private UITexture popupBg;

    public UITexture PopupBg { get { return popupBg; } set { popupBg = value; } }

    /// <summary>
    /// Latches on the first OnClose, so repeated close clicks start only one close animation.
    /// </summary>
    private bool clicked = false;

    //Auto call a function when popup is closed
    [HideInInspector]
    public string OnCloseCallBack;

    /// <summary>
    /// Receives the OnCloseCallBack message in destroy; nothing is sent if it is null.
    /// </summary>
    [HideInInspector]
    public GameObject OnCloseCaller;

    // will close parent (gameObject) popup if it's own popup closes
    public bool WillCloseParentPopup = false;

    // will enable parent screen if it is disabled, default true.
    public bool WillEnableParentOnClose = true;

    /// <summary>
    /// Deactivated when the shrink step of the close animation starts.
    /// </summary>
    public GameObject[] Effects = new GameObject[0];

    private GameObject mainPanel;

    private BoxCollider popupCollider;

    // Use this for initialization
    void Start()
        {

        // Start runs once, so these stay scaled by the local scale the object has at that moment.
        scaleUpTo = new Vector3(scaleUpTo.x * this.transform.localScale.x, scaleUpTo.y * this.transform.localScale.y, 0);
        scaleDownTo = new Vector3(scaleDownTo.x * this.transform.localScale.x, scaleDownTo.y * this.transform.localScale.y, 0);
        mScaleDownTo = new Vector3(mScaleDownTo.x * this.transform.localScale.x, mScaleDownTo.y * this.transform.localScale.y, 0);

        // Own UIPanel first, then a child named "Panel", else the object itself.
        if (GetComponent<UIPanel>() != null)
            mainPanel = this.gameObject;
        else if (Util.utilizer.FindChildByName(transform, "Panel") != null)
            mainPanel = Util.utilizer.FindChildByName(transform, "Panel").gameObject;
        else
            mainPanel = this.gameObject;

        if (mainPanel.GetComponent<UIPanel>() != null) {
            //Adjust UI depth for NGUI
            mainPanel.GetComponent<UIPanel>().depth = UIDepth;
        }


        if (hasTextureBackground)
            {
            drawTextureBackground();

            }

        // The fade calls enableWidgets by name on this object when it finishes.
        if (autoFadeIn) {
            TweenAlpha ta = TweenAlpha.Begin(mainPanel, fadeInDuration, 1);
            ta.callWhenFinished = "enableWidgets";
            ta.eventReceiver = this.gameObject;
        }
        }

    /// <summary>
    /// Lets the screen take clicks again once the fade-in is done.
    /// </summary>
    void enableWidgets()
        {
        if (GetComponent<BasicScreen>() != null)
            GetComponent<BasicScreen>().CanClick = true;
        }


    /// <summary>
    /// Closes the popup. 1st parameter is the gameObject that stands for the "close by button" (the gameObject that sends the message of closing)
    /// </summary>
    /// <param name="go">Go.</param>
    public void OnClose(GameObject go)
        {
        if (!clicked) {
            clicked = true;

            // Any screen except the notice board also dismisses the info pad.
            if (GetComponent<BasicScreen>() != null && GetComponent<BasicScreen>().screenID != BasicScreen.ScreenID.NoticeBoard)
                Util.utilizer.DismissInfoPad();

            if (this.PopupBg != null)
                TweenAlpha.Begin(this.PopupBg.gameObject, 0.1f, 0);
            zoomOut();
            }

        }




    void zoomOut()
        {
        scale("up");
        }

    /// <summary>
    /// Takes "up" or "down"; iTween calls this method again with "down" when "up" completes, so one
    /// call runs the whole close sequence.
    /// </summary>
    void scale(string orientation)
        {

        switch (orientation)
            {

            case "up":
                // Re-resolves the panel in case this runs before Start has set it.
                if (mainPanel == null) {
                    if (Util.utilizer.FindChildByName(transform, "Panel") != null) {
                        mainPanel = Util.utilizer.FindChildByName(transform, "Panel").gameObject;
                        }
                    else
                        mainPanel = this.gameObject;
                    }
                // Time is fadeInDuration / 2, 0.1 seconds by default, and ignores Time.timeScale
                // so it still plays while the game is paused.
                iTween.ScaleTo(mainPanel, iTween.Hash("ignoretimescale", true, "time", (fadeInDuration / 2), "scale", scaleUpTo, "oncomplete", "scale", "oncompleteparams", "down", "oncompletetarget", this.gameObject));
                break;

            case "down":
                if (mainPanel == null) {
                    if (Util.utilizer.FindChildByName(transform, "Panel") != null) {
                        mainPanel = Util.utilizer.FindChildByName(transform, "Panel").gameObject;
                        }
                    else
                        mainPanel = this.gameObject;
                    }


                Util.utilizer.fadeOutPanel(mainPanel, 0.3f, false, 0f);
                // Shrinks over 0.5 seconds, then iTween calls destroy with 0.5, which removes the
                // object half a second later.
                iTween.ScaleTo(mainPanel, iTween.Hash("ignoretimescale", true, "time", 0.5f, "islocal", true, "scale", mScaleDownTo, "oncomplete", "destroy", "oncompleteparams", 0.5f, "oncompletetarget", this.gameObject));

                if (Effects.Length > 0) {
                    for (int i = 0; i < Effects.Length; i++) {
                        NGUITools.SetActive(Effects[i], false);
                        }
                    }
                break;
            default:
                break;
            }
        }

    void drawTextureBackground()
        {
        if (mainPanel == null) {
            // Unlike Start, there is no fallback to the object itself here.
            mainPanel = Util.utilizer.FindChildByName(transform, "Panel").gameObject;
            }
        // The background becomes a widget of the panel at depth -10, below the popup's other
        // widgets.
        PopupBg = NGUITools.AddWidget<UITexture>(mainPanel);
        PopupBg.mainTexture = Util.utilizer.DimCover.GetComponent<UITexture>().mainTexture;
        PopupBg.name = "PopupBackground";
        PopupBg.depth = -10;
        Vector3 ePosition = PopupBg.transform.localPosition;
        ePosition.x = 0;
        ePosition.y = 0;
        PopupBg.material = (Material)Resources.Load("Materials/matPlainColor");
        PopupBg.color = new Color(popupBgColor.r, popupBgColor.g, popupBgColor.b, 0);
        // The large scale lets the dimming texture reach well past the popup's edges.
        PopupBg.transform.localScale = new Vector3(1000, 1600, 0);

        // Waits 0.1 seconds, then fades to the configured alpha over 0.1 seconds.
        TweenAlpha ta = TweenAlpha.Begin(PopupBg.gameObject, 0.1f, popupBgColor.a);
        ta.delay = 0.1f;

        //add collider
        if (canClickThrough == false)
            NGUITools.AddWidgetCollider(PopupBg.gameObject);

        }

    /// <summary>
    /// Removes the background; setDepth recreates it on its next call.
    /// </summary>
    public void resetDepth()
        {
        if (PopupBg != null) {
            NGUITools.Destroy(PopupBg.gameObject);
            }
        }

    public void setDepth(float localDepth)
        {


        // Recreates the background if resetDepth or hasTextureBackground left none.
        if (PopupBg == null) {
            drawTextureBackground();

            }
        // Only z is set, which decides the background's depth; x and y are set to 0.
        PopupBg.transform.localPosition = new Vector3(0, 0, localDepth);

        }

    void destroy(float delay)
        {
        // The parent is touched only if it has a BasicScreen.
        if (ParentScreen != null && ParentScreen.GetComponent<BasicScreen>() != null) {
            if (WillEnableParentOnClose == true)
                ParentScreen.GetComponent<BasicScreen>().CanClick = true;

            // Closing the parent runs its own close animation and callbacks in turn.
            if (WillCloseParentPopup == true && ParentScreen.GetComponent<UIPopUp>() != null) {
                ParentScreen.GetComponent<UIPopUp>().OnClose(this.gameObject);
                }
            }
        if (OnCloseCaller != null) {
            OnCloseCaller.SendMessage(OnCloseCallBack, SendMessageOptions.DontRequireReceiver);
            }
        // Waits for the given delay, so the popup stays in the scene until then.
        Destroy(this.gameObject, delay);
        }
    }

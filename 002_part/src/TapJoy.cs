using UnityEngine;

/// <summary>
/// Bridges the Tapjoy plugin to the game: subscribes in Awake, connects in Start, and forwards
/// earned points to sibling components as "OnTapJoyDiamondEarned".
/// </summary>
public class TapJoy : MonoBehaviour, ITapjoyEvent
    {
    /// <summary>
    /// Placeholder credentials; RequestTapjoyConnect sends these as they stand, so they must be
    /// replaced per app before a connect can succeed.
    /// </summary>
    private string appID = "YOUR_TAPJOY_APP_ID";
    private string appSecretKey = "YOUR_TAPJOY_SECRET_KEY";

    private bool autoRefresh;
    private bool viewIsShowing;

    /// <summary>
    /// Static, so it is shared by every TapJoy instance and keeps its value across scenes;
    /// OnDisable sets it to false.
    /// </summary>
    public static bool AdAvailable = true;
    private TapjoyEvent sampleEvent;
    private static string ENABLE_LOGGING_IOS = "TJC_OPTION_ENABLE_LOGGING";
    private static string ENABLE_LOGGING_ANDROID = "enable_logging";


    /// <summary>
    /// Start runs after Awake, so every handler is already subscribed when the connect request goes
    /// out and its callbacks cannot be missed.
    /// </summary>
    void Start()
        {
        // Attaches this thread to the Java VM before any plugin call reaches Android through JNI.
        if (Application.platform == RuntimePlatform.Android)
            {
            AndroidJNI.AttachCurrentThread();
            }

        // Platform-specific option keys are collected here; on platforms other than Android and
        // iOS no connect request is made at all.
        var connectFlags = new System.Collections.Generic.Dictionary<string, object> ();
        if (Application.platform == RuntimePlatform.Android)
            {
            connectFlags.Add(ENABLE_LOGGING_ANDROID, true);

            // connects to Tapjoy
            TapjoyPlugin.RequestTapjoyConnect (appID, appSecretKey, connectFlags);
            }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            connectFlags.Add (ENABLE_LOGGING_IOS, true);
            connectFlags.Add ("TJC_OPTION_COLLECT_MAC_ADDRESS", "1");

            // connects to Tapjoy
            TapjoyPlugin.RequestTapjoyConnect (appID, appSecretKey, connectFlags);
            }
        // Called on every platform, even when no connect was requested; the balance comes back
        // through HandleGetTapPointsSucceeded, which does nothing with it.
        TapjoyPlugin.GetTapPoints ();
        }

    /// <summary>
    /// Subscribes in Awake so the handlers are in place before Start issues the connect request.
    /// </summary>
    void Awake()
        {
        // listen for connect events
        TapjoyPlugin.connectCallSucceeded += HandleTapjoyConnectSuccess;
        // Each += here has a matching -= in OnDisable; a handler added to one list and not the
        // other stays on the static plugin events after this object is disabled.
        TapjoyPlugin.connectCallFailed += HandleTapjoyConnectFailed;

        // listen for tap points events
        TapjoyPlugin.getTapPointsSucceeded += HandleGetTapPointsSucceeded;
        TapjoyPlugin.getTapPointsFailed += HandleGetTapPointsFailed;
        TapjoyPlugin.spendTapPointsSucceeded += HandleSpendTapPointsSucceeded;
        TapjoyPlugin.spendTapPointsFailed += HandleSpendTapPointsFailed;
        TapjoyPlugin.awardTapPointsSucceeded += HandleAwardTapPointsSucceeded;
        TapjoyPlugin.awardTapPointsFailed += HandleAwardTapPointsFailed;
        TapjoyPlugin.tapPointsEarned += HandleTapPointsEarned;

        // listen for fullscreen ad events
        TapjoyPlugin.getFullScreenAdSucceeded += HandleGetFullScreenAdSucceeded;
        TapjoyPlugin.getFullScreenAdFailed += HandleGetFullScreenAdFailed;

        // listen for Dispaly ad events
        TapjoyPlugin.getDisplayAdSucceeded += HandleGetDisplayAdSucceeded;
        TapjoyPlugin.getDisplayAdFailed += HandleGetDisplayAdFailed;

        // listen for Video ad events
        TapjoyPlugin.videoAdStarted += HandleVideoAdStarted;
        TapjoyPlugin.videoAdFailed += HandleVideoAdFailed;
        TapjoyPlugin.videoAdCompleted += HandleVideoAdCompleted;

        // listen for show events
        TapjoyPlugin.viewOpened += HandleViewOpened;
        TapjoyPlugin.viewClosed += HandleViewClosed;

        // Only the show-failure event of the offer wall is subscribed; no show-succeeded handler
        // exists.
        TapjoyPlugin.showOffersFailed += HandleShowOffersFailed;
        }

    // unregister from listening to events
    void OnDisable()
        {
        // unlisten for connect events
        TapjoyPlugin.connectCallSucceeded -= HandleTapjoyConnectSuccess;
        TapjoyPlugin.connectCallFailed -= HandleTapjoyConnectFailed;

        // unlisten for tap points events
        TapjoyPlugin.getTapPointsSucceeded -= HandleGetTapPointsSucceeded;
        TapjoyPlugin.getTapPointsFailed -= HandleGetTapPointsFailed;
        TapjoyPlugin.spendTapPointsSucceeded -= HandleSpendTapPointsSucceeded;
        TapjoyPlugin.spendTapPointsFailed -= HandleSpendTapPointsFailed;
        TapjoyPlugin.awardTapPointsSucceeded -= HandleAwardTapPointsSucceeded;
        TapjoyPlugin.awardTapPointsFailed -= HandleAwardTapPointsFailed;
        TapjoyPlugin.tapPointsEarned -= HandleTapPointsEarned;

        // unlisten for fullscreen ad events
        TapjoyPlugin.getFullScreenAdSucceeded -= HandleGetFullScreenAdSucceeded;
        TapjoyPlugin.getFullScreenAdFailed -= HandleGetFullScreenAdFailed;

        // unlisten for display ad events
        TapjoyPlugin.getDisplayAdSucceeded -= HandleGetDisplayAdSucceeded;
        TapjoyPlugin.getDisplayAdFailed -= HandleGetDisplayAdFailed;

        // unlisting for video ad events
        TapjoyPlugin.videoAdStarted -= HandleVideoAdStarted;
        TapjoyPlugin.videoAdFailed -= HandleVideoAdFailed;
        TapjoyPlugin.videoAdCompleted -= HandleVideoAdCompleted;

        // unlisting for show events
        TapjoyPlugin.viewOpened -= HandleViewOpened;
        TapjoyPlugin.viewClosed -= HandleViewClosed;

        // unlisting for content events
        TapjoyPlugin.showOffersFailed -= HandleShowOffersFailed;


        // Hides any banner on the way out, and the following line clears the static flag that
        // HandleGetDisplayAdSucceeded reads.
        TapjoyPlugin.HideDisplayAd();
        AdAvailable = false;
        }

    public void HandleTapjoyConnectSuccess()
        {        
        // A successful connect clears the loading indicator; a failed connect leaves it alone.
        Util.utilizer.HideLoading();
        }

    public void HandleTapjoyConnectFailed()
        {
        }

    #region Tapjoy Tap Point Methods

    private void HandleGetTapPointsSucceeded(int points)
        {
        }

    public void HandleGetTapPointsFailed()
        {
        }

    public void HandleSpendTapPointsSucceeded(int points)
        {
        }

    public void HandleSpendTapPointsFailed()
        {
        }

    public void HandleAwardTapPointsSucceeded()
        {
        }

    public void HandleAwardTapPointsFailed()
        {
        }

    // this method will be fired if the user earns tap points
    public void HandleTapPointsEarned(int points)
        {
        // Delivered to every component on this GameObject; with DontRequireReceiver, points are
        // dropped silently if none defines OnTapJoyDiamondEarned.
        SendMessage("OnTapJoyDiamondEarned", points, SendMessageOptions.DontRequireReceiver);
        // the following method shows a default alert for displaying purposes, but we recommend
        // creating your own alert or banner so that it fits into the style of your application so the user isn't abruptly notified
        TapjoyPlugin.ShowDefaultEarnedCurrencyAlert();
        }


    #endregion

    #region Tapjoy FullScreen Ad Methods

    public void HandleGetFullScreenAdSucceeded()
        {
        }

    public void HandleGetFullScreenAdFailed()
        {
        }

    #endregion

    #region Tapjoy Display Ad Methods

    public void HandleGetDisplayAdSucceeded()
        {
        // A banner is shown only when no offer-wall view is open and AdAvailable is false.
        if (!viewIsShowing && !AdAvailable)
            {
            TapjoyPlugin.ShowDisplayAd();
            }
        }

    public void HandleGetDisplayAdFailed()
        {
        }

    #endregion

    #region Tapjoy Video Ad Methods

    // fires when the video content starts to be fetched
    public void HandleVideoAdStarted()
        {
        }

    public void HandleVideoAdFailed()
        {
        }

    public void HandleVideoAdCompleted()
        {
        }

    #endregion

    #region Tapjoy Offerwall Show Methods

    // fires when a view is opened, like the offerwall
    public void HandleViewOpened(TapjoyViewType viewType)
        {
        // Records that a view is open, which stops HandleGetDisplayAdSucceeded from putting a
        // banner over it.
        viewIsShowing = true;
        Util.utilizer.HideLoading();
        }

    // fires when a view is closed, like the offerwall
    // need to check the viewType if there are multiple views you handle
    public void HandleViewClosed(TapjoyViewType viewType)
        {
        viewIsShowing = false;

        Util.utilizer.HideLoading();

        // Requests the balance again after the view closes, so offers completed while it was open
        // get reported back.
        TapjoyPlugin.GetTapPoints();

        // Lets a BasicScreen on this object take clicks again after the view closes.
        if (gameObject.GetComponent<BasicScreen> () != null) {
            gameObject.GetComponent<BasicScreen> ().CanClick = true;
        }
        }

    public void HandleShowOffersFailed()
        {
        }

    #endregion

    #region Tapjoy Event methods

    public void SendEventSucceeded(TapjoyEvent tapjoyEvent, bool contentIsAvailable)
        {
        if (contentIsAvailable)
            {
            tapjoyEvent.Show();
            }
        }

    public void SendEventFailed(TapjoyEvent tapjoyEvent, string error)
        {
        }

    public void ContentDidAppear(TapjoyEvent tapjoyEvent)
        {
        }

    public void ContentDidDisappear(TapjoyEvent tapjoyEvent)
        {
        }

    public void DidRequestAction(TapjoyEvent tapjoyEvent, TapjoyEventRequest request)
        {
        // Marks the request as completed straight away; nothing from the request is acted on.
        request.EventRequestCompleted();
        }

    #endregion
    }

/*
 * Runs a pop-up shop that lists six packs of one kind, picked by ShopType when Start runs: quest
 * scrolls or coin packs paid for with diamonds, or diamond packs bought through Android in-app
 * billing. Start wires the back button, and then a coroutine spawns six ConsumableItem children
 * into the grid, fills each one in, fades the panel in and only then sets CanClick. A click stores
 * chosenConsumableItem, moves one shared highlight sprite onto it and starts the purchase path for
 * the shop type. Scrolls and coins are checked against the diamond balance, confirmed in a
 * GenericConfirm popup that calls back by method name, and then settled with a server request.
 * Diamond packs are settled after the billing dialog returns, when OnApplicationPause reloads the
 * inventory and the receipt is sent to the server. chosenConsumableItem, diamond_old and CanClick
 * are the state these asynchronous steps share.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;
using System.Collections.Generic;

/// <summary>
/// CanClick comes from BasicScreen; while a purchase is pending, this screen and any BasicScreen on
/// the root are both locked, and each failure path below unlocks both again.
/// </summary>
public class ConsumableShop : BasicScreen
{
	/// <summary>
	/// Product ids registered with the billing manager; pack index 0 to 5 in presetDiamondPacks,
	/// OnDiamondPackPurchase and both diamond_value switches pairs with these ids in this order.
	/// </summary>
	private const string DIAMOND7 = "diamond7";
	private const string DIAMOND15 = "diamond15";
	private const string DIAMOND40 = "diamond40";
	private const string DIAMOND100 = "diamond100";
	private const string DIAMOND217 = "diamond217";
	private const string DIAMOND320 = "diamond320";

    #region Variables
    /// <summary>
    /// Looked up in setup, so every path that closes the shop through it needs setup to have run
    /// first.
    /// </summary>
    UIPopUp uiPopup;
    public GameObject Panel;
    public GameObject ConsumablePanel;
    public GameObject Grid;
    public GameObject BtnBack;

    public GameObject BtnBuy;
    public GameObject BtnDiamondPlus;
    public GameObject BtnGetDiamondFree;
    public UILabel TxtDiamond;
    public GameObject Loading;

    /// <summary>
    /// Chooses which pack set Start builds and which purchase branch a click takes; it is
    /// QuestScroll unless the instance sets another value.
    /// </summary>
    public BaseItem.ItemTypes ShopType = BaseItem.ItemTypes.QuestScroll;
    /// <summary>
    /// One highlight sprite made on the first accepted click and then moved to each later
    /// selection, so only one item shows as selected.
    /// </summary>
    UISprite sprtSelectedBackground;
    /// <summary>
    /// The last clicked item; confirm callbacks, server coroutines and the billing resume handler
    /// all read it later, so it must stay set until they finish.
    /// </summary>
    GameObject chosenConsumableItem;
    /// <summary>
    /// Loaded once in setup; its CellBg child also supplies the atlas and base sprite name for the
    /// highlight.
    /// </summary>
    GameObject ConsumableItemResource; //Prefab

    /// <summary>
    /// Diamond balance saved before a quest, coin or TapJoy change and passed to
    /// Util.sendLogDiamond once that change succeeds.
    /// </summary>
    int diamond_old;

    /// <summary>
    /// Handed to loadStore in initPurchase when the billing connection starts.
    /// </summary>
    private string base64EncodedPublicKey = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
    #endregion

    #region Unity methods
    void Start()
    {
        // Stays false until a grid coroutine finishes, so clicks on half-built items are ignored.
        CanClick = false;
        if (Util.checkNetwork(Panel))
            Util.updateUserInfo();

        // Must run before the check below, because that early exit closes through uiPopup.
        setup();

        // When this reports true, the billing manager is torn down and the shop closes at once,
        // before any grid is built.
        if (Util.checkBlackApps())
        {
            onDispose();
            uiPopup.OnClose(gameObject);
            uiPopup.WillEnableParentOnClose = true;
            return;
        }

        // Any other ShopType builds no grid, so CanClick stays false and even the back button does
        // nothing.
        switch (ShopType)
        {
            case BaseItem.ItemTypes.QuestScroll:

                // Each analytics call is wrapped in TrackSession(true) and TrackSession(false),
                // here and at every later tracking call.
                GoogleAnalytics.instance.TrackSession(true);
                GoogleAnalytics.instance.TrackAppview("BuyQuest Screen");
                GoogleAnalytics.instance.TrackSession(false);

                setupQuestScrolls();
                break;

            case BaseItem.ItemTypes.Coin:

                GoogleAnalytics.instance.TrackSession(true);
                GoogleAnalytics.instance.TrackAppview("BuyCoin Screen");
                GoogleAnalytics.instance.TrackSession(false);

                setupCoinPacks();
                break;

            case BaseItem.ItemTypes.Diamond:

                // Registers the products and starts the store connection while the grid coroutine
                // runs; leftover purchases are consumed later through OnBillingConnected and
                // OnRetriveProductsFinished.
                initPurchase();

				GoogleAnalytics.instance.TrackSession(true);
				GoogleAnalytics.instance.TrackAppview("BuyDiamond Screen");
				GoogleAnalytics.instance.TrackSession(false);

                setupDiamondPacks();
				
                // Diamond shops hide the plus button and show the free-diamond button in its
                // place.
                NGUITools.SetActive(BtnDiamondPlus, false);
                NGUITools.SetActive(BtnGetDiamondFree, true);
				
                // Set here and cleared in onClose, so it is true only while a diamond shop is
                // open.
                TapJoy.AdAvailable = true;
                TapjoyPlugin.GetDisplayAd();
				
                UIEventListener.Get(BtnGetDiamondFree.gameObject).onClick += OnTapjoyShow;
                // Its own TapJoy hands it the points earned and its clicks back when the offer wall closes.
                if (GetComponent<TapJoy>() == null)
                    gameObject.AddComponent<TapJoy>();

                // The popup calls onClose on this object by name when it closes; only the diamond
                // branch registers this, so only it hides the display ad.
                uiPopup.OnCloseCallBack = "onClose";
                uiPopup.OnCloseCaller = gameObject;
                break;
			
        }
    }
    #endregion

    #region BasicScreen methods
    /// <summary>
    /// Caches the popup, wires the back button, loads the item prefab and shows the current diamond
    /// balance.
    /// </summary>
    void setup()
    {
        uiPopup = (UIPopUp)gameObject.GetComponent(typeof(UIPopUp));

        UIEventListener.Get(BtnBack.gameObject).onClick += OnBackClicked;

        // Loaded only when no prefab is assigned yet, so a prefab set beforehand is kept.
        if (ConsumableItemResource == null)
            ConsumableItemResource = (GameObject)Resources.Load("Prefabs/Object/ConsumableItem");

        TxtDiamond.text = Util.utilizer.playerData.Diamond.ToString();
    }
    #endregion

    #region QuestScroll methods
    void setupQuestScrolls()
    {
        StartCoroutine(cSetupQuestScrollsGrid());
    }

    /// <summary>
    /// Adds six items 0.01 s apart, about 0.06 s in all plus frame timing, and applies pack values
    /// only after every child exists.
    /// </summary>
    IEnumerator cSetupQuestScrollsGrid()
    {
        for (int i = 0; i < 6; i++)
        {
            GameObject consumableItem = NGUITools.AddChild(Grid, ConsumableItemResource);
            // Repositions after each add so each new item takes its grid slot at once instead of
            // stacking at the origin.
            Grid.GetComponent<UIGrid>().Reposition();
            UIEventListener.Get(consumableItem.gameObject).onClick += OnConsumableItemClicked;
            yield return new WaitForSeconds(0.01f);
        }

        // Indexes children 0 to 5 directly, so it relies on the loop above having created exactly
        // six.
        presetQuestScrolls();
        // Fades the loading overlay out and the panel in, and only then accepts clicks.
        TweenAlpha.Begin(Loading, 0.2f, 0f);
        Util.utilizer.fadeInPanel(ConsumablePanel, 0.2f, 0.2f);
        CanClick = true;
    }

    /// <summary>
    /// Child order is creation order, so the third argument, 0 to 5, follows the grid from first to
    /// last slot; the first two set this pack's values in ConsumableItem.
    /// </summary>
    void presetQuestScrolls()
    {
        Grid.transform.GetChild(0).GetComponent<ConsumableItem>().SetUp(1, 2, 0);
        Grid.transform.GetChild(1).GetComponent<ConsumableItem>().SetUp(3, 7, 1);
        Grid.transform.GetChild(2).GetComponent<ConsumableItem>().SetUp(6, 15, 2);
        Grid.transform.GetChild(3).GetComponent<ConsumableItem>().SetUp(9, 25, 3);
        Grid.transform.GetChild(4).GetComponent<ConsumableItem>().SetUp(15, 37, 4);
        Grid.transform.GetChild(5).GetComponent<ConsumableItem>().SetUp(30, 70, 5);
    }
    #endregion

    #region CoinPack methods
    void setupCoinPacks()
    {
        StartCoroutine(cSetupCoinPacksGrid());
    }

    /// <summary>
    /// Same build as the quest grid, except that each item is marked as a Coin item before it is
    /// positioned.
    /// </summary>
    IEnumerator cSetupCoinPacksGrid()
    {
        for (int i = 0; i < 6; i++)
        {
            GameObject consumableItem = NGUITools.AddChild(Grid, ConsumableItemResource);
            consumableItem.GetComponent<ConsumableItem>().ItemType = BaseItem.ItemTypes.Coin;
            Grid.GetComponent<UIGrid>().Reposition();
            UIEventListener.Get(consumableItem.gameObject).onClick += OnConsumableItemClicked;
            yield return new WaitForSeconds(0.01f);
        }

        presetCoinPacks();
        TweenAlpha.Begin(Loading, 0.2f, 0f);
        Util.utilizer.fadeInPanel(ConsumablePanel, 0.2f, 0.2f);
        CanClick = true;
    }

    /// <summary>
    /// Same layout as the quest presets; the third argument is also the package_id that
    /// coinPackPurchase sends.
    /// </summary>
    void presetCoinPacks()
    {
        Grid.transform.GetChild(0).GetComponent<ConsumableItem>().SetUp(5, 5000, 0);
        Grid.transform.GetChild(1).GetComponent<ConsumableItem>().SetUp(9, 11000, 1);
        Grid.transform.GetChild(2).GetComponent<ConsumableItem>().SetUp(18, 24000, 2);
        Grid.transform.GetChild(3).GetComponent<ConsumableItem>().SetUp(25, 39000, 3);
        Grid.transform.GetChild(4).GetComponent<ConsumableItem>().SetUp(40, 70000, 4);
        Grid.transform.GetChild(5).GetComponent<ConsumableItem>().SetUp(85, 150000, 5);
    }
    #endregion

    #region DiamondPacks methods
    void setupDiamondPacks()
    {
        StartCoroutine(cSetupDiamondPacksGrid());
    }

    /// <summary>
    /// Waits 0.5 s between items, so six items take about 3 s before presetDiamondPacks runs and
    /// clicks unlock.
    /// </summary>
    IEnumerator cSetupDiamondPacksGrid()
    {
        for (int i = 0; i < 6; i++)
        {
            GameObject consumableItem = NGUITools.AddChild(Grid, ConsumableItemResource);
            consumableItem.GetComponent<ConsumableItem>().ItemType = BaseItem.ItemTypes.Diamond;
            Grid.GetComponent<UIGrid>().Reposition();
            UIEventListener.Get(consumableItem.gameObject).onClick += OnConsumableItemClicked;
            yield return new WaitForSeconds(0.5f);
        }

        presetDiamondPacks();
        TweenAlpha.Begin(Loading, 0.2f, 0f);
        Util.utilizer.fadeInPanel(ConsumablePanel, 0.2f, 0.2f);
        CanClick = true;
    }

    void presetDiamondPacks()
    {
        // The first argument is a float here, unlike the integer first arguments of the quest and
        // coin presets.
        Grid.transform.GetChild(0).GetComponent<ConsumableItem>().SetUp(0.99f, 7, 0);
        Grid.transform.GetChild(1).GetComponent<ConsumableItem>().SetUp(1.99f, 15, 1);
        Grid.transform.GetChild(2).GetComponent<ConsumableItem>().SetUp(4.99f, 40, 2);
        Grid.transform.GetChild(3).GetComponent<ConsumableItem>().SetUp(12.99f, 100, 3);
        Grid.transform.GetChild(4).GetComponent<ConsumableItem>().SetUp(27.99f, 217, 4);
        Grid.transform.GetChild(5).GetComponent<ConsumableItem>().SetUp(41.99f, 320, 5);
    }
    #endregion

    #region ConsumableShop methods

    /// <summary>
    /// Does nothing until CanClick is true; an accepted click both selects the item and starts the
    /// purchase flow for ShopType, with no separate buy step.
    /// </summary>
    void OnConsumableItemClicked(GameObject go)
    {
        if (CanClick)
        {
            chosenConsumableItem = go;

            // Built on the first click only; it copies the prefab CellBg atlas and appends
            // "_select" to its sprite name, and depth -1 draws it below widgets at depth 0 or
            // more.
            if (sprtSelectedBackground == null)
            {
                UISprite sprtBackground = Util.utilizer.FindChildByName(ConsumableItemResource.transform, "CellBg").GetComponent<UISprite>();
                sprtSelectedBackground = NGUITools.AddWidget<UISprite>(go);
                sprtSelectedBackground.atlas = sprtBackground.atlas;
                sprtSelectedBackground.spriteName = sprtBackground.spriteName + "_select";
                sprtSelectedBackground.depth = -1;
                sprtSelectedBackground.MakePixelPerfect();
            }
            
            // Moves the shared highlight under the clicked item, including on the first click.
            StartCoroutine(cSetSelectedBgPos(go, sprtSelectedBackground));

            switch (ShopType)
            {
                case BaseItem.ItemTypes.QuestScroll:
                    OnQuestScrollPurchase(go);
                    break;

                case BaseItem.ItemTypes.Coin:
                    OnCoinPackPurchase(go);
                    break;

                case BaseItem.ItemTypes.Diamond:
                    OnDiamondPackPurchase();
                    break;
            }
        }
    }

    /// <summary>
    /// Locks clicks before the balance check and unlocks them if the balance is short; for example,
    /// a balance of 5 against an ItemCost of 7 fails 5 &gt;= 7 and shows the not-enough notice.
    /// </summary>
    void OnQuestScrollPurchase(GameObject go)
    {
        if (CanClick)
        {
            if (chosenConsumableItem == null)
            {
                Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.select_item"), new Vector3(0, transform.localPosition.y, 0), null);
                return;
            }
            CanClick = false;
            if (transform.root.GetComponent<BasicScreen>() != null)
            {
                transform.root.GetComponent<BasicScreen>().CanClick = false;
            }

            if (Util.utilizer.playerData.Diamond >= chosenConsumableItem.GetComponent<ConsumableItem>().ItemCost)
            {
                // The confirm popup is a child of Panel and points back here; SetUp gets this
                // object and the method name, so confirming calls onQuestPurchaseConfirm.
                GameObject panel = (GameObject)NGUITools.AddChild(Panel, Util.utilizer.getScreen(ScreenID.GenericConfirm));
                panel.GetComponent<GenericConfirm>().ShowQuantityOnIcon = true;
                panel.GetComponent<GenericConfirm>().ItemQuantity = chosenConsumableItem.GetComponent<ConsumableItem>().ItemNum;
                panel.GetComponent<UIPopUp>().ParentScreen = gameObject;
                panel.GetComponent<UIPopUp>().WillEnableParentOnClose = false;

                string message = LanguageManager.Instance.GetTextValue("message.confirm_purchase_quest");

                // Fills the localized template's [quantity] token with ItemNum, so an ItemNum of
                // 15 puts "15" in the message.
                message = message.Replace("[quantity]", chosenConsumableItem.GetComponent<ConsumableItem>().ItemNum.ToString());

                panel.GetComponent<GenericConfirm>().SetUp(
                                                            chosenConsumableItem.GetComponent<ConsumableItem>().SprtAvatar,
                                                            message,
                                                                gameObject, "onQuestPurchaseConfirm");
            }
            else
            {
                CanClick = true;
                if (transform.root.GetComponent<BasicScreen>() != null)
                {
                    transform.root.GetComponent<BasicScreen>().CanClick = true;
                }
                Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.not_enough_diamond"), new Vector3(0, transform.localPosition.y, 0), null);
            }
        }
    }

    /// <summary>
    /// Runs after the user confirms; it repeats the check that can close the shop and then spends
    /// the cost through the server, with success and failure handled by the named callbacks.
    /// </summary>
    void onQuestPurchaseConfirm()
    {
        if (Util.checkBlackApps())
        {
            onDispose();
            uiPopup.OnClose(gameObject);
            uiPopup.WillEnableParentOnClose = true;
            return;
        }

        if (Util.checkNetwork(Panel))
        {
            // Saved before the request so the success log can report the balance the spend started
            // from.
            diamond_old = Util.utilizer.playerData.Diamond;
            StartCoroutine(Util.updateDiamond(gameObject, 
                                                -(int)chosenConsumableItem.GetComponent<ConsumableItem>().ItemCost,
                                                "onQuestPurchaseSuccessful", 
                                                null, 
                                                "onDiamondUpdateFailed")); //Update Diamond
        }
        else
        {
            // Offline: hides the loading overlay and unlocks both screens, and the purchase does
            // not go ahead.
            Util.utilizer.HideLoading();
            CanClick = true;
            if (transform.root.GetComponent<BasicScreen>() != null)
            {
                transform.root.GetComponent<BasicScreen>().CanClick = true;
            }
        }
    }

    /// <summary>
    /// Named success callback of Util.updateDiamond; it adds ItemNum to MyQuests locally, saves,
    /// notifies, tracks, logs and closes the shop.
    /// </summary>
    void onQuestPurchaseSuccessful()
    {
        GameSettings gameSettings = (GameSettings)Util.utilizer.GetComponent<GameSettings>();
        Util.utilizer.playerData.MyQuests += chosenConsumableItem.GetComponent<ConsumableItem>().ItemNum;
        // The count is appended after the localized notice text, not put into a placeholder.
        Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.get_quest") + chosenConsumableItem.GetComponent<ConsumableItem>().ItemNum, new Vector3(0, transform.localPosition.y, 0), null);
        gameSettings.SavePlayerProperties();

        GoogleAnalytics.instance.TrackSession(true);
        GoogleAnalytics.instance.TrackEvent("ClickBtn", "Buy " + chosenConsumableItem.GetComponent<ConsumableItem>().ItemNum + " Quest",
                            "ClickBtn", 0);
        GoogleAnalytics.instance.TrackSession(false);

        StartCoroutine(Util.sendLogDiamond("Buy " + chosenConsumableItem.GetComponent<ConsumableItem>().ItemNum + " Quest", diamond_old, "Buy Quest"));

        uiPopup.OnClose(gameObject);
        uiPopup.WillEnableParentOnClose = true;
    }

    /// <summary>
    /// Same flow as OnQuestPurchaseConfirm, but the confirm popup shows no quantity on its icon and
    /// calls onCoinPurchaseConfirm.
    /// </summary>
    void OnCoinPackPurchase(GameObject go)
    {
        if (CanClick)
        {
            if (chosenConsumableItem == null)
            {
                Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.select_item"), new Vector3(0, transform.localPosition.y, 0), null);
                return;
            }
            CanClick = false;
            if (transform.root.GetComponent<BasicScreen>() != null)
            {
                transform.root.GetComponent<BasicScreen>().CanClick = false;
            }

            if (Util.utilizer.playerData.Diamond >= chosenConsumableItem.GetComponent<ConsumableItem>().ItemCost)
            {
                GameObject panel = (GameObject)NGUITools.AddChild(Panel, Util.utilizer.getScreen(ScreenID.GenericConfirm));
                panel.GetComponent<UIPopUp>().ParentScreen = gameObject;
                panel.GetComponent<UIPopUp>().WillEnableParentOnClose = false;

                string message = LanguageManager.Instance.GetTextValue("message.confirm_purchase_coin");

                message = message.Replace("[quantity]", chosenConsumableItem.GetComponent<ConsumableItem>().ItemNum.ToString());

                panel.GetComponent<GenericConfirm>().SetUp(
                                                            chosenConsumableItem.GetComponent<ConsumableItem>().SprtAvatar,
                                                            message,
                                                                gameObject, "onCoinPurchaseConfirm");
            }
            else
            {
                CanClick = true;
                if (transform.root.GetComponent<BasicScreen>() != null)
                {
                    transform.root.GetComponent<BasicScreen>().CanClick = true;
                }
                Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.not_enough_diamond"), new Vector3(0, transform.localPosition.y, 0), null);
            }
        }
    }

    /// <summary>
    /// Runs after the user confirms; it repeats the check that can close the shop and, when online,
    /// starts the server purchase using the pack's Index.
    /// </summary>
    void onCoinPurchaseConfirm()
    {
        if (Util.checkBlackApps())
        {
            onDispose();
            uiPopup.OnClose(gameObject);
            uiPopup.WillEnableParentOnClose = true;
            return;
        }

        if (Util.checkNetwork(Panel))
        {
            StartCoroutine(coinPackPurchase(chosenConsumableItem.GetComponent<ConsumableItem>().Index));
        }
        else
        {
            CanClick = true;
            if (transform.root.GetComponent<BasicScreen>() != null)
            {
                transform.root.GetComponent<BasicScreen>().CanClick = true;
            }
        }
    }

    /// <summary>
    /// Asks the server to buy the pack and then overwrites the local coin and diamond totals with
    /// the values in the response, instead of adding to them.
    /// </summary>
    IEnumerator coinPackPurchase(int package_id)
    {
        // Captured before the request so the later log carries the pre-purchase balance.
        diamond_old = Util.utilizer.playerData.Diamond;

        WWWForm form = new WWWForm();
        form.AddField("method_id", "16");
        form.AddField("package_id", package_id);

        WWW www = Util.Execute(form, Panel);

        yield return www;

        // If the request check fails, nothing below runs and this coroutine itself does not unlock
        // the clicks.
        if (Util.checkRequest(www, Panel))
        {
            GameSettings gameSettings = (GameSettings)Util.utilizer.GetComponent<GameSettings>();

            IDictionary response = (IDictionary)Json.Deserialize(www.text);
            IList dat = (IList)response["dat"];
            // With several entries in dat the last one wins; an empty list leaves both balances as
            // they were but still saves, notifies and closes.
            for (int i = 0; i < dat.Count; i++)
            {
                IDictionary data = (IDictionary)dat[i];
                // Converting through ToString accepts numbers or numeric strings from the JSON;
                // any other text makes ToInt32 throw.
                Util.utilizer.playerData.Coin = System.Convert.ToInt32(data["coin"].ToString());
                Util.utilizer.playerData.Diamond = System.Convert.ToInt32(data["current_diamond"].ToString());
            }
            gameSettings.SavePlayerProperties();
            Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.get_coin") + chosenConsumableItem.GetComponent<ConsumableItem>().ItemNum, new Vector3(0, transform.localPosition.y, 0), null);

			GoogleAnalytics.instance.TrackSession(true);
            GoogleAnalytics.instance.TrackEvent("ClickBtn", "Buy " + chosenConsumableItem.GetComponent<ConsumableItem>().ItemNum + " Coin",
                                "ClickBtn", 0);
            GoogleAnalytics.instance.TrackSession(false);

            StartCoroutine(Util.sendLogDiamond("Buy " + chosenConsumableItem.GetComponent<ConsumableItem>().ItemNum + " Coin", diamond_old, "Buy Coin"));

            uiPopup.OnClose(gameObject);
            uiPopup.WillEnableParentOnClose = true;
        }
    }

    /// <summary>
    /// Reparents the highlight to the clicked item and centres it at local (0, 0) while keeping its
    /// z, then after 0.2 s snaps it to pixel-perfect size again.
    /// </summary>
    IEnumerator cSetSelectedBgPos(GameObject selectedItem, UISprite selectedBackground)
    {
        selectedBackground.transform.parent = selectedItem.transform;
        Vector3 goPos = selectedBackground.transform.localPosition;
        goPos.x = 0;
        goPos.y = 0;
        selectedBackground.transform.localPosition = goPos;
        yield return new WaitForSeconds(0.2f);
        selectedBackground.MakePixelPerfect();
    }
    #endregion

    #region In-App-Purchase methods

    /// <summary>
    /// Registers all six ids, attaches the three listeners and then starts the store, so the
    /// setup-finished event has a handler whenever it fires.
    /// </summary>
    void initPurchase()
    {
        AndroidInAppPurchaseManager.instance.addProduct(DIAMOND7);
        AndroidInAppPurchaseManager.instance.addProduct(DIAMOND15);
        AndroidInAppPurchaseManager.instance.addProduct(DIAMOND40);
        AndroidInAppPurchaseManager.instance.addProduct(DIAMOND100);
        AndroidInAppPurchaseManager.instance.addProduct(DIAMOND217);
        AndroidInAppPurchaseManager.instance.addProduct(DIAMOND320);

        AndroidInAppPurchaseManager.instance.addEventListener("on_product_purchased", OnProductPurchased);
        AndroidInAppPurchaseManager.instance.addEventListener("on_product_consumed", OnProductConsumed);
        AndroidInAppPurchaseManager.instance.addEventListener("on_billing_setup_finished", OnBillingConnected);

        AndroidInAppPurchaseManager.instance.loadStore(base64EncodedPublicKey);        
    }

    /// <summary>
    /// Maps the selected Index to its product id and opens the billing dialog; the result is not
    /// read here but when the app resumes, in OnApplicationPause.
    /// </summary>
    void OnDiamondPackPurchase()
    {
        if (CanClick)
        {
            if (chosenConsumableItem == null)
            {
                Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.select_item"), new Vector3(0, transform.localPosition.y, 0), null);
                return;
            }

            // Checked here as well as in Start, so the shop can still close if the check starts
            // reporting true after opening.
            if (Util.checkBlackApps())
            {
                onDispose();
                uiPopup.OnClose(gameObject);
                uiPopup.WillEnableParentOnClose = true;
                return;
            }

            CanClick = false;

            // An Index outside 0 to 5 matches no case and starts no purchase.
            switch (chosenConsumableItem.GetComponent<ConsumableItem>().Index)
            {
                case 0:
                    // A product the inventory still lists as purchased is not bought again;
                    // OnRetriveProductsFinished consumes such leftovers after billing connects.
                    if (!AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(DIAMOND7))
					{
                        AndroidInAppPurchaseManager.instance.purchase(DIAMOND7);
					}
					break;

                case 1:
                    if (!AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(DIAMOND15))
					{
						AndroidInAppPurchaseManager.instance.purchase(DIAMOND15);
					}
					break;

                case 2:
                    if (!AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(DIAMOND40))
					{
						AndroidInAppPurchaseManager.instance.purchase(DIAMOND40);
					}
					break;

                case 3:
					if (!AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(DIAMOND100))
					{
						AndroidInAppPurchaseManager.instance.purchase(DIAMOND100);
					}
					break;

                case 4:
					if (!AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(DIAMOND217))
					{
						AndroidInAppPurchaseManager.instance.purchase(DIAMOND217);
					}
					break;

                case 5:
					if (!AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(DIAMOND320))
					{
						AndroidInAppPurchaseManager.instance.purchase(DIAMOND320);
					}
					break;
            }
        }
        // Also runs after a purchase has been requested, and after CanClick was already false on
        // entry, so clicks are open while the dialog shows until OnApplicationPause locks them on
        // resume.
        CanClick = true;
    }

    /// <summary>
    /// Left empty; a completed purchase is detected by reloading the inventory in
    /// OnRetriveProducts2Finised instead.
    /// </summary>
    void OnProductPurchased(CEvent e)
    {
    }

    /// <summary>
    /// Runs on every pause and resume; only a resume with network in a diamond shop reloads product
    /// details, and clicks stay locked until that reload reports back.
    /// </summary>
    void OnApplicationPause(bool value)
    {
        //receive event when Android returns from the in-app-purchase dialog
        //continue consuming the item

        if (ShopType == BaseItem.ItemTypes.Diamond &&
            value == false && Util.checkNetwork(Panel))
        {
            CanClick = false;
            AndroidInAppPurchaseManager.instance.retrieveProducDetails();
            // Attached after the request; the handler removes itself, so each qualifying resume
            // leaves at most one such listener.
            AndroidInAppPurchaseManager.instance.addEventListener("on_retrieve_produc_finished", OnRetriveProducts2Finised);
        }
    }

    /// <summary>
    /// After the inventory reloads, the selected pack counts as bought only if its product id shows
    /// as purchased; then the receipt is verified with the server, otherwise the purchase counts as
    /// cancelled.
    /// </summary>
    void OnRetriveProducts2Finised(CEvent e)
    {
        CanClick = true;
        AndroidInAppPurchaseManager.instance.removeEventListener("on_retrieve_produc_finished", OnRetriveProducts2Finised);

        bool isconsume = false;

        GoogleAnalytics.instance.TrackSession(true);

        // With no selected item, only the unlock and listener removal above take effect.
        if (chosenConsumableItem != null)
        {
            switch (chosenConsumableItem.GetComponent<ConsumableItem>().Index)
            {
                case 0:
                    if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(DIAMOND7))
                    {
						isconsume = true;
                        // Reports the product id with a fixed price figure, quantity 1 and
                        // currency code JPY; each case passes its own figure.
                        GoogleAnalytics.instance.TrackItem("Buy Diamond (Android)", "Buy Diamond (Android)", DIAMOND7, DIAMOND7, 99.000000, 1, "JPY");
                    }
                    break;

                case 1:
                    if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(DIAMOND15))
                    {
						isconsume = true;
                        GoogleAnalytics.instance.TrackItem("Buy Diamond (Android)", "Buy Diamond (Android)", DIAMOND15, DIAMOND15, 199.000000, 1, "JPY");
                    }
                    break;

                case 2:
                    if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(DIAMOND40))
                    {
						isconsume = true;
                        GoogleAnalytics.instance.TrackItem("Buy Diamond (Android)", "Buy Diamond (Android)", DIAMOND40, DIAMOND40, 499.000000, 1, "JPY");
                    }
                    break;

                case 3:
                    if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(DIAMOND100))
                    {
						isconsume = true;
                        GoogleAnalytics.instance.TrackItem("Buy Diamond (Android)", "Buy Diamond (Android)", DIAMOND100, DIAMOND100, 1299.000000, 1, "JPY");
                    }
                    break;

                case 4:
                    if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(DIAMOND217))
                    {
						isconsume = true;
                        GoogleAnalytics.instance.TrackItem("Buy Diamond (Android)", "Buy Diamond (Android)", DIAMOND217, DIAMOND217, 2799.000000, 1, "JPY");
                    }
                    break;

                case 5:
                    if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(DIAMOND320))
                    {
						isconsume = true;
                        GoogleAnalytics.instance.TrackItem("Buy Diamond (Android)", "Buy Diamond (Android)", DIAMOND320, DIAMOND320, 4199.000000, 1, "JPY");
                    }
                    break;

            }

            GoogleAnalytics.instance.TrackSession(false);

            if (isconsume == true)
            {
                StartCoroutine(checkPurchaseWithNinjaServer());
            }
            else
            {
                Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.purchase_cancel"), new Vector3(0, 0, 0), null);
                // Also removes every listener attached to the billing manager in this shop.
                onDispose();
            }
        }
    }

    void OnProductConsumed(CEvent e)
    {
    }

    /// <summary>
    /// One-shot handler for billing setup; only a successful result goes on to reload product
    /// details, and a failed one stops here with no leftovers consumed.
    /// </summary>
    void OnBillingConnected(CEvent e)
    {
        BillingResult result = e.data as BillingResult;
        AndroidInAppPurchaseManager.instance.removeEventListener("on_billing_setup_finished", OnBillingConnected);
        if (result.isSuccess)
        {
            AndroidInAppPurchaseManager.instance.retrieveProducDetails();
            AndroidInAppPurchaseManager.instance.addEventListener("on_retrieve_produc_finished", OnRetriveProductsFinished);
        }
    }

    /// <summary>
    /// Consumes every diamond product the inventory lists as purchased, so a pack left over from an
    /// earlier session no longer blocks a new purchase in OnDiamondPackPurchase.
    /// </summary>
    void OnRetriveProductsFinished(CEvent e)
    {
        AndroidInAppPurchaseManager.instance.removeEventListener("on_retrieve_produc_finished", OnRetriveProductsFinished);

        if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(DIAMOND7))
        {
            AndroidInAppPurchaseManager.instance.consume(DIAMOND7);
        }

        if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(DIAMOND15))
        {
            AndroidInAppPurchaseManager.instance.consume(DIAMOND15);
        }

        if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(DIAMOND40))
        {
            AndroidInAppPurchaseManager.instance.consume(DIAMOND40);
        }

        if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(DIAMOND100))
        {
            AndroidInAppPurchaseManager.instance.consume(DIAMOND100);
        }

        if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(DIAMOND217))
        {
            AndroidInAppPurchaseManager.instance.consume(DIAMOND217);
        }

        if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(DIAMOND320))
        {
            AndroidInAppPurchaseManager.instance.consume(DIAMOND320);
        }
    }
    //check purchase with Ninja Server
    IEnumerator checkPurchaseWithNinjaServer()
    {
        // Sends the receipt to the server, which replies with a diamond total; offline, it only
        // unlocks both screens.
        if (Util.checkNetwork(Panel))
        {
            WWWForm form = new WWWForm();
            form.AddField("method_id", "22");
            // Uses the purchase at position 0 of the inventory list for both the signed data and
            // the signature.
            form.AddField("signed_data", AndroidInAppPurchaseManager.instance.inventory.purchases[0].originalJson);
            form.AddField("signature", AndroidInAppPurchaseManager.instance.inventory.purchases[0].signature);

            WWW www = Util.Execute(form, Panel);

            yield return www;

            // The shop closes as soon as any response arrives, before the result is checked, so
            // the error and failure branches below also run with the shop closed.
            uiPopup.OnClose(gameObject);
            uiPopup.WillEnableParentOnClose = true;

            if (Util.checkRequest(www, Panel))
            {
                IDictionary data = (IDictionary)Json.Deserialize(www.text);
                // The server total counts as a grant only if it is above the local balance: local
                // 20 with a server total of 27 sets 27 and reports success, while a server total
                // of 20 shows the error notice.
                int diamond = System.Convert.ToInt32(data["dat"]);

                if (diamond > Util.utilizer.playerData.Diamond)
                {
                    Util.utilizer.playerData.Diamond = diamond;
                    ((GameSettings)Util.utilizer.GetComponent<GameSettings>()).SavePlayerProperties();
                    // Runs before the analytics event below; it logs, shows the success notice and
                    // disposes the billing manager.
                    onDiamondPurchaseSuccessful();

                    // Same index-to-count table as in onDiamondPurchaseSuccessful; keep both in
                    // line with the product ids, since an Index outside 0 to 5 reports 0.
                    int diamond_value=0;

                    switch (chosenConsumableItem.GetComponent<ConsumableItem>().Index)
                    {
                        case 0:
                            diamond_value = 7;
                            break;

                        case 1:
                            diamond_value = 15;
                            break;

                        case 2:
                            diamond_value = 40;
                            break;

                        case 3:
                            diamond_value = 100;
                            break;

                        case 4:
                            diamond_value = 217;
                            break;

                        case 5:
                            diamond_value = 320;
                            break;

                    }

                    GoogleAnalytics.instance.TrackSession(true);
                    GoogleAnalytics.instance.TrackEvent("ClickBtn", "Buy " + diamond_value + " Diamond",
                                        "ClickBtn", 0);
                    GoogleAnalytics.instance.TrackSession(false);
                }
                else
                {
                    Util.utilizer.ShowNotice("Check With Ninja Server: ERROR", new Vector3(0, 0, 0), null);
                }
            }
            else
            {
                CanClick = true;
                if (transform.root.GetComponent<BasicScreen>() != null)
                {
                    transform.root.GetComponent<BasicScreen>().CanClick = true;
                }
            }
        }
        else
        {
            CanClick = true;
            if (transform.root.GetComponent<BasicScreen>() != null)
            {
                transform.root.GetComponent<BasicScreen>().CanClick = true;
            }
        }
    }

    /// <summary>
    /// Turns the selected Index into a diamond count for the log text, so Index 2 logs "Buy 40
    /// Diamonds", then notifies and tears down billing.
    /// </summary>
    void onDiamondPurchaseSuccessful()
    {
        int diamond_value = 0;
        switch (chosenConsumableItem.GetComponent<ConsumableItem>().Index)
        {
            case 0:
                diamond_value = 7;
                break;
            case 1:
                diamond_value = 15;
                break;
            case 2:
                diamond_value = 40;
                break;
            case 3:
                diamond_value = 100;
                break;
            case 4:
                diamond_value = 217;
                break;
            case 5:
                diamond_value = 320;
                break;
        }

        StartCoroutine(Util.sendLogDiamond("Buy " + diamond_value + " Diamonds", diamond_old, "Buy Diamond"));
        Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.purchase_diamond_success"), new Vector3(0, 0, 0), null);
        onDispose();
    }

    /// <summary>
    /// Named failure callback passed to Util.updateDiamond by the quest and TapJoy paths; it hides
    /// the loading overlay and unlocks this screen and the root screen.
    /// </summary>
    void onDiamondUpdateFailed()
    {
        Util.utilizer.HideLoading();
        CanClick = true;
        if (transform.root.GetComponent<BasicScreen>() != null)
        {
            transform.root.GetComponent<BasicScreen>().CanClick = true;
        }
    }

    /// <summary>
    /// Locks clicks so a second tap cannot close the popup twice, and closes with the parent set to
    /// be re-enabled.
    /// </summary>
    void OnBackClicked(GameObject go)
    {
        if (CanClick)
        {
            CanClick = false;
            uiPopup.WillEnableParentOnClose = true;
            uiPopup.OnClose(go);
        }
    }

    /// <summary>
    /// Called on every early close from the check in Start and in the confirm handlers, after a
    /// cancelled diamond purchase and after a verified one; Start can call it in quest or coin
    /// shops where initPurchase never ran.
    /// </summary>
    void onDispose()
    {
        AndroidInAppPurchaseManager.instance.clearEvents();
        AndroidInAppPurchaseManager.instance.dispose();
    }

    /// <summary>
    /// Locks clicks and shows a loading overlay before opening the offer wall.
    /// </summary>
    void OnTapjoyShow(GameObject go)
    {
        if (CanClick)
        {
            CanClick = false;
            Util.utilizer.ShowLoading(null, string.Empty, 0.5f, 0f); //this will close when popup close
            TapjoyPlugin.ShowOffers();
        }
    }

    /// <summary>
    /// Receives earned diamonds; online, it saves the old balance, tracks the event and asks the
    /// server to add numDiamond, with OnTapJoyDiamondUpdated called by name on success.
    /// </summary>
    void OnTapJoyDiamondEarned(int numDiamond)
    {
        if (Util.checkNetwork(Panel))
        {
            diamond_old = Util.utilizer.playerData.Diamond;

            GoogleAnalytics.instance.TrackSession(true);
            GoogleAnalytics.instance.TrackEvent("ClickBtn", "[TapJoy] Earn " + numDiamond + " Diamond",
                "ClickBtn", 0);
            GoogleAnalytics.instance.TrackSession(false);

            //prepare for NullReferenceException
            try
            {
                //update diamond to server
                StartCoroutine(Util.updateDiamond(gameObject, numDiamond, "OnTapJoyDiamondUpdated",numDiamond,"onDiamondUpdateFailed"));
            }
            catch
            {
                //if NullReferenceException then update local
                Util.utilizer.playerData.Diamond += numDiamond;
                ((GameSettings)Util.utilizer.GetComponent<GameSettings>()).SavePlayerProperties();
                // In this fallback the balance has already been raised locally, so a balance of 30
                // and numDiamond 5 show 35 on the label.
                OnTapJoyDiamondUpdated(numDiamond);
            }
        }
        else
        {
            CanClick = true;
            if (transform.root.GetComponent<BasicScreen>() != null)
            {
                transform.root.GetComponent<BasicScreen>().CanClick = true;
            }
        }
    }

    /// <summary>
    /// Refreshes the label from playerData rather than adding numDiamond, so it shows whatever
    /// balance the update left there.
    /// </summary>
    void OnTapJoyDiamondUpdated(int numDiamond)
    {
        TxtDiamond.text = Util.utilizer.playerData.Diamond.ToString();
        StartCoroutine(Util.sendLogDiamond("[TapJoy] Earn " + numDiamond + " Diamond", diamond_old, "Buy Diamond"));
    }

    /// <summary>
    /// Invoked by name through uiPopup.OnCloseCallBack, which only the diamond branch of Start
    /// sets; it hides the display ad and clears the availability flag set there.
    /// </summary>
    void onClose()
    {
        TapjoyPlugin.HideDisplayAd();
        TapJoy.AdAvailable = false;
    }
    #endregion
}

/*
 * Shows a confirm popup with a weapon's current stats next to a preview of the same weapon after
 * one upgrade, and sends the upgrade to the server when confirmed. SetUp must be called first. It
 * resolves the widgets, copies the weapon's fields onto BaseWeapon components added to the current
 * and preview panels, upgrades only the preview copy, and fills labels, star grids and level
 * effects from both. The confirm handler checks coins, network, player id and ownership, then
 * starts a coroutine that posts the request. On success that coroutine closes the popup, stores
 * the returned coin and diamond values, upgrades the real weapon and refreshes the parent screen.
 * CanClick, inherited from BasicScreen, is shared by every handler to block clicks while a request
 * is pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 武器升级的类
/// </summary>
public class WeaponPowerUp : BasicScreen
{
    /// <summary>
    /// 当前武器的属性
    /// </summary>
    public GameObject weaponCurrent;
    /// <summary>
    /// Inspector references under the current-weapon panel; any left null are looked up by child
    /// name in setupWidgets.
    /// </summary>
    public GameObject sprtCurrentWeaponAvatar;
    public GameObject txtCurrentDmg;
    public GameObject txtCurrentMaxNum;
    public GameObject txtCurrentLevel;
    public GameObject sprtCurrentWeaponEffect;
    public UIGrid currentGridStars;
    /// <summary>
    /// 升级后的武器属性
    /// </summary>
    public GameObject weaponUpgraded;
    /// <summary>
    /// Inspector references under the preview panel, resolved the same way as the current-weapon
    /// fields.
    /// </summary>
    public GameObject sprtUpgradedWeaponAvatar;
    public GameObject txtUpgradedDmg;
    public GameObject txtUpgradedMaxNum;
    public GameObject txtUpgradedLevel;
    public GameObject sprtUpgradedWeaponEffect;
    public UIGrid upgradedGridStars;
    /// <summary>
    /// 升级所需要的金额
    /// </summary>
    public GameObject txtUpgradePrice;
    /// <summary>
    /// Cancel按钮
    /// </summary>
    public GameObject btnCancel;
    /// <summary>
    /// 确认按钮
    /// </summary>
    public GameObject btnConfirm;

    /// <summary>
    /// 等待升级的武器
    /// </summary>
    private GameObject mWeapon;
    /// <summary>
    /// Taken from this object in setupWidgets; its ParentScreen is re-enabled on cancel and
    /// refreshed after a successful upgrade.
    /// </summary>
    private UIPopUp uiPopup;
    /// <summary>
    /// 通知窗口
    /// </summary>
    private GameObject simpleNoticePad;
    /// <summary>
    /// 按钮组件所在的区域
    /// </summary>
    private GameObject mPanel;

    /// <summary>
    /// 设置组件属性
    /// </summary>
    private void setupWidgets()
    {
        uiPopup = gameObject.GetComponent<UIPopUp>();
        // Each lookup runs only while the field is null, so references set in the inspector win;
        // unlike the Panel lookup further down, these results are used without a null check.
        if (weaponCurrent == null)
        {
            weaponCurrent = Util.utilizer.FindChildByName(transform, "WeaponCurrent").gameObject;
        }
        if (weaponUpgraded == null)
        {
            weaponUpgraded = Util.utilizer.FindChildByName(transform, "WeaponUpgraded").gameObject;
        }
        //当前武器形象
        if (sprtCurrentWeaponAvatar == null)
        {
            // The avatar, labels and effect are searched under weaponCurrent rather than the root,
            // so both panels can use the same child names; weaponCurrent has to be resolved before
            // these lookups.
            sprtCurrentWeaponAvatar = Util.utilizer.FindChildByName(weaponCurrent.transform, "SprtWeaponAvatar").gameObject;
        }
        //当前武器的伤害
        if (txtCurrentDmg == null)
        {
            txtCurrentDmg = Util.utilizer.FindChildByName(weaponCurrent.transform, "TxtDmg").gameObject;
        }
        //当前武器的最大持有数
        if (txtCurrentMaxNum == null)
        {
            txtCurrentMaxNum = Util.utilizer.FindChildByName(weaponCurrent.transform, "TxtMaxNum").gameObject;
        }
        //当前武器的等级
        if (txtCurrentLevel == null)
        {
            txtCurrentLevel = Util.utilizer.FindChildByName(weaponCurrent.transform, "TxtLevel").gameObject;
        }
        //当前武器的特效
        if (sprtCurrentWeaponEffect == null)
        {
            sprtCurrentWeaponEffect = Util.utilizer.FindChildByName(weaponCurrent.transform, "SprtWeaponEffect").gameObject;
        }
        //升级后武器的形象
        if (sprtUpgradedWeaponAvatar == null)
        {
            // Same child names as the current panel, found under weaponUpgraded instead.
            sprtUpgradedWeaponAvatar = Util.utilizer.FindChildByName(weaponUpgraded.transform, "SprtWeaponAvatar").gameObject;
        }
        //升级后武器的伤害
        if (txtUpgradedDmg == null)
        {
            txtUpgradedDmg = Util.utilizer.FindChildByName(weaponUpgraded.transform, "TxtDmg").gameObject;
        }
        //升级后武器的最大持有数
        if (txtUpgradedMaxNum == null)
        {
            txtUpgradedMaxNum = Util.utilizer.FindChildByName(weaponUpgraded.transform, "TxtMaxNum").gameObject;
        }
        //升级后武器的等级
        if (txtUpgradedLevel == null)
        {
            txtUpgradedLevel = Util.utilizer.FindChildByName(weaponUpgraded.transform, "TxtLevel").gameObject;
        }
        //升级后武器的特效
        if (sprtUpgradedWeaponEffect == null)
        {
            sprtUpgradedWeaponEffect = Util.utilizer.FindChildByName(weaponUpgraded.transform, "SprtWeaponEffect").gameObject;
        }
        //升级所需的费用
        if (txtUpgradePrice == null)
        {
            txtUpgradePrice = Util.utilizer.FindChildByName(transform, "TxtUpgradePrice").gameObject;
        }
        //取消按钮
        if (btnCancel == null)
        {
            btnCancel = Util.utilizer.FindChildByName(transform, "BtnCancel").gameObject;
        }
        // The handler is appended with +=, once for each setupWidgets call.
        UIEventListener.Get(btnCancel).onClick += OnCancel;
        //确认按钮
        if (btnConfirm == null)
        {
            btnConfirm = Util.utilizer.FindChildByName(transform, "BtnConfirm").gameObject;
        }
        UIEventListener.Get(btnConfirm).onClick += OnWeaponUpgrade;
        // Falls back to the popup's own object when no child named Panel exists; mPanel is the
        // target passed to network checks, requests and notices.
        if (mPanel == null)
        {
            if (Util.utilizer.FindChildByName(transform, "Panel") == null)
            {
                mPanel = gameObject;
            }
            else
            {
                mPanel = Util.utilizer.FindChildByName(transform, "Panel").gameObject;
            }
        }
        // Rotations are reset on every setup because SetUp turns both avatars 45 degrees for a
        // Kunai, and that rotation would otherwise carry over to the next weapon shown.
        sprtCurrentWeaponAvatar.transform.localEulerAngles = new Vector3(0, 0, 0);
        sprtUpgradedWeaponAvatar.transform.localEulerAngles = new Vector3(0, 0, 0);
        if (Util.checkNetwork(mPanel))
        {
            Util.updateUserInfo(true, null, string.Empty);
        }
        // Buttons start accepting clicks once the widgets and handlers are wired.
        CanClick = true;
    }

    /// <summary>
    /// Must be called with an object carrying BaseWeapon before either button is used, since
    /// mWeapon is set and the click handlers are subscribed only from here.
    /// </summary>
    public void SetUp(GameObject weapon)
    {
        mWeapon = weapon;
        setupWidgets();
        // Each panel gets its own BaseWeapon copy so the preview can be upgraded without changing
        // the real weapon held in mWeapon.
        weaponCurrent.AddComponent<BaseWeapon>();
        weaponUpgraded.AddComponent<BaseWeapon>();
        #region 武器属性的第一次设置
        weaponCurrent.GetComponent<BaseWeapon>().Avatar = weapon.GetComponent<BaseWeapon>().Avatar;
        weaponCurrent.GetComponent<BaseWeapon>().Level = weapon.GetComponent<BaseWeapon>().Level;
        weaponCurrent.GetComponent<BaseWeapon>().Rate = weapon.GetComponent<BaseWeapon>().Rate;
        weaponCurrent.GetComponent<BaseWeapon>().BonusStats = weapon.GetComponent<BaseWeapon>().BonusStats;
        weaponCurrent.GetComponent<BaseWeapon>().BaseDamage = weapon.GetComponent<BaseWeapon>().BaseDamage;
        weaponCurrent.GetComponent<BaseWeapon>().Damage = weapon.GetComponent<BaseWeapon>().Damage;
        weaponCurrent.GetComponent<BaseWeapon>().BaseStock = weapon.GetComponent<BaseWeapon>().BaseStock;
        weaponCurrent.GetComponent<BaseWeapon>().Stock = weapon.GetComponent<BaseWeapon>().Stock;
        // Only the current copy receives the upgrade cost fields; the price label at the end of
        // SetUp reads them from this copy.
        weaponCurrent.GetComponent<BaseWeapon>().BaseUpgradeCost = weapon.GetComponent<BaseWeapon>().BaseUpgradeCost;
        weaponCurrent.GetComponent<BaseWeapon>().UpgradeCost = weapon.GetComponent<BaseWeapon>().UpgradeCost;
        weaponCurrent.GetComponent<BaseWeapon>().DamageGrowFactor = weapon.GetComponent<BaseWeapon>().DamageGrowFactor;

        // The preview copy gets the same stats as the current copy but none of the upgrade cost
        // fields.
        weaponUpgraded.GetComponent<BaseWeapon>().Avatar = weapon.GetComponent<BaseWeapon>().Avatar;
        weaponUpgraded.GetComponent<BaseWeapon>().Level = weapon.GetComponent<BaseWeapon>().Level;
        weaponUpgraded.GetComponent<BaseWeapon>().Rate = weapon.GetComponent<BaseWeapon>().Rate;
        weaponUpgraded.GetComponent<BaseWeapon>().BonusStats = weapon.GetComponent<BaseWeapon>().BonusStats;
        weaponUpgraded.GetComponent<BaseWeapon>().BaseDamage = weapon.GetComponent<BaseWeapon>().BaseDamage;
        weaponUpgraded.GetComponent<BaseWeapon>().Damage = weapon.GetComponent<BaseWeapon>().Damage;
        weaponUpgraded.GetComponent<BaseWeapon>().Stock = weapon.GetComponent<BaseWeapon>().Stock;
        weaponUpgraded.GetComponent<BaseWeapon>().BaseStock = weapon.GetComponent<BaseWeapon>().BaseStock;
        weaponUpgraded.GetComponent<BaseWeapon>().DamageGrowFactor = weapon.GetComponent<BaseWeapon>().DamageGrowFactor;

        // Upgrade runs on the preview only; mWeapon itself stays unchanged until the server
        // accepts the request.
        weaponUpgraded.GetComponent<BaseWeapon>().Upgrade();
        #endregion
        #region 武器属性的显示
        sprtCurrentWeaponAvatar.GetComponent<UISprite>().spriteName = weaponCurrent.GetComponent<BaseWeapon>().Avatar.spriteName;
        sprtCurrentWeaponAvatar.GetComponent<UISprite>().MakePixelPerfect();
        // With a Rate above zero the damage is split into upgraded base damage plus bonus, e.g.
        // base 120 and Damage 150 give "120+30"; otherwise only Damage is shown.
        if (weaponCurrent.GetComponent<BaseItem>().Rate > 0)
        {
            txtCurrentDmg.GetComponent<UILabel>().text = weaponCurrent.GetComponent<BaseWeapon>().GetUpgradedBaseDamage() + "+" + (weaponCurrent.GetComponent<BaseWeapon>().Damage - weaponCurrent.GetComponent<BaseWeapon>().GetUpgradedBaseDamage());
        }
        else
        {
            txtCurrentDmg.GetComponent<UILabel>().text = weaponCurrent.GetComponent<BaseWeapon>().Damage.ToString();
        }
        txtCurrentLevel.GetComponent<UILabel>().text = weaponCurrent.GetComponent<BaseWeapon>().Level.ToString();
        txtCurrentMaxNum.GetComponent<UILabel>().text = weaponCurrent.GetComponent<BaseWeapon>().Stock.ToString();
        // Shows as many stars as the copy's Rate, adding or hiding grid children.
        setRate(currentGridStars, weaponCurrent);
        // Level 1 leaves the effect as it is; levels 2 to 14 use "lv" plus the level (level 7
        // gives "lv7"), and 15 or more is clamped to "lv15".
        if (weaponCurrent.GetComponent<BaseWeapon>().Level > 1)
        {
            if (weaponCurrent.GetComponent<BaseWeapon>().Level < 15)
            {
                sprtCurrentWeaponEffect.GetComponent<UISprite>().spriteName = "lv" + weaponCurrent.GetComponent<BaseWeapon>().Level.ToString();
            }
            else
            {
                sprtCurrentWeaponEffect.GetComponent<UISprite>().spriteName = "lv15";
            }
            sprtCurrentWeaponEffect.GetComponent<UISprite>().MakePixelPerfect();
            NGUITools.SetActive(sprtCurrentWeaponEffect, true);
        }

        sprtUpgradedWeaponAvatar.GetComponent<UISprite>().spriteName = weaponUpgraded.GetComponent<BaseWeapon>().Avatar.spriteName;
        sprtUpgradedWeaponAvatar.GetComponent<UISprite>().MakePixelPerfect();
        if (weaponUpgraded.GetComponent<BaseItem>().Rate > 0)
        {
            txtUpgradedDmg.GetComponent<UILabel>().text = weaponUpgraded.GetComponent<BaseWeapon>().GetUpgradedBaseDamage() + "+" + (weaponUpgraded.GetComponent<BaseWeapon>().Damage - weaponUpgraded.GetComponent<BaseWeapon>().GetUpgradedBaseDamage());
        }
        else
        {
            txtUpgradedDmg.GetComponent<UILabel>().text = weaponUpgraded.GetComponent<BaseWeapon>().Damage.ToString();
        }
        txtUpgradedLevel.GetComponent<UILabel>().text = weaponUpgraded.GetComponent<BaseWeapon>().Level.ToString();
        txtUpgradedMaxNum.GetComponent<UILabel>().text = weaponUpgraded.GetComponent<BaseWeapon>().Stock.ToString();
        setRate(upgradedGridStars, weaponUpgraded);
        // Same effect rules for the preview, so the effect can appear on the preview alone when
        // the current level is 1 and the preview's is higher.
        if (weaponUpgraded.GetComponent<BaseWeapon>().Level > 1)
        {
            if (weaponUpgraded.GetComponent<BaseWeapon>().Level < 15)
            {
                sprtUpgradedWeaponEffect.GetComponent<UISprite>().spriteName = "lv" + weaponUpgraded.GetComponent<BaseWeapon>().Level.ToString();
            }
            else
            {
                sprtUpgradedWeaponEffect.GetComponent<UISprite>().spriteName = "lv15";
            }
            sprtUpgradedWeaponEffect.GetComponent<UISprite>().MakePixelPerfect();
            NGUITools.SetActive(sprtUpgradedWeaponEffect, true);
        }

        // The rotation is decided by the real weapon's form and applied to both avatars.
        if (mWeapon.GetComponent<BaseWeapon>().weaponForm == BaseWeapon.WeaponForm.Kunai)
        {
            sprtCurrentWeaponAvatar.transform.localEulerAngles = new Vector3(0, 0, 45);
            sprtUpgradedWeaponAvatar.transform.localEulerAngles = new Vector3(0, 0, 45);
        }
        // Taken from the current copy, which holds the same UpgradeCost the confirm handler
        // compares against the player's coins.
        txtUpgradePrice.GetComponent<UILabel>().text = weaponCurrent.GetComponent<BaseWeapon>().UpgradeCost.ToString();
        #endregion
    }
    //显示星星等级
    private void setRate(UIGrid grid, GameObject item)
    {
        // Child 0 of the grid is the star template, so the grid needs at least one child when
        // stars are added. Fewer children than Rate: e.g. 2 children and Rate 5 add 3 stars.
        // Otherwise all children are shown and faded in, then the surplus is hidden: 5 children
        // and Rate 3 hide the last 2.
        if (grid.transform.childCount < item.GetComponent<BaseItem>().Rate)
        {
            NGUITools.SetActive(grid.transform.GetChild(0).gameObject, true);
            StartCoroutine(cAddStars(grid, item.GetComponent<BaseItem>().Rate - grid.transform.childCount));
        }
        else
        {
            foreach (Transform childGrid in grid.transform)
            {
                NGUITools.SetActive(childGrid.gameObject, true);
                TweenAlpha ta = TweenAlpha.Begin(childGrid.gameObject, 0.1f, 1);
            }
            removeStars(grid, grid.transform.childCount - item.GetComponent<BaseItem>().Rate);
        }
    }
    //增加星星的动作
    private IEnumerator cAddStars(UIGrid grid, int numStars)
    {
        // Each new star copies the template's atlas and sprite, starts invisible and repositions
        // the grid. One frame passes before it is sized and faded in over 0.1 s, so stars appear
        // one per frame.
        for (int i = 0; i < numStars; i++)
        {
            UISprite starSprite = grid.transform.GetChild(0).GetComponent<UISprite>();
            UISprite sprtStar = NGUITools.AddWidget<UISprite>(grid.gameObject);
            sprtStar.alpha = 0;
            sprtStar.atlas = starSprite.atlas;
            sprtStar.spriteName = starSprite.spriteName;
            grid.Reposition();
            yield return null;
            sprtStar.MakePixelPerfect();
            TweenAlpha ta = TweenAlpha.Begin(sprtStar.gameObject, 0.1f, 1);
        }
    }
    //清楚星星的动作
    private void removeStars(UIGrid grid, int numStars)
    {
        // Children are deactivated, not destroyed, so childCount stays fixed and i=0 hits the last
        // star, i=1 the one before it. Alpha is zeroed so setRate fades a reused star in from
        // invisible.
        for (int i = 0; i < numStars; i++)
        {
            grid.transform.GetChild(grid.transform.childCount - 1 - i).GetComponent<UISprite>().alpha = 0;
            NGUITools.SetActive(grid.transform.GetChild(grid.transform.childCount - 1 - i).gameObject, false);
        }
    }

    //武器升级
    private void OnWeaponUpgrade(GameObject go)
    {
        // When this check returns true the popup is closed through OnCancel and no request is
        // made.
        if (Util.checkBlackApps())
        {
            OnCancel(go);
            return;
        }
        if (CanClick)
        {
            // With too few coins only a notice is shown; CanClick stays true and no loading
            // indicator was opened.
            if (Util.utilizer.playerData.Coin >= mWeapon.GetComponent<BaseWeapon>().UpgradeCost)
            {
                // From here on, each failing branch restores CanClick and hides the loading
                // indicator; on the request path the coroutine does both once the reply arrives.
                Util.utilizer.ShowLoading(null, string.Empty, 0.5f, 0f);
                CanClick = false;
                if (Util.checkNetwork(mPanel))
                {
                    GameSettings gm = Util.utilizer.GetComponent<GameSettings>();
                    string player_id = gm.GetPlayerID();
                    // A null or empty player id stops the upgrade with a notice.
                    if (player_id != null && player_id.Length > 0)
                    {
                        // The weapon must match an ally weapon by weaponId; the loop breaks at the
                        // first match, so at most one request is started.
                        List<GameObject> weapons = Util.utilizer.weaponPackage.GetWeaponsOfSide(BaseItem.ItemTypes.AllyWeapon);
                        if (mWeapon.GetComponent<BaseWeapon>() != null)
                        {
                            bool hasThatWeapon = false;
                            for (int i = 0; i < weapons.Count; i++)
                            {
                                if (weapons[i].GetComponent<BaseWeapon>().weaponId == mWeapon.GetComponent<BaseWeapon>().weaponId)
                                {
                                    StartCoroutine(updateWeaponData(go));
                                    hasThatWeapon = true;
                                    break;
                                }
                            }
                            // No matching weapon resets the state without any notice.
                            if (hasThatWeapon == false)
                            {
                                CanClick = true;
                                Util.utilizer.HideLoading();
                            }
                        }
                        else
                        {
                            CanClick = true;
                            Util.utilizer.HideLoading();
                        }
                    }
                    else
                    {
                        Util.utilizer.ShowNotice("PlayerID is null.", new Vector3(0, transform.localPosition.y, 0), mPanel);
                        CanClick = true;
                        Util.utilizer.HideLoading();
                    }
                }
                else
                {
                    CanClick = true;
                    Util.utilizer.HideLoading();
                }
            }
            else
            {
                Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.not_enough_coin"), new Vector3(0, transform.localPosition.y, 0), mPanel);
            }
        }
    }
    /// <summary>
    /// 更新武器数据
    /// </summary>
    /// <param name="go"></param>
    /// <returns></returns>
    private IEnumerator updateWeaponData(GameObject go)
    {
        // The weaponId is converted to an int before it goes into the form.
        int weapon_id = System.Convert.ToInt32(mWeapon.GetComponent<BaseWeapon>().weaponId);
        WWWForm form = new WWWForm();
        form.AddField("method_id", "3");
        form.AddField("weapon_id", weapon_id);
        // The form is sent through Util.Execute with mPanel, and the coroutine waits until the
        // request completes.
        WWW www = Util.Execute(form, mPanel);
        yield return www;
        // CanClick and the loading indicator are restored before the reply is checked, so they are
        // reset on both success and failure.
        CanClick = true;
        Util.utilizer.HideLoading();
        if (Util.checkRequest(www, mPanel))
        {
            // OnCancel runs only while CanClick is true, so it has to come after CanClick was
            // reset above; it closes the popup and returns control to the parent screen.
            OnCancel(go);
            GameSettings gameSettings = Util.utilizer.GetComponent<GameSettings>();
            // The reply must be JSON with a "dat" list; each entry overwrites coin and diamond, so
            // with several entries the last one wins.
            System.Collections.IDictionary response = (System.Collections.IDictionary)MiniJSON.Json.Deserialize(www.text);
            System.Collections.IList dat = (System.Collections.IList)response["dat"];
            for (int i = 0; i < dat.Count; i++)
            {
                System.Collections.IDictionary data = (System.Collections.IDictionary)dat[i];
                Util.utilizer.playerData.Coin = System.Convert.ToInt32(data["coin"].ToString());
                Util.utilizer.playerData.Diamond = System.Convert.ToInt32(data["current_diamond"].ToString());
            }
            // Player properties are saved once, after all entries are applied.
            gameSettings.SavePlayerProperties();
            // The real weapon is upgraded locally only after the server accepted, then written
            // back into the player's weapon list.
            mWeapon.GetComponent<BaseWeapon>().Upgrade();
            Util.utilizer.playerData.UpdatePlayerWeapons(mWeapon);
            // Shop and ItemChooser are checked independently. Each resends SetUp to its last
            // clicked item (no error if it has no receiver), then refreshes the info board and
            // coin display and plays the power-up effect.
            if (uiPopup.ParentScreen != null)
            {
                if (uiPopup.ParentScreen.GetComponent<Shop>() != null)
                {
                    uiPopup.ParentScreen.GetComponent<Shop>().LastClickedItem.SendMessage("SetUp", mWeapon, SendMessageOptions.DontRequireReceiver);
                    uiPopup.ParentScreen.GetComponent<Shop>().SetItemInfoBoard(uiPopup.ParentScreen.GetComponent<Shop>().LastClickedItem, mWeapon, 0);
                    uiPopup.ParentScreen.GetComponent<Shop>().UpdateCoinInfo();
                    uiPopup.ParentScreen.GetComponent<Shop>().LastClickedItem.SendMessage("ShowPowerupEffect", SendMessageOptions.DontRequireReceiver);
                }
                if (uiPopup.ParentScreen.GetComponent<ItemChooser>() != null)
                {
                    uiPopup.ParentScreen.GetComponent<ItemChooser>().LastClickedItem.SendMessage("SetUp", mWeapon, SendMessageOptions.DontRequireReceiver);
                    uiPopup.ParentScreen.GetComponent<ItemChooser>().SetItemInfoBoard(uiPopup.ParentScreen.GetComponent<ItemChooser>().LastClickedItem, mWeapon);
                    uiPopup.ParentScreen.GetComponent<ItemChooser>().UpdateCoinInfo();
                    uiPopup.ParentScreen.GetComponent<ItemChooser>().LastClickedItem.SendMessage("ShowPowerupEffect", SendMessageOptions.DontRequireReceiver);
                }
            }
            // An analytics event with the weapon's name is sent inside its own session start and
            // end.
            GoogleAnalytics.instance.TrackSession(true);
            GoogleAnalytics.instance.TrackEvent("ClickBtn", "PowerUp " + mWeapon.GetComponent<BaseWeapon>().Name, "ClickBtn", 0);
            GoogleAnalytics.instance.TrackSession(false);
        }
    }
    /// <summary>
    /// 取消
    /// </summary>
    /// <param name="go"></param>
    private void OnCancel(GameObject go)
    {
        // Acts only while CanClick is true and clears it at once, so repeated clicks cannot close
        // the popup twice; the parent screen's CanClick is re-enabled before the popup closes.
        if (CanClick)
        {
            CanClick = false;
            if (uiPopup.ParentScreen != null && uiPopup.ParentScreen.GetComponent<BasicScreen>() != null)
            {
                (uiPopup.ParentScreen.GetComponent<BasicScreen>()).CanClick = true;
            }
            UIPopUp uiPop = (gameObject.GetComponent<UIPopUp>());
            uiPop.OnClose(go);
        }
    }
}

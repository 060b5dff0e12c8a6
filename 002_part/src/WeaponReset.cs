using MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponReset : BasePopupConfirm
{
    // Components
    public UISprite SprtAvatar;
    public UISprite SprtCostIcon;
    public UILabel TxtCost, TxtDamage, TxtDesc, TxtLevel, TxtMaxUse, TxtName;

    // Stats
    public GameObject Stats;
    public UILabel TxtStat1, TxtStat2, TxtStat3, TxtStat4;
    public UIGrid GridStars;

    // Coin
    public GameObject BtnCoinPlus;
    public UILabel TxtCoin;

    // Private Members
    private GameObject caller;
    private string onPurchase;
    private int resetCost;
    private GameObject weapon;
    private AudioClip soundReset;
    public ParticleSystem eResetEffect;

    // -----------------------------------------------------------------------------------
    // Public Methods
    // -----------------------------------------------------------------------------------
    public void SetUp(GameObject weapon, GameObject caller, string onPurchase)
    {
        this.weapon = weapon;
        this.caller = caller;
        this.onPurchase = onPurchase;
        this.resetCost = weapon.GetComponent<BaseWeapon>().Cost * 1000;

        // Avatar
        this.SprtAvatar.spriteName = weapon.GetComponent<BaseWeapon>().Avatar.spriteName;
        this.SprtAvatar.MakePixelPerfect();

        if (weapon.GetComponent<BaseWeapon>().weaponForm == BaseWeapon.WeaponForm.Kunai)
        {
            this.SprtAvatar.transform.localEulerAngles = new Vector3(0f, 0f, 45f);
        }
        else
        {
            this.SprtAvatar.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        }

        // Stars
        this.setRate(weapon);

        // Cost
        this.TxtCost.text = this.resetCost.ToString();
        Vector3 sprtCostIconPos = this.SprtCostIcon.transform.localPosition;
        sprtCostIconPos.x = -this.TxtCost.printedSize.x / 2f - 5f;
        this.SprtCostIcon.transform.localPosition = sprtCostIconPos;

        // Damage
        if (weapon.GetComponent<BaseItem>().Rate > 0)
        {
            this.TxtDamage.text = weapon.GetComponent<BaseWeapon>().GetUpgradedBaseDamage() + "+" + (weapon.GetComponent<BaseWeapon>().Damage - weapon.GetComponent<BaseWeapon>().GetUpgradedBaseDamage());
        }
        else
        {
            this.TxtDamage.text = weapon.GetComponent<BaseWeapon>().Damage.ToString();
        }

        // Description
        this.TxtDesc.text = weapon.GetComponent<BaseWeapon>().Description.ToString();

        // Level
        this.TxtLevel.text = weapon.GetComponent<BaseWeapon>().Level.ToString();

        // Max Use
        this.TxtMaxUse.text = weapon.GetComponent<BaseWeapon>().Stock.ToString();

        // Name
        this.TxtName.text = weapon.GetComponent<BaseWeapon>().Name.ToString();

        if (weapon.GetComponent<BaseWeapon>().BonusStats[0] + weapon.GetComponent<BaseWeapon>().BonusStats[1] + weapon.GetComponent<BaseWeapon>().BonusStats[2] + weapon.GetComponent<BaseWeapon>().BonusStats[3] == 0)
        {
            NGUITools.SetActive(this.TxtStat1.gameObject, true);
            if (weapon.GetComponent<BaseItem>().Rate > 0)
            {
                this.TxtStat1.color = new Color(222f / 255f, 124f / 255f, 64f / 255f);
                this.TxtStat1.text = LanguageManager.Instance.GetTextValue("desc.unidentified_stats");
            }
            else
            {
                this.TxtStat1.color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 102f / 255f);
                this.TxtStat1.text = string.Empty;
            }
        }
        else
        {
            this.setStatsList();
        }

        UpdateCoinInfo();

        // Event Listeners
        UIEventListener.Get(this.BtnCancel).onClick += this.OnCancel;
        UIEventListener.Get(this.BtnConfirm).onClick += this.OnReset;

        UIEventListener.Get(this.BtnCoinPlus).onClick += this.OnCoinPlus;
    }

    // -----------------------------------------------------------------------------------
    // Private Methods
    // -----------------------------------------------------------------------------------
    private void setRate(GameObject item)
    {
        if (this.GridStars.transform.childCount < item.GetComponent<BaseItem>().Rate)
        {
            NGUITools.SetActive(this.GridStars.transform.GetChild(0).gameObject, true);
            StartCoroutine(this.cAddStars(item.GetComponent<BaseItem>().Rate - this.GridStars.transform.childCount));
        }
        else
        {
            foreach (Transform t in this.GridStars.transform)
            {
                NGUITools.SetActive(t.gameObject, true);
                TweenAlpha.Begin(t.gameObject, 0.1f, 1f);
            }
            this.removeStars(this.GridStars.transform.childCount - item.GetComponent<BaseItem>().Rate);
        }
    }

    private IEnumerator cAddStars(int numStars)
    {
        for (int i = 0; i < numStars; i++)
        {
            UISprite starSprite = this.GridStars.transform.GetChild(0).GetComponent<UISprite>();
            UISprite sprtStar = NGUITools.AddWidget<UISprite>(this.GridStars.gameObject);
            sprtStar.alpha = 0f;
            sprtStar.atlas = starSprite.atlas;
            sprtStar.spriteName = starSprite.spriteName;
            this.GridStars.Reposition();
            yield return null;
            sprtStar.MakePixelPerfect();
            TweenAlpha.Begin(sprtStar.gameObject, 0.1f, 1f);
        }
    }

    private void removeStars(int numStars)
    {
        for (int i = 0; i < numStars; i++)
        {
            this.GridStars.transform.GetChild(this.GridStars.transform.childCount - 1 - i).GetComponent<UISprite>().alpha = 0f;
            NGUITools.SetActive(this.GridStars.transform.GetChild(this.GridStars.transform.childCount - 1 - i).gameObject, false);
        }
    }

    private void setStatsList()
    {
        if (weapon.GetComponent<BaseWeapon>().BonusStats[0] != 0)
        {
            NGUITools.SetActive(this.TxtStat1.gameObject, true);
            this.TxtStat1.text = LanguageManager.Instance.GetTextValue("name.attack") + " ";
            if (weapon.GetComponent<BaseWeapon>().BonusStats[0] > 0)
            {
                this.TxtStat1.color = Color.green;
                this.TxtStat1.text += "+";
            }
            else
            {
                this.TxtStat1.color = new Color(242f / 255f, 104f / 255f, 64f / 255f);
            }
            this.TxtStat1.text += weapon.GetComponent<BaseWeapon>().BonusStats[0] + "%";
            this.TxtStat2.transform.localPosition = this.TxtStat1.transform.localPosition - new Vector3(0f, 30f);
        }
        else
        {
            NGUITools.SetActive(this.TxtStat1.gameObject, false);
            this.TxtStat2.transform.localPosition = this.TxtStat1.transform.localPosition;
        }

        if (weapon.GetComponent<BaseWeapon>().BonusStats[1] != 0)
        {
            NGUITools.SetActive(this.TxtStat2.gameObject, true);
            this.TxtStat2.text = LanguageManager.Instance.GetTextValue("name.coin") + " ";
            if (weapon.GetComponent<BaseWeapon>().BonusStats[1] > 0)
            {
                this.TxtStat2.color = Color.green;
                this.TxtStat2.text += "+";
            }
            else
            {
                this.TxtStat2.color = new Color(242f / 255f, 104f / 255f, 64f / 255f);
            }
            this.TxtStat2.text += weapon.GetComponent<BaseWeapon>().BonusStats[1] + "%";
            this.TxtStat3.transform.localPosition = this.TxtStat2.transform.localPosition - new Vector3(0f, 30f);
        }
        else
        {
            NGUITools.SetActive(this.TxtStat2.gameObject, false);
            this.TxtStat3.transform.localPosition = this.TxtStat2.transform.localPosition;
        }

        if (weapon.GetComponent<BaseWeapon>().BonusStats[2] != 0)
        {
            NGUITools.SetActive(this.TxtStat3.gameObject, true);
            this.TxtStat3.text = LanguageManager.Instance.GetTextValue("name.stock") + " ";
            if (weapon.GetComponent<BaseWeapon>().BonusStats[2] > 0)
            {
                this.TxtStat3.color = Color.green;
                this.TxtStat3.text += "+";
            }
            else
            {
                this.TxtStat3.color = new Color(242f / 255f, 104f / 255f, 64f / 255f);
            }
            this.TxtStat3.text += weapon.GetComponent<BaseWeapon>().BonusStats[2] + "%";
            this.TxtStat4.transform.localPosition = this.TxtStat3.transform.localPosition - new Vector3(0f, 30f);
        }
        else
        {
            NGUITools.SetActive(this.TxtStat3.gameObject, false);
            this.TxtStat4.transform.localPosition = this.TxtStat3.transform.localPosition;
        }

        if (weapon.GetComponent<BaseWeapon>().BonusStats[3] != 0)
        {
            NGUITools.SetActive(this.TxtStat4.gameObject, true);
            this.TxtStat4.text = LanguageManager.Instance.GetTextValue("name.exp") + " ";
            if (weapon.GetComponent<BaseWeapon>().BonusStats[3] > 0)
            {
                this.TxtStat4.color = Color.green;
                this.TxtStat4.text += "+";
            }
            else
            {
                this.TxtStat4.color = new Color(242f / 255f, 104f / 255f, 64f / 255f);
            }
            this.TxtStat4.text += weapon.GetComponent<BaseWeapon>().BonusStats[3] + "%";
        }
        else
        {
            NGUITools.SetActive(this.TxtStat4.gameObject, false);
        }
    }

    // -----------------------------------------------------------------------------------
    // Event Listeners
    // -----------------------------------------------------------------------------------
    private void OnCoinPlus(GameObject go)
    {
        if (CanClick)
        {
            CanClick = false;
            GameObject objCoin = NGUITools.AddChild(this.gameObject, Util.utilizer.getScreen(BasicScreen.ScreenID.ConsumableShop));
            objCoin.GetComponent<UIPopUp>().ParentScreen = this.gameObject;
            objCoin.GetComponent<UIPopUp>().OnCloseCaller = this.gameObject;
            objCoin.GetComponent<UIPopUp>().OnCloseCallBack = "UpdateCoinInfo";
            objCoin.GetComponent<ConsumableShop>().ShopType = BaseItem.ItemTypes.Coin;
            Util.utilizer.DismissInfoPad();
        }
    }

    private void OnCancel(GameObject go)
    {
        if (CanClick)
        {
            CanClick = false;
            if (this.GetComponent<UIPopUp>() != null)
            {
                this.GetComponent<UIPopUp>().WillCloseParentPopup = false;
                this.GetComponent<UIPopUp>().WillEnableParentOnClose = true;
                this.GetComponent<UIPopUp>().OnClose(go);
            }
        }
    }

    private void OnReset(GameObject go)
    {
        if (Util.checkBlackApps())
        {
            OnCancel(go);
            return;
        }
        if (CanClick)
        {
            CanClick = false;

            if (this.GetComponent<UIPopUp>() != null)
            {
                string message = LanguageManager.Instance.GetTextValue("notice.not_enough_coin");
                bool isCoinAblePurchase = false;
                isCoinAblePurchase = Util.utilizer.playerData.Coin >= this.resetCost;
            
                if (isCoinAblePurchase)
                {
                    GameObject objGenericConfirm = NGUITools.AddChild(this.gameObject, Util.utilizer.getScreen(BasicScreen.ScreenID.GenericConfirm));
                    string info = LanguageManager.Instance.GetTextValue("message.confirm_reset");
                    info = info.Replace("[weapon_name]", weapon.GetComponent<BaseWeapon>().Name);
                    info = info.Replace("[cost]", this.resetCost.ToString());
                    objGenericConfirm.GetComponent<GenericConfirm>().SetUp(null, info, this.gameObject, "OnResetConfirm", false);
                    objGenericConfirm.GetComponent<UIPopUp>().ParentScreen = this.gameObject;
                    objGenericConfirm.GetComponent<UIPopUp>().WillEnableParentOnClose = true;
                }
                else
                {
                    Util.utilizer.ShowNotice(message, new Vector3(0f, this.transform.localPosition.y, 0f), this.transform.parent.gameObject);
                    if (this.transform.root.GetComponent<BasicScreen>() != null)
                    {
                        this.transform.root.GetComponent<BasicScreen>().CanClick = true;
                        Util.utilizer.HideLoading();
						CanClick = true;
                    }
                }
				
                caller.SendMessage(onPurchase, resetCost, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    private void OnResetConfirm()
    {
		Util.utilizer.ShowLoading(null, string.Empty, 0.5f, 0f);

        if (Util.checkNetwork(transform.parent.gameObject))
        {
			
            GameSettings gameSettings = Util.utilizer.GetComponent<GameSettings>();
			string playerID = gameSettings.GetPlayerID();          
			if(playerID != null && playerID.Length > 0)
			{  
	            if (weapon.GetComponent<BaseWeapon>() != null)
	            {
	                List<GameObject> weaponsOfSide = Util.utilizer.weaponPackage.GetWeaponsOfSide(BaseItem.ItemTypes.AllyWeapon);
	                for (int i = 0; i < weaponsOfSide.Count; i++)
	                {
	                    if (weaponsOfSide[i].GetComponent<BaseWeapon>().weaponId == weapon.GetComponent<BaseWeapon>().weaponId)
	                    {
	                        StartCoroutine(this.updateWeaponData(weapon));
	                        break;
	                    }
	                }                
	            }
	            else
	            {
	                Util.utilizer.HideLoading();
					CanClick = true;
	            }
			}
			else 
			{
				Util.utilizer.ShowNotice("PlayerID is null.", new Vector3(0f, this.transform.localPosition.y, 0f), this.transform.parent.gameObject);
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

    private IEnumerator updateWeaponData(GameObject weapon)
    {
		// Update Log Diamond
		int diamond_old = Util.utilizer.playerData.Diamond;
	
        int weapon_id = Convert.ToInt32(weapon.GetComponent<BaseWeapon>().weaponId);
		WWWForm form = new WWWForm();
		form.AddField("method_id", "3");
		form.AddField("weapon_id", weapon_id);
		form.AddField("type_trade", "1");
		WWW www = Util.Execute(form, this.gameObject);
		yield return www;
        if (Util.checkRequest(www, this.gameObject))
        {
            GameSettings gameSettings = Util.utilizer.GetComponent<GameSettings>();
            IDictionary response = (IDictionary)Json.Deserialize(www.text);
            IList dat = (IList)response["dat"];

            for (int i = 0; i < dat.Count; i++)
            {
                IDictionary data = (IDictionary)dat[i];

				Util.utilizer.playerData.Coin = Convert.ToInt32(data["coin"].ToString());
				Util.utilizer.playerData.Diamond = Convert.ToInt32(data["current_diamond"].ToString());

                string statsString = data["bonus"].ToString();
                char[] splitter = new char[] { ',' };
                string[] stats = statsString.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
                for (int j = 0; j < stats.Length; j++)
                {
                    int stat = Convert.ToInt32(stats[j]);
                    weapon.GetComponent<BaseWeapon>().BonusStats[j] = stat;
                }
            }
            Util.utilizer.playerData.UpdatePlayerWeapons(weapon);
            weapon.GetComponent<BaseWeapon>().LevelUp(1);
            
			gameSettings.SavePlayerProperties();

			GoogleAnalytics.instance.TrackSession(true);
			GoogleAnalytics.instance.TrackEvent("ClickBtn", "Buy " + weapon.GetComponent<BaseWeapon>().Name, "ClickBtn", 0);
			GoogleAnalytics.instance.TrackSession(false);			
			StartCoroutine(Util.sendLogDiamond("Buy or Power up or Reset Weapon: " + weapon_id,diamond_old,"Shop"));
			
            if (this.transform.root.GetComponent<Shop>() != null)
            {
                this.transform.root.GetComponent<Shop>().UpdateCoinInfo();
            }
            UpdateCoinInfo();

            if (caller.GetComponent<ItemInfoBoard>() != null)
            {
                caller.GetComponent<ItemInfoBoard>().lastClickedItem.SendMessage("SetUp", weapon, SendMessageOptions.DontRequireReceiver);
                caller.GetComponent<ItemInfoBoard>().SetItemInfoBoard(caller.GetComponent<ItemInfoBoard>().lastClickedItem, weapon, 0);
            }

            this.resetStats();
        }
        else
        {
            CanClick = true;
        }
        if (this.transform.root.GetComponent<BasicScreen>() != null)
        {
            this.transform.root.GetComponent<BasicScreen>().CanClick = true;
            Util.utilizer.HideLoading();
        }
    }
	
    private void resetStats()
    {
		TweenAlpha.Begin(Stats, 0.1f, 0f);
	  TweenScale.Begin(Stats, 0.1f, new Vector3(1f,0.01f,1f));
        StartCoroutine(this.cResetStats());
    }

	private IEnumerator cResetStats()
	{
		yield return new WaitForSeconds(0.11f);
		setStatsList();
		yield return null;
		TweenAlpha.Begin(Stats , 0.1f, 1f);
		TweenScale.Begin(Stats , 0.1f, Vector3.one);

		#region rest sound&effect
		playResetEffect();
		
		if(eResetEffect != null)
		{
			eResetEffect.Stop();
			eResetEffect.Play();
		}
		#endregion
		
		yield return new WaitForSeconds(0.11f);	
		
		// Damage
		if (weapon.GetComponent<BaseItem>().Rate > 0)
		{
		    this.TxtDamage.text = weapon.GetComponent<BaseWeapon>().GetUpgradedBaseDamage()+"+"+(weapon.GetComponent<BaseWeapon>().Damage - weapon.GetComponent<BaseWeapon>().GetUpgradedBaseDamage());
		}
		else
		{
		    this.TxtDamage.text = weapon.GetComponent<BaseWeapon>().Damage.ToString();
		}
		
		// Max Use
		this.TxtMaxUse.text =  weapon.GetComponent<BaseWeapon>().Stock.ToString();
		
		CanClick = true;
	}
	
    private void UpdateCoinInfo()
    {
        this.TxtCoin.text = Util.utilizer.playerData.Coin.ToString();
    }
	
	/// <summary>
	/// Plays the reset sound.
	/// </summary>
	private void playResetEffect()
	{
		if(soundReset == null)
		{
			soundReset = (AudioClip)Resources.Load("Sounds/stage_no");
		}
		
		if(soundReset != null)
		{
			NGUITools.PlaySound(soundReset , Util.utilizer.soundSize);
		}
		else
		{
			#if UNITY_EDITOR
			Debug.LogError("playResetEffect(): Audioclip is null !");
			#endif
		}	
	}
}

/*
 * Runs the character shop, which pages through Util.utilizer.characterPackage.Characters and lets
 * the player buy or select a character. Start may switch straight to the generic screen; otherwise
 * cStart saves the name sprite's resting x, wires the buttons and, after 0.4 seconds, shows the
 * first character. CanClick locks input: each handler clears it, and it is set again when the name
 * slide-in reaches showAction, when a purchase is refused, or when the purchase request ends.
 * Buying opens a confirm popup that calls back onPurchasedSuccessful, which sends the request in
 * updateCharacter and takes the new diamond count from the reply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shop ninja.
/// </summary>
public class ShopNinja : BasicScreen {
	public GameObject BtnBack;
	public GameObject BtnSelect;
	public GameObject BtnBuy;
	public GameObject BtnDiamondPlus;
	public GameObject BtnPrev;
	public GameObject BtnNext;
	public GameObject SprtSelected;
	public Transform ePurchased;
	public Transform eSelected;
	public GameObject SprtOwned;

	public GameObject Avatar;
	public GameObject Diamond;
	public GameObject Stat1;
	public UISprite SprtBonusIcon1;
	public UISprite SprtBonusUnit1;
	public UILabel TxtBonusStat1;

	public GameObject Stat2;
	public UISprite SprtBonusIcon2;
	public UISprite SprtBonusUnit2;
	public UILabel TxtBonusStat2;

	public UISprite SprtAvatar;
	public UISprite SprtName;
	public UILabel TxtCost;
	public UILabel TxtDesc;
	public UILabel TxtDiamond;
	 
	public GameObject CharacterField;
		
	/// <summary>
	/// Index of the shown character in the character array; prev and next wrap it around both ends.
	/// </summary>
	int characterIndex = 0;
	/// <summary>
	/// Resting local x of the name sprite, read before any slide so every slide-in ends at the same
	/// place.
	/// </summary>
	float initNamePosX;
	GameObject shopCharacterItemResource;

	public GameObject mPanel;

	void Start () { 
		if (Util.checkBlackApps())
		{
			Util.utilizer.switchScreen(gameObject,BasicScreen.ScreenID.Generic);
			return;
		}
		GoogleAnalytics.instance.TrackSession(true);
		GoogleAnalytics.instance.TrackAppview("ShopNinja Screen"); 

		if (Util.checkNetwork(gameObject)) {  
			Util.updateUserInfo();
		}

		Util.utilizer.hideInfoBar();
		StartCoroutine(cStart());
	}

	IEnumerator cStart () {	 
		initNamePosX = SprtName.transform.localPosition.x;
		yield return null; 
		setup();

		yield return new WaitForSeconds(0.4f);
		// Direction 1 makes the first name slide in from the left.
		showCharacter(Util.utilizer.characterPackage.Characters[characterIndex], 1);
	}

	void setup () {
		UIEventListener.Get(BtnBack).onClick += OnBackClicked;
		UIEventListener.Get(BtnPrev).onClick += OnPrevClicked;
		UIEventListener.Get(BtnNext).onClick += OnNextClicked;
		UIEventListener.Get(BtnDiamondPlus).onClick += OnDiamondPlusClicked;
		UIEventListener.Get(BtnSelect).onClick += OnCharacterSelected;
		UIEventListener.Get(BtnBuy).onClick += OnCharacterPurchased;
	}

	void OnGUI () {
		if (TxtDiamond != null) {
			// Refreshed on every GUI event, so diamond changes from a purchase or the diamond
			// popup show without extra calls.
			TxtDiamond.text = Util.utilizer.playerData.Diamond.ToString();
		}
	}

	//=========
	//EVENT HANLDER
	//=========

	void OnBackClicked (GameObject go) {
		if (CanClick) {
            GoogleAnalytics.instance.TrackSession(false);
			Util.utilizer.switchScreen(go, BasicScreen.ScreenID.Generic, true);
		}
	}

	void OnPrevClicked (GameObject go) {
		if (CanClick) {
			// Stays locked until the name slide finishes and showAction unlocks it.
			CanClick = false;
			characterIndex--;
			if (characterIndex < 0) {
				// Going back from index 0 wraps to the last character.
				characterIndex = Util.utilizer.characterPackage.Characters.Length - 1;
			}

			showCharacter(Util.utilizer.characterPackage.Characters[characterIndex], -1);
		}
	}

	void OnNextClicked (GameObject go) {
		if (CanClick) {
			CanClick = false;
			characterIndex++;
			if (characterIndex > Util.utilizer.characterPackage.Characters.Length - 1) {
				// Going past the last character wraps back to index 0.
				characterIndex = 0;
			}

			showCharacter(Util.utilizer.characterPackage.Characters[characterIndex], 1);
		}
	}

	void OnCharacterSelected (GameObject go) {
		if (CanClick){
			CanClick = false;

			foreach (Transform e in eSelected) {
				if (e.GetComponent<ParticleSystem>() != null) e.GetComponent<ParticleSystem>().Play();
			}

			// After the switch, switchBack returns to the generic screen 0.5 seconds later, and
			// input stays locked until then.
			Util.utilizer.playerData.SwitchCharacter(Util.utilizer.characterPackage.Characters[characterIndex].GetComponent<NinjaCharacter>());

			NGUITools.SetActive(BtnSelect, false);
			NGUITools.SetActive(SprtSelected, true);
			
			GoogleAnalytics.instance.TrackEvent("ClickBtn", "Select "+Util.utilizer.characterPackage.Characters[characterIndex].GetComponent<NinjaCharacter>().Name, "ClickBtn", 0);
			
			Invoke("switchBack", 0.5f);
		}
	}

	void OnDiamondPlusClicked (GameObject go) {
		if (CanClick) {
			CanClick = false;
			// Opens the consumable shop in diamond mode, attached under the back button's parent.
			GameObject childObj = NGUITools.AddChild(BtnBack.transform.parent.gameObject, Util.utilizer.getScreen(BasicScreen.ScreenID.ConsumableShop));
			childObj.GetComponent<UIPopUp>().ParentScreen = Util.utilizer.goTargetScreen;
			childObj.GetComponent<ConsumableShop>().ShopType = BaseItem.ItemTypes.Diamond;
		}
	}

	void OnCharacterPurchased (GameObject go) {
		if (CanClick) {
			CanClick = false;

			GameObject _character = Util.utilizer.characterPackage.Characters[characterIndex];

			// Confirmation is asked only when the player holds at least the cost; otherwise input
			// is unlocked and a not-enough-diamond notice is shown.
			if (Util.utilizer.playerData.Diamond >= _character.GetComponent<BaseItem>().Cost) {
				GameObject childObj = NGUITools.AddChild(mPanel,Util.utilizer.getScreen(BasicScreen.ScreenID.GenericConfirm));
				childObj.GetComponent<UIPopUp>().ParentScreen = gameObject;

				string text = LanguageManager.Instance.GetTextValue("message.confirm_purchase_ninja");
				text = text.Replace("[ninja_name]", _character.GetComponent<BaseItem>().Name);
				// The popup receives this object and the method name onPurchasedSuccessful to call
				// once the player confirms.
				childObj.GetComponent<GenericConfirm>().SetUp(_character.GetComponent<NinjaCharacter>().SprtIconInShop, text, gameObject, "onPurchasedSuccessful", false);
			}
			else {
				CanClick = true;
				Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.not_enough_diamond"), new Vector3(0, transform.localPosition.y, 0), BtnBack.transform.parent.gameObject);
			}
		}
	}

	void onPurchasedSuccessful () {
		// Each path that starts no request sets CanClick again itself, because updateCharacter
		// will not run to do it.
		if(Util.checkNetwork(mPanel))
		{
			GameObject character = Util.utilizer.characterPackage.Characters[characterIndex];
			GameSettings gameSettings = Util.utilizer.GetComponent<GameSettings>();
			string playerId = gameSettings.GetPlayerID();
			if (playerId != null && playerId.Length > 0) {
				Util.utilizer.ShowLoading();
				// The loading overlay stays up until updateCharacter ends.
				StartCoroutine(updateCharacter(character));
			}
			else {
				Util.utilizer.ShowNotice("PlayerID is null", new Vector3(0,0,0), mPanel);
				CanClick = true;
			}
		}
		else
		{
			CanClick = true;
		}
	}

	//PURCHASE CHARACTER
	
	IEnumerator updateCharacter (GameObject character) {
		// Diamond count before the purchase, passed to the diamond log.
		int diamond_old = Util.utilizer.playerData.Diamond;

		GameSettings gameSettings = Util.utilizer.GetComponent<GameSettings>();
		int character_id = System.Convert.ToInt32 (character.GetComponent<NinjaCharacter>().NinjaID);
		
		WWWForm form = new WWWForm();
		form.AddField("method_id", "14"); //Update ninja
		form.AddField("character_id", character_id);

		WWW www = Util.Execute(form,mPanel);
		yield return www;
		// Only a passing request grants the character and saves the new state.
		if(Util.checkRequest(www,mPanel))
		{
			Util.utilizer.playerData.AddPlayerCharacter(character.GetComponent<NinjaCharacter>().NinjaID);		

			IDictionary data = (IDictionary)MiniJSON.Json.Deserialize(www.text);
			
			//Save data to local
			Util.utilizer.playerData.Diamond = System.Convert.ToInt32(data["dat"]);	
			gameSettings.SavePlayerProperties();

			for (int i = 0; i < ePurchased.childCount; i++) {
				if (ePurchased.GetChild(i).GetComponent<ParticleSystem>() != null) ePurchased.GetChild(i).GetComponent<ParticleSystem>().Play();
			}
			
			// Brings the avatar from its dimmed unowned shade up to full white.
			TweenColor.Begin(SprtAvatar.gameObject, 0.2f, Color.white);
			
			NGUITools.SetActive(BtnBuy, false);
			NGUITools.SetActive(BtnSelect, true);
			
			GoogleAnalytics.instance.TrackEvent("ClickBtn", "Buy "+character.GetComponent<NinjaCharacter>().Name, "ClickBtn", 0);
		
			StartCoroutine(Util.sendLogDiamond("Buy "+character.GetComponent<NinjaCharacter>().Name, diamond_old, "Buy Ninja"));
			CanClick = true;
		}
		// Also runs when the request fails, so input unlocks and the overlay hides either way.
		CanClick = true;
		Util.utilizer.HideLoading();
	}

	//SHOW DETAIL OF SELECTED CHARACTER

	void showCharacter (GameObject character, int to) {
		// Buy, select and the selected marker stay hidden until showAction runs at the end of the
		// name slide.
		NGUITools.SetActive(BtnBuy, false);
		NGUITools.SetActive(BtnSelect, false);
		NGUITools.SetActive(SprtSelected, false);

		SprtName.alpha = 0;
		SprtAvatar.alpha = 0;
		TxtDesc.alpha = 0;

		// Removes any iTween left on the avatar before new tweens start.
		Destroy(SprtAvatar.GetComponent<iTween>());
		SprtName.spriteName = character.GetComponent<NinjaCharacter>().SprtName.spriteName;
		SprtName.MakePixelPerfect();
		
		SprtAvatar.spriteName = character.GetComponent<NinjaCharacter>().Avatar.spriteName;
		SprtAvatar.MakePixelPerfect();

		TxtDesc.text = character.GetComponent<NinjaCharacter>().Description;

		Color avatarColor = Color.white;
		
		if (!character.GetComponent<NinjaCharacter>().PlayerOwned) {
			// Unowned characters are drawn at 0.2 brightness with their cost shown; owned ones
			// show the owned badge instead.
			avatarColor.r = avatarColor.g = avatarColor.b = 0.2f;

			NGUITools.SetActive(TxtCost.gameObject, true);
			NGUITools.SetActive(Diamond, true);
			NGUITools.SetActive(SprtOwned, false);
		}
		else {
			NGUITools.SetActive(TxtCost.gameObject, false);
			NGUITools.SetActive(Diamond, false);
			NGUITools.SetActive(SprtOwned, true);
		}
		
		
		TweenColor.Begin(SprtAvatar.gameObject, 0.3f, avatarColor);
		
		animateAvatar();
		 
		TweenAlpha.Begin(TxtDesc.gameObject, 0.3f, 1);
		
		showCharacterName(to);
		
		TxtCost.text = character.GetComponent<NinjaCharacter>().Cost.ToString();
		
		// The Stat1 row shows only an attack or coin bonus; when both are set, the coin bonus
		// overwrites the attack one.
		if (character.GetComponent<NinjaCharacter>().AddAttackPercentage + character.GetComponent<NinjaCharacter>().AddCoinPercentage + character.GetComponent<NinjaCharacter>().AddDiamondRatePercentage + character.GetComponent<NinjaCharacter>().AddExpPercentage + character.GetComponent<NinjaCharacter>().AddHpPercentage > 0) {
			// Stat1 is hidden first and shown again only by showBonusStat1; with only diamond, exp
			// or hp bonuses set, it stays hidden.
			NGUITools.SetActive(Stat1, false);
			
			if (character.GetComponent<NinjaCharacter>().AddAttackPercentage > 0) {
				showBonusStat1(character.GetComponent<NinjaCharacter>().AddAttackPercentage, LanguageManager.Instance.GetTextValue("sprite.shop.txt_attk"));
			}
			
			if (character.GetComponent<NinjaCharacter>().AddCoinPercentage > 0) {
				showBonusStat1(character.GetComponent<NinjaCharacter>().AddCoinPercentage, "coins");
			}
		}
		else {
			NGUITools.SetActive(Stat1, false);
			NGUITools.SetActive(Stat2, false);
		}
		
		NGUITools.SetActiveSelf(CharacterField, true);
	}

	void animateAvatar () {
		if (Avatar.GetComponent<AnimationBreathing>() == null) {
			AnimationBreathing anim = Avatar.gameObject.AddComponent<AnimationBreathing>();
			anim.BreathRate = 1.5f;
		}
		else {
			Avatar.GetComponent<AnimationBreathing>().Animate();
		}
	}
	
	void showBonusStat1 (float bonusValue, string bonusIcon) {
		NGUITools.SetActive(Stat1, true);

		SprtBonusIcon1.spriteName = bonusIcon;
		SprtBonusIcon1.MakePixelPerfect();

		// The bonus is a fraction: 0.25 shows as +25, and the int cast drops decimals, so 0.255
		// also shows +25.
		TxtBonusStat1.text = "+" + ((int)(bonusValue * 100)).ToString();

		Vector3 temp = TxtBonusStat1.transform.localPosition;
		// Places the value 5 units past the icon using its width, then the unit sprite 2 units
		// after the printed text.
		temp.x = SprtBonusIcon1.transform.position.x + (SprtBonusIcon1.width) + 5;
		TxtBonusStat1.transform.localPosition = temp;
		
		temp = SprtBonusUnit1.transform.localPosition;
		temp.x = TxtBonusStat1.transform.localPosition.x + TxtBonusStat1.printedSize.x + 2;
		SprtBonusUnit1.transform.localPosition = temp;
	}

	/// <summary>
	/// Shows the name of the Character
	/// </summary>
	/// <param name="to">To Left = -1, To Right = 1</param>
	void showCharacterName (int to) {
		// With to = 1 the name jumps 50 units left and slides right to initNamePosX; with -1 it
		// comes in from the right.
		SprtName.transform.localPosition += new Vector3(-1 * to * 50, 0, 0);
		TweenAlpha.Begin(SprtName.gameObject, 0.2f, 1);
		// When the move finishes, iTween calls showAction on this object, which unlocks input.
		iTween.MoveTo(SprtName.gameObject, iTween.Hash("time", 0.3f, "islocal", true, "x", initNamePosX, "oncomplete", "showAction", "oncompletetarget", gameObject));
	}
	
	/// <summary>
	/// Shows the special button and handle the shop after the animation is finished.
	/// </summary>
	void showAction () {
		CanClick = true;

		// Unowned characters get Buy, owned characters that are not current get Select, and the
		// current character gets the selected marker.
		if (!Util.utilizer.characterPackage.Characters[characterIndex].GetComponent<NinjaCharacter>().PlayerOwned) {
			NGUITools.SetActive(BtnBuy, true);
		}
		else if (Util.utilizer.playerData.Character.NinjaID != Util.utilizer.characterPackage.Characters[characterIndex].GetComponent<NinjaCharacter>().NinjaID ) {
			NGUITools.SetActive(BtnSelect, true);
		}
		else {
			NGUITools.SetActive(SprtSelected, true);
		}
	}

	void switchBack () {
		Util.utilizer.switchScreen(gameObject, BasicScreen.ScreenID.Generic, true);
	}
}

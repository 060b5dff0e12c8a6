/*
 * Shows the player's Facebook friends who have not been invited yet, twenty per page, in a fixed
 * pool of reused rows, and sends invitations through Facebook app requests. Each invitation is
 * then recorded with the game server. Start wires the buttons and builds the row pool, then either
 * waits for Facebook login (authFacebookFinished) or fetches the invited list at once. OnGUI polls
 * every frame and builds the friend list once the invited list, the login and FBManager's friend
 * list are all present. The invited count returned by the server lights reward markers and grants
 * rewards at 5, 10, 20 and 30 invites.
 */
using UnityEngine;
using Facebook;
using System.Collections;
using MiniJSON;

public class Invite : BasicScreen
{
	UIPopUp uiPopup;
	void Start ()
	{
		// Each analytics hit is wrapped in its own session start and end.
		GoogleAnalytics.instance.TrackSession(true);
		GoogleAnalytics.instance.TrackAppview("Invitation Screen");
		GoogleAnalytics.instance.TrackSession(false);
		// OnGUI needs isGotIvitedList true and isShowedList false before it builds the list, so
		// both start in the waiting state.
		isShowedList = false;
		mustUpdateData = false;
		isGotIvitedList = false;		
		tmp_listFriend = new BetterList<UserItem>();
		tmp_listInvited = new BetterList<string>();
		uiPopup = (UIPopUp) gameObject.GetComponent(typeof(UIPopUp));
		mPanel = Util.utilizer.FindChildByName(transform, "Panel").gameObject;
		GameObject btnBack = Util.utilizer.FindChildByName(transform, "BtnBack").gameObject;
		UIEventListener.Get(btnBack.gameObject).onClick += uiPopup.OnClose;
		mFriendList = Util.utilizer.FindChildByName (gameObject.transform, "FriendList").gameObject;
		mClippedPannel = Util.utilizer.FindChildByName(gameObject.transform, "ClippedPanel").gameObject;
		// The scroll panel stays hidden until createList has filled the rows.
		Util.utilizer.fadeInPanel (mClippedPannel, Util.utilizer.defaultMovingTime / 2, 0);
		mClippedPannel.SetActive(false);
		BtnConnectFB = Util.utilizer.FindChildByName(gameObject.transform, "BtnConnectFB").gameObject;
		UIEventListener.Get(BtnConnectFB.gameObject).onClick += OnFBClick;
		
		GameObject btn_prev = Util.utilizer.FindChildByName(transform, "BtnPrev").gameObject;
		UIEventListener.Get(btn_prev.gameObject).onClick += OnPrevClick;
		
		GameObject btn_next = Util.utilizer.FindChildByName(transform, "BtnNext").gameObject;
		UIEventListener.Get(btn_next.gameObject).onClick += OnNextClick;

		progressBar = Util.utilizer.FindChildByName(transform, "ProgressBar").gameObject;
		progressBar.SetActive(false);

		pageIndex = Util.utilizer.FindChildByName(transform, "PageIndex").gameObject;
		// The label format is "page/total", so it reads "1/1" before any friends load.
		pageIndex.GetComponent<UILabel>().text = currentPage + "/" + TOTAL_PAGE;
		
		txtInvitedNum = Util.utilizer.FindChildByName(transform, "TxtInvitedNum").gameObject;
		inputSearch = Util.utilizer.FindChildByName(transform, "Input").gameObject;
		
		GameObject btnSearch = Util.utilizer.FindChildByName(transform, "BtnSearch").gameObject;
		UIEventListener.Get(btnSearch.gameObject).onClick += OnSearchClick;

		// The row pool must exist before any createList call, because createList indexes the row
		// lists from 0 to MAX_ITEM-1.
		initListItem ();
		
		string player_id = Util.utilizer.GetComponent<GameSettings>().GetPlayerID();
		// An empty player id, one starting with "Me_", or "registry" counts as not connected to
		// Facebook: the connect button is shown and the login callback registered. Any other id
		// fetches the invited list directly.
		if (player_id == null || player_id.Length == 0 || player_id.StartsWith("Me_") || player_id.Equals("registry")) {
			BtnConnectFB.gameObject.SetActive(true);
			initFacebook();
		} else {
			BtnConnectFB.gameObject.SetActive(false);
			BtnConnectFB = null;
			Destroy(BtnConnectFB);
			StartCoroutine(getInvited());
		}
		
		// These buttons only show reward info; the rewards themselves are granted in
		// InviteFriendRequest.
		UIEventListener.Get(Reward5).onClick += onReward5;
		UIEventListener.Get(Reward10).onClick += onReward10;
		UIEventListener.Get(Reward20).onClick += onReward20;
		UIEventListener.Get(Reward30).onClick += onReward30;
	}
	
	private void initFacebook() {
		// FBManager gets this object and a method name to call when login finishes, so the string
		// must stay equal to authFacebookFinished.
		FBManager.inst.eventReceiver = gameObject;
		FBManager.inst.callWhenFinished = "authFacebookFinished";

	}
	
	/// <summary>
	/// Posts method_id 11, waits for the reply, and passes a valid one to setInvited. The progress
	/// bar shown here is hidden again by createList.
	/// </summary>
	private IEnumerator getInvited() {
		progressBar.SetActive(true);
		WWWForm form = new WWWForm ();
		form.AddField("method_id", "11");
		WWW www = Util.Execute(form, mPanel);
		yield return www;
		if (Util.checkRequest(www, mPanel)) {
			setInvited(www);
		}
	}
	
	private void setInvited(WWW www) {
		// Expects a JSON object whose "dat" array holds entries with a "to_id"; the count of those
		// entries is the invited number.
		IDictionary response = (IDictionary)Json.Deserialize (www.text);
		IList dat = (IList) response ["dat"];
		tmp_listInvited.Clear ();
		for (int i = 0; i < dat.Count; i++) {
		 	IDictionary item = (IDictionary) dat[i];
			tmp_listInvited.Add(item["to_id"].ToString());
		}
		txtInvitedNum.GetComponent<UILabel>().text = "" + tmp_listInvited.size;
		
		int invitedLeft = tmp_listInvited.size;
		// The thresholds are nested, so 12 invites light sprtGet1 and sprtGet2 but not the 20 and
		// 30 markers.
		if (invitedLeft >= 5) {
			sprtGet1.alpha = 1;
			if (invitedLeft >= 10) {
				sprtGet2.alpha = 1;
				if (invitedLeft >= 20) {
					sprtGet3.alpha = 1;
					if (invitedLeft >= 30) {
						sprtGet4.alpha = 1;
					}
				}
			}
		}
	
		// This unlocks OnGUI's first friend-list build.
		isGotIvitedList = true;
	}
	/// <summary>
	/// Rounds the page count up: 45 friends give 45/20 = 2 with remainder 5, so 3 pages; 40 give 2;
	/// fewer than 20, including none, give 1.
	/// </summary>
	private void getTotalPage () {
		if (tmp_listFriend.size < MAX_ITEM) {
			TOTAL_PAGE = 1;
		} else {
			TOTAL_PAGE = tmp_listFriend.size / MAX_ITEM;
			if (tmp_listFriend.size % MAX_ITEM > 0) {
				TOTAL_PAGE += 1;
			}
		}
	}
	/// <summary>
	/// Builds MAX_ITEM rows once; the three lists share indexes, so row i's UserItem, name label
	/// and avatar line up. Each avatar gets its own Material copy, so setting one row's mainTexture
	/// does not change the others.
	/// </summary>
	private void initListItem() {
		tmp_listItem = new BetterList<UserItem>();
		tmp_listName = new BetterList<UILabel>();
		tmp_listAvatar = new BetterList<UITexture>();
		for (int i = MAX_ITEM; i > 0; i--) {
			mInviteItem = NGUITools.AddChild(mFriendList, inviteItem);
			if (mInviteItem.GetComponent<UserItem>() == null) {
				mInviteItem.AddComponent("UserItem");
			}
			UserItem item = mInviteItem.GetComponent<UserItem>();
			tmp_listItem.Add(item);

			GameObject name = Util.utilizer.FindChildByName(mInviteItem.transform, "TxtName").gameObject;
			UILabel txtName = name.GetComponent<UILabel>();
			tmp_listName.Add(txtName);
			
			GameObject avatar = Util.utilizer.FindChildByName(mInviteItem.transform, "SprtAvatar").gameObject;
			UITexture sprtAvatar = avatar.GetComponent<UITexture>();
			Material newMat;
			if (sprtAvatar.material == null) {
				newMat = new Material(Shader.Find ("Unlit/Transparent Colored"));
			} else {
				newMat = new Material (sprtAvatar.material);
			}
			sprtAvatar.material = newMat;
			tmp_listAvatar.Add(sprtAvatar);
			
			GameObject button = Util.utilizer.FindChildByName(mInviteItem.transform, "BtnInvite").gameObject;
			// Every row shares this handler, which reads the friend id from the UserItem on the
			// button's parent.
			UIEventListener.Get(button.gameObject).onClick += onBtnInviteClick;			
			mFriendList.GetComponent<UIGrid>().Reposition();
		}	
	}
	
	/// <summary>
	/// Fills the rows for currentPage, where row i shows friend MAX_ITEM*(currentPage-1)+i; page 2,
	/// row 3 shows friend 23. Rows past the end of the list are hidden. Avatars download one after
	/// another, so the panel reappears only after the whole page has loaded.
	/// </summary>
	private IEnumerator createList () {
		mClippedPannel.GetComponent<UIScrollView>().ResetPosition ();
		isShowedList = true;
		mClippedPannel.SetActive(false);
		progressBar.SetActive(true);
		pageIndex.GetComponent<UILabel>().text = currentPage + "/" + TOTAL_PAGE;
		int count = tmp_listFriend.size;
		for (int i = 0; i < MAX_ITEM; i++) {
			int position = MAX_ITEM * (currentPage - 1) + i;
			if (position < count) {
				UserItem friend = tmp_listFriend[position];
				// Re-shows a row that an earlier, shorter page had hidden.
				if (! tmp_listName[i].transform.parent.gameObject.activeSelf) {
					tmp_listName[i].transform.parent.gameObject.SetActive (true);
				}
				tmp_listItem[i].ID = friend.ID;
				tmp_listName[i].text = friend.Name;
				WWW wwwImage = new WWW (friend.Avatar);
				yield return wwwImage;
				Texture2D tex = new Texture2D (wwwImage.texture.width, wwwImage.texture.height, TextureFormat.ARGB32, false);
				wwwImage.LoadImageIntoTexture (tex);
				// An 8x8 texture is treated as a failed download and replaced with the bundled
				// avatar50 image.
				if (wwwImage.texture.width == 8 && wwwImage.texture.height == 8) {
					tex = Resources.Load ("Textures/" + "avatar50") as Texture2D;
				}
				tmp_listAvatar [i].material.mainTexture = tex;
			} else {
				tmp_listName[i].transform.parent.gameObject.SetActive (false);
			}
		}
		
		progressBar.SetActive(false);
		mClippedPannel.SetActive(true);
		mClippedPannel.GetComponent<UIScrollView>().ResetPosition();
	}
	
	private void onBtnInviteClick (GameObject go) {
		if (CanClick) {
			CanClick = false; 
			string friendID = go.transform.parent.GetComponent<UserItem>().ID;
			// Split turns the single friend id into the one-element recipient array; the message
			// embeds the sender's own Facebook id.
			FB.AppRequest("@[" + FBManager.inst.UserFB.ID + "] invited you to play NinjaLegend, play now!", friendID.Split(new char[]{','}), string.Empty, null, null, string.Empty, string.Empty, RequestAndInviteCallBack);
			CanClick = true;
		}
	}
	
	/// <summary>
	/// Only the first id in the reply's "to" array is recorded with the server. An empty id shows a
	/// try-again notice, and a reply with no "to" array does nothing.
	/// </summary>
	private void RequestAndInviteCallBack(FBResult result) {
		if (result != null)
		{
			IDictionary response = (IDictionary)Json.Deserialize (result.Text);
			IList to = (IList) response ["to"];
			if (to != null && to.Count > 0) {
				if (! to[0].ToString().Equals(string.Empty)) {
					StartCoroutine(InviteFriendRequest(to[0].ToString()));
					
				} else {
					Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.tryagain"), Vector3.zero, mPanel);
				}	
			}					
		}
	}
	
	/// <summary>
	/// Posts method_id 9 with the invited id. The reply's "dat" list is the updated invited list,
	/// and its count chooses the reward. Since the switch matches exact counts, a reward fires only
	/// on the invite that reaches 5, 10, 20 or 30.
	/// </summary>
	private IEnumerator InviteFriendRequest(string friendID) {
		WWWForm form = new WWWForm();
		form.AddField("method_id", "9");
		form.AddField("to_id"	 , friendID);
		WWW www = Util.Execute(form, mPanel);
		yield return www;
		if(Util.checkRequest(www, mPanel))
		{
			Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.invite_success"), Vector3.zero, mPanel);
			
			GoogleAnalytics.instance.TrackSession(true);
			GoogleAnalytics.instance.TrackEvent("ClickBtn", "BtnInvite", "ClickBtn", 0);
			GoogleAnalytics.instance.TrackSession(false);
			
			IDictionary response = (IDictionary)Json.Deserialize (www.text);
			int invited = ((IList) response ["dat"]).Count;
			txtInvitedNum.GetComponent<UILabel>().text = "" + invited;
			
			switch (invited) {
			case 5:
				mustUpdateData = true;
				Util.utilizer.playerData.UpdatePlayerItems(Util.utilizer.itemPackage.GetItem(BaseSupportItem.ItemIDs.Rice2), 3);
				Util.utilizer.ShowNotice("Get " + LanguageManager.Instance.GetTextValue("name.rice2") + " x3", Vector3.zero, mPanel);
				break;
			case 10:
				mustUpdateData = true;
				Util.utilizer.playerData.Coin += 5000;
				Util.utilizer.playerData.AddedCoin += 5000;
				Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.get_coin") + "5000", Vector3.zero, mPanel);
				break;
			case 20:
				mustUpdateData = true;
				Util.utilizer.ShowNotice("Get " + LanguageManager.Instance.GetTextValue("name.wep_multi_shuriken"), Vector3.zero, mPanel);
				break;
			case 30:
				mustUpdateData = true;
				// The diamond count before the grant is kept here; OnGUI sees a value of 0 or more
				// and sends one diamond log.
				diamond_old = Util.utilizer.playerData.Diamond;
				Util.utilizer.playerData.Diamond += 30;
				Util.utilizer.playerData.AddedDiamond += 30;
				Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.get_diamond") + "30", Vector3.zero, mPanel);
				break;
			}
			// After a reward, the player properties are saved and the user info refreshed.
			if (mustUpdateData) {
				GameSettings gameSetting = Util.utilizer.GetComponent<GameSettings> ();
				gameSetting.SavePlayerProperties ();
				Util.updateUserInfo(true);
			}
			
			// The same reply refreshes the invited count and markers, then the friend list is
			// rebuilt so the friend just invited drops out.
			setInvited(www);
			setListFriend();
		}
		CanClick = true;
	}
	
	/// <summary>
	/// On a successful login, the connect button is hidden and the invited list fetched; that fetch
	/// in turn lets OnGUI build the friend list.
	/// </summary>
	private void authFacebookFinished(FBResult result)
	{
		if (FB.IsLoggedIn) {
			GoogleAnalytics.instance.TrackSession(true);
			GoogleAnalytics.instance.TrackEvent("ClickBtn", "FB Connect In Invite Scr", "ClickBtn", 0);
			GoogleAnalytics.instance.TrackSession(false);
			BtnConnectFB.gameObject.SetActive(false);
			BtnConnectFB = null;
			Destroy(BtnConnectFB);
			StartCoroutine(getInvited());
		} else {
			Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.facebookcancel"), Vector3.zero, mPanel);
		}
	}
	
	/// <summary>
	/// The login result comes back through the callback name set in initFacebook.
	/// </summary>
	private void OnFBClick(GameObject go) {
		if (CanClick) {
			FBManager.inst.Login();
		}
	}
	
	/// <summary>
	/// Runs every frame as a poll; isShowedList is set before the build so it happens only once.
	/// </summary>
	private void OnGUI() {
		if (! isShowedList && isGotIvitedList && FB.IsLoggedIn && FBManager.inst.ListFriendFB != null) {
			isShowedList = true;
			setListFriend();
		}
		
		// diamond_old starts at the -999 sentinel, and isSaveLog limits the log to one send per
		// screen instance.
		if (diamond_old >= 0 && !isSaveLog) {
			isSaveLog = true;
			StartCoroutine(Util.sendLogDiamond("Invited 30 friends", diamond_old, "Invite"));
		}
	}
	
	/// <summary>
	/// The page stays within 1..TOTAL_PAGE; each change reloads the visible rows.
	/// </summary>
	private void OnPrevClick(GameObject go) {
		if (currentPage > 1) {
			currentPage--;
			pageIndex.GetComponent<UILabel>().text = currentPage + "/" + TOTAL_PAGE;
			StartCoroutine(createList());
		}
	}
	
	private void OnNextClick(GameObject go) {
		if (currentPage < TOTAL_PAGE) {
			currentPage++;
			pageIndex.GetComponent<UILabel>().text = currentPage + "/" + TOTAL_PAGE;
			StartCoroutine(createList());
		}
	}
	
	/// <summary>
	/// Matches the keyword as a lowercase substring of each friend's name and skips invited ids. An
	/// empty keyword falls back to the full uninvited list.
	/// </summary>
	private void OnSearchClick(GameObject go) {
		if (CanClick && FBManager.inst.ListFriendFB != null) {
			GoogleAnalytics.instance.TrackSession(true);
			GoogleAnalytics.instance.TrackEvent("ClickBtn", "Search Friend In Invite Scr", "ClickBtn", 0);
			GoogleAnalytics.instance.TrackSession(false);
			
			CanClick = false;
			currentPage = 1;
			string keyword = inputSearch.GetComponent<UIInput>().value.ToLower();
			if (keyword == null || keyword.Length <= 0) {
				setListFriend();
			} else {
				tmp_listFriend.Clear();
				for (int i = 0; i < FBManager.inst.ListFriendFB.Count; i++) {
					UserItem friend = FBManager.inst.ListFriendFB[i];
					bool isAdded = false;
					// check in invited list
					foreach (string invited in tmp_listInvited) {
						if (friend.ID.Equals(invited)) {
							isAdded = true;
							break;
						}
					}
					if (isAdded == false && friend.Name.ToLower().Contains(keyword)) {
						tmp_listFriend.Add(friend);
					}
				}

				getTotalPage ();
				StartCoroutine(createList());
			}
			CanClick = true;
		}
	}
	
	/// <summary>
	/// The 5-invite info shows the Rice2 item, which is the item granted at 5 invites.
	/// </summary>
	private void onReward5(GameObject go) {
		Util.utilizer.ShowInfo(Util.utilizer.itemPackage.GetItem(BaseSupportItem.ItemIDs.Rice2).GetComponent<BaseItem>().Avatar, 
		                       	Util.utilizer.itemPackage.GetItem(BaseSupportItem.ItemIDs.Rice2).GetComponent<BaseItem>().Name,
		                       	Util.utilizer.itemPackage.GetItem(BaseSupportItem.ItemIDs.Rice2).GetComponent<BaseItem>().Description,
								go.transform.parent.gameObject, go, 4f);
	}
	/// <summary>
	/// The coin and diamond info reuse the button's own "Bg" sprite as the icon.
	/// </summary>
	private void onReward10(GameObject go) {
		Util.utilizer.ShowInfo(Util.utilizer.FindChildByName(go.transform, "Bg").GetComponent<UISprite>(), 
		                       	LanguageManager.Instance.GetTextValue("name.coin"),
		                       	LanguageManager.Instance.GetTextValue("desc.coin"),
								go.transform.parent.gameObject, go, 4f);
	}
	private void onReward20(GameObject go) {
		// The 20-invite info shows the multi shuriken ally weapon from the weapon package.
		GameObject wep = Util.utilizer.weaponPackage.GetWeapon(BaseWeapon.WeaponID.MultiShuriken001, BaseItem.ItemTypes.AllyWeapon);
		Util.utilizer.ShowInfo(wep.GetComponent<BaseItem>().Avatar, 
		                       	wep.GetComponent<BaseItem>().Name,
		                       	wep.GetComponent<BaseItem>().Description,
								go.transform.parent.gameObject, go, 4f);
	}
	private void onReward30(GameObject go) {
		Util.utilizer.ShowInfo(Util.utilizer.FindChildByName(go.transform, "Bg").GetComponent<UISprite>(), 
		                       	LanguageManager.Instance.GetTextValue("name.diamond"),
		                       	LanguageManager.Instance.GetTextValue("desc.diamond"),
								go.transform.parent.gameObject, go, 4f);
	}

	/// <summary>
	/// Rebuilds the list as every Facebook friend whose id is not among the invited ids, checking
	/// each friend against the whole invited list.
	/// </summary>
	private void setListFriend() {
		tmp_listFriend.Clear();
		for (int i = 0; i < FBManager.inst.ListFriendFB.Count; i++) {
			UserItem friend = FBManager.inst.ListFriendFB[i];
			bool isAdded = false;
			// check in invited list
			foreach (string invited in tmp_listInvited) {
				if (friend.ID.Equals(invited)) {
					isAdded = true;
					break;
				}
			}
			if (isAdded == false) {
				tmp_listFriend.Add(friend);
			}
		}
		getTotalPage ();
		StartCoroutine(createList());
		CanClick = true;		
	}

	# region Variables declaration
	/// <summary>
	/// The row prefab cloned MAX_ITEM times by initListItem.
	/// </summary>
	public GameObject inviteItem;
	/// <summary>
	/// Markers for the 5, 10, 20 and 30 tiers, shown by setting alpha to 1.
	/// </summary>
	public UISprite sprtGet1;
	public UISprite sprtGet2;
	public UISprite sprtGet3;
	public UISprite sprtGet4;

	
	public GameObject Reward5;
	public GameObject Reward10;
	public GameObject Reward20;
	public GameObject Reward30;
	
	private GameObject mPanel;
	private GameObject mFriendList;
	private GameObject mClippedPannel;
	private GameObject mInviteItem;
	private GameObject txtInvitedNum;
	private GameObject inputSearch;
	private GameObject BtnConnectFB;
	private GameObject progressBar;
	
	
	private bool isShowedList;
	private bool isGotIvitedList;	
	private bool mustUpdateData;
	
	private int currentPage = 1;
	/// <summary>
	/// Used both as rows per page and as the size of the row pool.
	/// </summary>
	private int MAX_ITEM = 20;
	private int TOTAL_PAGE = 1;

	private GameObject pageIndex;

	/// <summary>
	/// Filled from the server's "to_id" values.
	/// </summary>
	private BetterList<string> tmp_listInvited; // id invited
	private BetterList<UserItem> tmp_listFriend;
	private BetterList<UserItem> tmp_listItem;
	private BetterList<UILabel> tmp_listName;
	private BetterList<UITexture> tmp_listAvatar;
	
	/// <summary>
	/// Any value of 0 or more means a 30-invite diamond grant is waiting to be logged.
	/// </summary>
	private int diamond_old = -999;
	private bool isSaveLog = false;
	#endregion
}

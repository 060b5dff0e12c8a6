/*
 * Shows a popup that lists items sent to the player, which are quest scrolls, coins or diamonds,
 * and lets the player claim one item or all of them through the server. Start finds the child
 * widgets and wires the buttons. The first Update builds the rows with createListUserSendQuest,
 * which downloads each avatar, creates one row per valid entry and adds its value to a running
 * total for its type. Claiming opens a GenericConfirm popup that is given this object and a method
 * name. The claim coroutines then post the request and copy the coin and diamond values from the
 * response into playerData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MailBox : BasicScreen
{	
	/// <summary>
	/// UIPopUp on this same object; its OnClose is used by every path that closes the mailbox.
	/// </summary>
	UIPopUp uiPopup;
	public GameObject mailItem;
	public GameObject ListBg;
	GameObject mPanel;
	GameObject btnTakeAll;
	GameObject mClippedPannelInbox;
	GameObject questList;
	GameObject questListItem;
	GameObject txtNumItem;
	GameObject progressBar;
	/// <summary>
	/// Makes Update build the list on the first frame only.
	/// </summary>
	bool isShowedList = false;
	/// <summary>
	/// Each entry is read as a dictionary with from_id, from_name, from_avatar, type_item,
	/// value_item and user_quest_id, plus from_name_ja for one sender id. A null list is treated as
	/// empty.
	/// </summary>
	public IList usersSendQuest;
	public UILabel TxtNoItems;
	/// <summary>
	/// Sums of value_item per type over the rows that were built. takeAQuest subtracts each item it
	/// claims, so readAllQuest reports only what is still unclaimed.
	/// </summary>
	int totalQuestReceived = 0;
	int totalCoinReceived = 0;
	int totalDiamondReceived = 0;
	
	// Use this for initialization
	void Start ()
	{
		GoogleAnalytics.instance.TrackSession(true);
		GoogleAnalytics.instance.TrackAppview("Mailbox Screen");
		GoogleAnalytics.instance.TrackSession(false);
		
		uiPopup = (UIPopUp)gameObject.GetComponent(typeof(UIPopUp));
		mPanel = this.gameObject;
		progressBar = Util.utilizer.FindChildByName(this.transform, "ProgressBar").gameObject;
		questList = Util.utilizer.FindChildByName(this.transform, "QuestList").gameObject;
		
		txtNumItem = Util.utilizer.FindChildByName(this.transform, "TxtNumItem").gameObject;
		string textNum = LanguageManager.Instance.GetTextValue("message.count_mail_item");
		// Uses the raw entry count, which can include entries that the list builder later skips.
		textNum = textNum.Replace("[quantity]", (usersSendQuest != null ? usersSendQuest.Count : 0).ToString());
		txtNumItem.GetComponent<UILabel>().text = textNum;
		
		mClippedPannelInbox = Util.utilizer.FindChildByName(this.transform, "ClippedPanelInbox").gameObject;
		
		// Fades the list panel in over half of the default moving time.
		Util.utilizer.fadeInPanel(mClippedPannelInbox, Util.utilizer.defaultMovingTime / 2, 0f);
		
		Panels.Add (mClippedPannelInbox);
		
		btnTakeAll = Util.utilizer.FindChildByName(this.transform, "BtnTakeAll").gameObject;
		UIEventListener.Get(btnTakeAll.gameObject).onClick += OnTakeAllClick;
		
		GameObject btnBack = Util.utilizer.FindChildByName(this.transform, "BtnBack").gameObject;
		// The back button closes the popup directly, with no confirm.
		UIEventListener.Get(btnBack.gameObject).onClick += uiPopup.OnClose;
		
	}
	
	void OnTakeAllClick(GameObject go)
	{
		// CanClick is cleared when a confirm opens and set again at the end of the request
		// coroutine, so a second confirm cannot stack on the first.
		if(CanClick)
		{
			CanClick = false;
			GameObject nGenericConfirm = NGUITools.AddChild(mPanel, Util.utilizer.getScreen(ScreenID.GenericConfirm));
			nGenericConfirm.GetComponent<UIPopUp>().ParentScreen = gameObject;
			nGenericConfirm.GetComponent<UIPopUp>().OnCloseCaller = gameObject;
			// Passes this object and the name TakeAllConfirmed. That method has no other caller in
			// this class.
			nGenericConfirm.GetComponent<GenericConfirm>().SetUp(null,LanguageManager.Instance.GetTextValue("message.takeallquest"), gameObject, "TakeAllConfirmed",false);
		}
	}
	void TakeAllConfirmed()
	{
		StartCoroutine(readAllQuest());
	}
	
	IEnumerator readAllQuest()
	{
		WWWForm form = new WWWForm();
		// Sends no item ids, so the request covers every item at once.
		form.AddField("method_id", "7");
		
		WWW www = Util.Execute(form, mPanel);
		
		yield return www;
		
		if(Util.checkRequest(www, mPanel))
		{
			GoogleAnalytics.instance.TrackSession(true);
			GoogleAnalytics.instance.TrackEvent("ClickBtn", "Take All Quest", "ClickBtn", 0);
			GoogleAnalytics.instance.TrackSession(false);
			
			string contentConfirm = string.Empty;
			// The notice is built from the running totals. For example, coin mails of 100 and 50
			// with the 100 already claimed leave totalCoinReceived at 50, so only 50 is shown.
			// Only quests are added locally; coins and diamonds come from the response.
			if(totalQuestReceived>0)
			{
				contentConfirm += LanguageManager.Instance.GetTextValue("notice.get_quest") + totalQuestReceived;
				
				Util.utilizer.playerData.MyQuests = Util.utilizer.playerData.MyQuests + totalQuestReceived;
			}
			if(totalCoinReceived>0)
			{
				if(contentConfirm.Length > 0){
					contentConfirm += System.Environment.NewLine;
				}
				contentConfirm += LanguageManager.Instance.GetTextValue("notice.get_coin") + totalCoinReceived;
			}
			if(totalDiamondReceived>0)
			{
				if(contentConfirm.Length > 0){
					contentConfirm += System.Environment.NewLine;
				}
				contentConfirm += LanguageManager.Instance.GetTextValue("notice.get_diamond") + totalDiamondReceived;
			}
			Util.utilizer.ShowNotice(contentConfirm, new Vector3(0f,0f,0f), null);
			
			// Captured before the response overwrites Diamond, so the diamond log can report the
			// old value.
			int diamond_old = Util.utilizer.playerData.Diamond;
			IDictionary r = (IDictionary) MiniJSON.Json.Deserialize(www.text);
			IList dat = (IList) r["dat"];
			// Each element overwrites Coin and Diamond, so the last element's values are the ones
			// kept.
			for(int i=0;i < dat.Count;i++)
			{
				IDictionary d = (IDictionary)dat[i];
				Util.utilizer.playerData.Coin = System.Convert.ToInt32(d["coin"].ToString());
				Util.utilizer.playerData.Diamond = System.Convert.ToInt32(d["current_diamond"].ToString());
			}
			
			Util.utilizer.GetComponent<GameSettings>().SavePlayerProperties();
		
			if(totalDiamondReceived>0)
			{
				StartCoroutine(Util.sendLogDiamond("Received diamond in Mailbox screen", diamond_old, "Mailbox"));
			}
			
		}
		
		// Runs whether or not the request succeeded, so the popup closes in both cases.
		CanClick = true;
		uiPopup.OnClose(gameObject);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(isShowedList==false)
		{
			isShowedList = true;
			// A null or empty list shows the no-items label and hides Take All and the item count.
			if(usersSendQuest!=null && usersSendQuest.Count>0)
			{
				NGUITools.SetActive(TxtNoItems.gameObject, false);
				NGUITools.SetActive(btnTakeAll, true);
				StartCoroutine(createListUserSendQuest());
			}
			else
			{
				NGUITools.SetActive(TxtNoItems.gameObject, true);
				NGUITools.SetActive(btnTakeAll, false);
				txtNumItem.SetActive(false);
			}
			
		}
	}
	
	IEnumerator createListUserSendQuest()
	{
		NGUITools.SetActive(progressBar, true);
		// Rows are built one at a time, each waiting on its own avatar download, while the
		// progress bar stays visible.
		int count = usersSendQuest.Count;
		for(int i=0;i < count;i++)
		{
			IDictionary user = (IDictionary)usersSendQuest[i];
			
			string from_id = user["from_id"].ToString();
			string name = user["from_name"].ToString();
			string avatar = user["from_avatar"].ToString();
			int typeItem = System.Convert.ToInt32(user["type_item"].ToString());
			int valueItem = System.Convert.ToInt32(user["value_item"].ToString());
			
			// Entries with an empty name, an empty avatar or a value of 0 or less get no row and
			// add nothing to the totals.
			if(name.Length>0 && avatar.Length>0 && valueItem>0)
			{
				WWW wwwImage = new WWW(avatar);
				yield return wwwImage;
				
				Texture2D tex = new Texture2D(wwwImage.texture.width, wwwImage.texture.height, TextureFormat.RGBA32, false);
				wwwImage.LoadImageIntoTexture(tex);
				
				// A texture of exactly 8 by 8 is replaced by the bundled avatar50 texture, and the
				// texture loaded above is dropped.
				if(wwwImage.texture.width == 8 && wwwImage.texture.height == 8)
				{
					tex = (Resources.Load("Textures/avatar50") as Texture2D);
				}
				
				questListItem = NGUITools.AddChild(questList, mailItem);
						
				// Adds UserItem when the prefab lacks it. The row's ID, Type and Value are what a
				// later single claim reads.
				if(questListItem.GetComponent<UserItem>() == null)
				{
					questListItem.AddComponent("UserItem");
				}
				UserItem item = questListItem.GetComponent<UserItem>();
				item.ID = user["user_quest_id"].ToString();
				item.Type = typeItem;
				item.Value = valueItem;
				
				GameObject txtSubject = Util.utilizer.FindChildByName(questListItem.transform, "TxtSubject").gameObject;
				UILabel txtSubj = txtSubject.GetComponent<UILabel>();
				// These two sender ids get special subjects. The first uses from_name_ja when the
				// language is ja, and the second fills name.login_bonus by replacing XXX with the
				// sender name.
				if(from_id.Equals("000000000000001"))
				{
					if(Util.utilizer.Language.Equals("ja"))
					{
						name = user["from_name_ja"].ToString();
					}
					txtSubj.text = name;
				}
				else if(from_id.Equals("000000000000003"))
				{
					string txtLoginBonus = LanguageManager.Instance.GetTextValue("name.login_bonus");
					txtLoginBonus = txtLoginBonus.Replace("XXX", name);
					txtSubj.text = txtLoginBonus;
				}
				else
				{
					txtSubj.text = name;
				}
				
				string content = string.Empty;
				// Types other than 0, 1 and 2 leave the content label empty.
				if(typeItem == 0)
				{
					content = LanguageManager.Instance.GetTextValue("notice.received_quest_scrolls");
					content = content.Replace("[friend_name]", name);
					content = content.Replace("[quest_num]", valueItem.ToString());
				}
				else if(typeItem == 1)
				{
					content = valueItem.ToString() + LanguageManager.Instance.GetTextValue("name.coin");
					// Outside ja a space goes before the unit. For example, 100 and "Coin" become
					// "100 Coin", while ja keeps "100" and the unit joined.
					if(!Util.utilizer.Language.Equals("ja"))
					{
						content = content.Replace(LanguageManager.Instance.GetTextValue("name.coin"), 
							" " + LanguageManager.Instance.GetTextValue("name.coin"));
					}
				}
				else if(typeItem == 2)
				{
					content = valueItem.ToString() + LanguageManager.Instance.GetTextValue("name.diamond");
					if(!Util.utilizer.Language.Equals("ja"))
					{
						content = content.Replace(LanguageManager.Instance.GetTextValue("name.diamond"), 
							" " + LanguageManager.Instance.GetTextValue("name.diamond"));
					}
				}
				GameObject txtContent = Util.utilizer.FindChildByName(questListItem.transform, "TxtContent").gameObject;
				UILabel txtCont = txtContent.GetComponent<UILabel>();
				txtCont.text = content;
				
				GameObject sprtAvatar = Util.utilizer.FindChildByName(questListItem.transform, "SprtAvatar").gameObject;
				UITexture ut = sprtAvatar.GetComponent<UITexture>();
				
				// Each row gets its own material copy, so setting mainTexture on it changes only
				// this row's avatar and not a material that other rows share.
				Material mMat;
		        if (ut.material == null)
				{
		            mMat = new Material(Shader.Find("Unlit/Transparent Colored"));
		        }
				else
				{
		            mMat = new Material(ut.material);
		        }
				
				ut.material = mMat;
			
				mMat.mainTexture = tex;
				
				GameObject btnGetMail = Util.utilizer.FindChildByName(questListItem.transform, "BtnGetMail").gameObject;
				// onBtnTakeQuestClick looks for UserItem on the button's parent, so BtnGetMail
				// must be a direct child of the row root.
				UIEventListener.Get(btnGetMail.gameObject).onClick += onBtnTakeQuestClick;
				
				GameObject txtMailNum = Util.utilizer.FindChildByName(btnGetMail.transform, "TxtMailNum").gameObject;
				
				// Quest rows show the quest sprite and their count. Other types show the gift
				// sprite with the count hidden.
				if(typeItem == 0)
				{
					UISprite sprtGetMailBg = Util.utilizer.FindChildByName(btnGetMail.transform, "Background").GetComponent<UISprite>();
					sprtGetMailBg.spriteName = "quest_send";
					txtMailNum.SetActive(true);
					UILabel txtMailNumUI = txtMailNum.GetComponent<UILabel>();
					txtMailNumUI.text = valueItem.ToString();
					
					totalQuestReceived = totalQuestReceived + valueItem;
				}
				else
				{
					// A type other than 0, 1 or 2 still gets a row but adds to no total.
					if(typeItem == 1)
					{
						totalCoinReceived = totalCoinReceived + valueItem;
					}
					else if(typeItem == 2)
					{
						totalDiamondReceived = totalDiamondReceived + valueItem;
					}
					
					UISprite sprtGetMailBg = Util.utilizer.FindChildByName(btnGetMail.transform, "Background").GetComponent<UISprite>();
					sprtGetMailBg.spriteName = "mail_gift";
					sprtGetMailBg.MakePixelPerfect();
					txtMailNum.SetActive(false);
				}
				
				// Repositioning after each row lets the grid lay rows out as they arrive.
				questList.GetComponent<UIGrid>().Reposition();
			}
			
		}
		NGUITools.SetActive(progressBar, false);
	}
	
	/// <summary>
	/// The button of the pending single claim. takeAQuest reads the row through its parent and
	/// later destroys that row.
	/// </summary>
	private GameObject itemSelected;
	void onBtnTakeQuestClick(GameObject go)
	{
		// When Util.checkBlackApps returns true, the popup closes and nothing is claimed.
		if(Util.checkBlackApps())
		{
			uiPopup.OnClose(gameObject);
			return;
		}
		if(CanClick)
		{
			CanClick = false;
			itemSelected = go;
			UserItem thisItem = itemSelected.transform.parent.GetComponent<UserItem>();
			
			string contentTakeItem = string.Empty;
			// Type 0 uses the quest message; every other type uses the gift message.
			if(thisItem.Type == 0)
			{
				contentTakeItem = LanguageManager.Instance.GetTextValue("message.takeaquest");
			}
			else
			{
				contentTakeItem = LanguageManager.Instance.GetTextValue("message.takeagift");
			}
			
			GameObject nGenericConfirm = NGUITools.AddChild(mPanel, Util.utilizer.getScreen(ScreenID.GenericConfirm));
			nGenericConfirm.GetComponent<UIPopUp>().ParentScreen = gameObject;
			nGenericConfirm.GetComponent<UIPopUp>().OnCloseCaller = gameObject;
			nGenericConfirm.GetComponent<GenericConfirm>().SetUp(null,contentTakeItem, gameObject, "TakeQuestConfirmed",false);
		}
	}
	
	void TakeQuestConfirmed()
	{
		// The same check runs again after the confirm, before any request is sent.
		if(Util.checkBlackApps())
		{
			uiPopup.OnClose(gameObject);
			return;
		}
		StartCoroutine(takeAQuest());
	}
	
	IEnumerator takeAQuest()
	{
		UserItem item = itemSelected.transform.parent.GetComponent <UserItem>();
		
		// A row without UserItem shows an error notice and sends no request, but it is still
		// destroyed below.
		if(item != null)
		{
			WWWForm form = new WWWForm();
			form.AddField("method_id", "21");
			// The server identifies the item by the ID that was stored when the row was built.
			form.AddField("user_quest_id", item.ID);
			
			WWW www = Util.Execute(form, mPanel);
			
			yield return www;
			
			if(Util.checkRequest(www, mPanel))
			{
				GoogleAnalytics.instance.TrackSession(true);
				GoogleAnalytics.instance.TrackEvent("ClickBtn", "Take 1 Quest", "ClickBtn", 0);
				GoogleAnalytics.instance.TrackSession(false);
				
				// Subtracting from the total keeps a later Take All notice accurate. For example,
				// quests of 3 and 2 give a total of 5; claiming the 3 leaves 2.
				switch(item.Type)
				{
				case 0:
					Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.get_quest") + item.Value, new Vector3(0f,0f,0f), null);
					Util.utilizer.playerData.MyQuests = Util.utilizer.playerData.MyQuests + item.Value;
					
					totalQuestReceived = totalQuestReceived - item.Value;
					break;
				case 1:
					totalCoinReceived = totalCoinReceived - item.Value;
					Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.get_coin") + item.Value, new Vector3(0f,0f,0f), null);
					break;
				case 2:
					totalDiamondReceived = totalDiamondReceived - item.Value;
					Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.get_diamond") + item.Value, new Vector3(0f,0f,0f), null);
					break;
				}
				
				int diamond_old = Util.utilizer.playerData.Diamond;
				IDictionary r = (IDictionary) MiniJSON.Json.Deserialize(www.text);
				IList dat = (IList) r["dat"];
				// As in readAllQuest, the last element's coin and diamond values are the ones
				// kept.
				for(int i=0;i < dat.Count;i++)
				{
					IDictionary d = (IDictionary)dat[i];
					Util.utilizer.playerData.Coin = System.Convert.ToInt32(d["coin"].ToString());
					Util.utilizer.playerData.Diamond = System.Convert.ToInt32(d["current_diamond"].ToString());
				}
				Util.utilizer.GetComponent<GameSettings>().SavePlayerProperties();
				
				
				// A diamond log is sent only for a diamond item with a positive value.
				if(item.Type== 2 && item.Value >0)
				{
					StartCoroutine(Util.sendLogDiamond("Received diamond in Mailbox screen", diamond_old, "Mailbox"));
				}
				
			}
			
		}
		else
		{
			Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("Receive_quest_error"), new Vector3(0f,0f,0f), null);
		}
		// The code from here on runs whether or not the request succeeded.
		CanClick = true;
		
		string textNum = LanguageManager.Instance.GetTextValue("message.count_mail_item");
		// Subtracts one because the claimed row stays a child until Destroy takes effect at the
		// end of the frame. For example, 3 rows display as 2.
		textNum = textNum.Replace("[quantity]", (questList.transform.childCount - 1).ToString());
		txtNumItem.GetComponent<UILabel>().text = textNum;
		
		mClippedPannelInbox.GetComponent<UIScrollView>().ResetPosition();
		// A count of one means the row about to be destroyed is the last one, so the empty state
		// is shown.
		if (questList.transform.childCount == 1) 
		{
			NGUITools.SetActive(TxtNoItems.gameObject, true);
			NGUITools.SetActive(btnTakeAll, false);
			txtNumItem.SetActive(false);
			
			NGUITools.SetActive(btnTakeAll, false);
			
		}
		
		Destroy(itemSelected.transform.parent.gameObject);
		// Sets repositionNow rather than calling Reposition, so the grid lays out again once the
		// destroyed row is gone.
		questList.GetComponent<UIGrid>().repositionNow = true;
		
		// Waits one frame so the row removal and the new layout are done before the scroll view
		// resets again.
		yield return null;
		mClippedPannelInbox.GetComponent<UIScrollView>().ResetPosition();
	}
}

/*
 * Builds the news list from a JSON string read through Util.readStringFromFile, then reveals the
 * news panel. Start logs the screen view, wires the close button, adds NewsPanel to the screen's
 * panels, parses the "dat" array and starts createNews. createNews adds one NoticeItem prefab per
 * entry, downloads its banner when the entry has one, and fills the title and content labels.
 * After every item is built, it repositions the table, hides Loading, and fades the panel in
 * unless the panel already has a TweenAlpha.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Notice board.
/// </summary>
public class NoticeBoard : BasicScreen {
	private UIPopUp uiPopup;
	/// <summary>
	/// Parsed news entries; each one is a dictionary read for title, content and a banner value
	/// that may be null.
	/// </summary>
	private IList dat;
	
	public GameObject NewsList;
	public GameObject NewsPanel;
	public GameObject BtnClose;
	public GameObject Loading;
	
	void Start () {
		GoogleAnalytics.instance.TrackSession(true);
		GoogleAnalytics.instance.TrackAppview("Notice (News) Screen");
		GoogleAnalytics.instance.TrackSession(false);
		
		Init();
		
		string data = Util.readStringFromFile("news");
		uiPopup = (UIPopUp) gameObject.GetComponent(typeof(UIPopUp));
		uiPopup.ParentScreen = gameObject;
		
		UIEventListener.Get(BtnClose.gameObject).onClick += OnCloseClicked;
		
		GetComponent<BasicScreen>().Panels.Add(NewsPanel);
		
		// When there is no saved news the list stays empty, and createNews still hides Loading
		// and fades in the panel.
		if(data != null && data.Length > 0)
		{
			IDictionary returnData = (IDictionary)MiniJSON.Json.Deserialize(data);
			dat = (IList)returnData["dat"];
		}
		else
		{
			dat = new ArrayList();
		}
		StartCoroutine(createNews());
	}

	IEnumerator createNews () {
		for (int i = 0; i < dat.Count; i++) {

			IDictionary news = (IDictionary)dat[i];
			string title = news["title"].ToString();
			string content = news["content"].ToString();


			GameObject noticeObj = (GameObject) Resources.Load("Prefabs/Object/NoticeItem");
			GameObject noticeItem = NGUITools.AddChild(NewsList, noticeObj);

			//set Notice Image
			GameObject sprtNoticImg = Util.utilizer.FindChildByName(noticeItem.transform, "SprtNoticImg").gameObject;

			// set image for banner
			UITexture ut = sprtNoticImg.GetComponent<UITexture>();
			if(news["banner"]!=null)
			{
				string banner = Util.BASE_URL + news["banner"].ToString();

				WWW wwwImage = new WWW(banner);
				// The coroutine pauses on each banner download, so items are created one at a time
				// and later items wait for earlier images.
				yield return wwwImage;

				Texture2D tex = new Texture2D(1,1);
				wwwImage.LoadImageIntoTexture(tex);

				Material mMat;
				if (ut.material == null) {
					mMat = new Material(Shader.Find("Unlit/Transparent Colored"));
				} else {
					// Copies the existing material so that setting its texture does not change
					// other widgets sharing that material.
					mMat = new Material(ut.material);
				}

				ut.material = mMat;
				
				mMat.mainTexture = tex;
				ut.mainTexture = tex;
				ut.pivot = UIWidget.Pivot.Top;
				ut.MakePixelPerfect();
				
				// Fits the image to a width of 600 and keeps its aspect ratio: for 1200x400, scale
				// is 2, width becomes 600 and height 200.
				float scale = ut.width/600.0f;
				ut.width = 600;
				ut.height = Mathf.RoundToInt(ut.height/scale);
			}
			else
			{
				// Entries with a null banner hide the image widget and keep only title and
				// content.
				NGUITools.SetActiveSelf(ut.gameObject, false);
			}

			
			//set Notice Title
			GameObject txtNoticeTitle = Util.utilizer.FindChildByName(noticeItem.transform, "TxtNoticeTitle").gameObject;
			UILabel txtTitle = txtNoticeTitle.GetComponent<UILabel>();
			txtTitle.text = title;
			
			//set Notice Content
			GameObject txtNoticeContent = Util.utilizer.FindChildByName(noticeItem.transform, "TxtNoticeContent").gameObject;
			UILabel txtContent = txtNoticeContent.GetComponent<UILabel>();
			txtContent.text = content;
		}

		yield return null;
		
		NewsList.GetComponent<UITable>().Reposition();
		// Reached even when dat is empty, so Loading is always hidden at the end.
		NGUITools.SetActive(Loading, false);
		if(NewsPanel.GetComponent<TweenAlpha>() == null)
			Util.utilizer.fadeInPanel(NewsPanel, Util.utilizer.defaultMovingTime, 0);
	}
	
	void OnCloseClicked (GameObject go) {
		Util.utilizer.GetComponent<GameSettings>().LoadGameSettings();
		uiPopup.OnClose(go);
	}
}

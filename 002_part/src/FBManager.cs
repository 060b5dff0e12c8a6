/*
 * Handles Facebook sign-in and pulls the player's profile and friend list into memory. Start
 * stores this component in the static inst field and initializes the SDK. Login either asks for
 * the signed-in user's profile at once or runs the login dialog first, whose callback then asks
 * for it. LogCallback parses the reply into UserFB and calls setInfoPlayer, which reconciles the
 * Facebook ID with the saved player ID and requests friends into ListFriendFB. Outcomes reach the
 * screen through SendMessage to eventReceiver with the method named in callWhenFinished, so both
 * must be set before Login.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using Facebook;

/// <summary>
/// Holds one user's fields; in this file only ID, Name and Avatar are ever filled.
/// </summary>
public class UserItem : MonoBehaviour
{
	private string mId;
	public string ID{
		get{
			return mId;
		}
		set{
			mId = value;
		}
	}
	private string mName;
	public string Name{
		get{
			return mName;
		}
		set{
			mName = value;
		}
	}
	private string mAvatarURL;
	public string Avatar{
		get{
			return mAvatarURL;
		}
		set{
			mAvatarURL = value;
		}
	}
	private string mScore;
	public string Score{
		get{
			return mScore;
		}
		set{
			mScore = value;
		}
	}
	private string mPosition;
	public string Position{
		get{
			return mPosition;
		}
		set{
			mPosition = value;
		}
	}
	private int mType;
	public int Type{
		get{
			return mType;
		}
		set{
			mType = value;
		}
	}
	
	private int mValue;
	public int Value{
		get{
			return mValue;
		}
		set{
			mValue = value;
		}
	}
	
}

public class FBManager : MonoBehaviour
{
	/// <summary>
	/// Null until Start runs, so other scripts must not reach the manager through it earlier.
	/// </summary>
	public static FBManager inst = null;

	UserItem mUserFB = null;
	public UserItem UserFB{
		get{
			return mUserFB;
		}
		set{
			mUserFB = value;
		}
	}
	
	List<UserItem> listFriend = null;
	public List<UserItem> ListFriendFB {
		get {
			return listFriend;
		}
		set {
			listFriend = value;
		}
	}
	
	/// <summary>
	/// With callWhenFinished, names the object and method told about login results; if either is
	/// unset, no message is sent.
	/// </summary>
	public GameObject eventReceiver;
	public string callWhenFinished;
	
	void Start()
	{
		FBManager.inst = this;
		FB.Init(SetInit, OnHideUnity);
	}
	
	void LoginCallback(FBResult result) {
		if (result.Error != null)
		{
		}
	}
	
	void SetInit()
	{
		enabled = true; // "enabled" is a builtin property on components that toggles the component
		// Asks for the current auth state once the SDK is ready.
		FB.GetAuthResponse(LoginCallback);
	}
	
	void OnHideUnity(bool isGameShown)
	{
		// A timeScale of 0 freezes time-driven play while Facebook's UI covers the game.
		if (!isGameShown)
		{
			// pause the game - we will need to hide
			Time.timeScale = 0;
		}
		else
		{
			// start the game back up - we're getting focus again
			Time.timeScale = 1;
		}
	}
	
	void LogCallback(FBResult result)
	{
		// The reply is parsed before the error check, and a null dictionary is handled the same
		// way as an error.
		Dictionary<string, object> dict = (Dictionary<string, object>)Json.Deserialize(result.Text);
		if (result.Error != null || dict == null)
		{
			// Failure still notifies the receiver, so the screen can reset its controls.
			if ((eventReceiver != null) && (!string.IsNullOrEmpty(callWhenFinished)))
				eventReceiver.SendMessage(callWhenFinished, result, SendMessageOptions.DontRequireReceiver);
			return;
		}
		// UserFB must already exist; Login and AuthCallBack create it before requesting.
		getUserItem(UserFB, dict);
		
		setInfoPlayer();
		if ((eventReceiver != null) && (!string.IsNullOrEmpty(callWhenFinished)))
			eventReceiver.SendMessage(callWhenFinished, result, SendMessageOptions.DontRequireReceiver);
	}
	
	void AuthCallBack(FBResult result)
	{
		UserFB = new UserItem();
		if (FB.IsLoggedIn)
		{
			UserFB.ID = FB.UserId;
			// The requested fields match the keys getUserItem reads.
			FB.API("/"+FB.UserId+"?fields=id,name,picture", HttpMethod.GET, LogCallback);
		}
		else
		{
			// Not logged in, for example after a cancel, so only the receiver is told; it checks
			// FB.IsLoggedIn itself.
			if ((eventReceiver != null) && (!string.IsNullOrEmpty(callWhenFinished)))
				eventReceiver.SendMessage(callWhenFinished, result, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void Login() {
		if (FB.IsLoggedIn)
		{
			UserFB = new UserItem();
			UserFB.ID = FB.UserId;
			FB.API("/"+FB.UserId+"?fields=id,name,picture", HttpMethod.GET, LogCallback);
		}
		else
		{
			// The login dialog asks for the publish_actions permission.
			FB.Login("publish_actions", this.AuthCallBack);
		}
	}
	
	public void getDataFacebook(){
		// Unlike Login, this reuses the existing UserFB rather than creating one.
		FB.API("/"+FB.UserId+"?fields=id,name,picture", HttpMethod.GET, LogCallback);
	}
	
	public void setInfoPlayer(){
		// With no Facebook ID, nothing is saved and friends are not requested.
		if(UserFB.ID != null && UserFB.ID.Length > 0)
		{
			string id_player = Util.utilizer.GetComponent<GameSettings>().GetPlayerID();
			// A "Me_" ID is sent to the server by changeId, "registry" is saved as a guest, a
			// matching ID is only refreshed, and any other ID is overwritten with the Facebook
			// profile.
			if(id_player.StartsWith("Me_"))
			{
				StartCoroutine(changeId());
			}
			else if(id_player.Equals("registry"))
			{
				Util.utilizer.GetComponent<GameSettings>().SavePlayerBaseInfo(id_player, "Guest",
					"http://i988.photobucket.com/albums/af8/sampleuser/avatar_512.png");
				Util.updateUserInfo();
			}
			else if(UserFB.ID.Equals(id_player))
			{
				Util.updateUserInfo();
			}
			else
			{
				Util.updateUserInfo(false);
				Util.utilizer.GetComponent<GameSettings>().SavePlayerBaseInfo(UserFB.ID, UserFB.Name,
					UserFB.Avatar);
				StartCoroutine(Util.getUserInfo());
			}

			FB.API("/me/friends?fields=id,name,picture", HttpMethod.GET, this.GetFriendsCallback);
		}
	}

	void GetFriendsCallback(FBResult response)
	{
		// A null response leaves no friend list.
		if (response == null) {
			ListFriendFB = null;
			return;
		}
		
		ListFriendFB = null;
		ListFriendFB = new List<UserItem>();
		// Each item under "data" must have id, name and picture.data.url.
		IDictionary dict = (IDictionary)Json.Deserialize(response.Text);
					
		IList friends = (IList)dict["data"];
		foreach(IDictionary friend in friends){
			UserItem us = new UserItem();
			us.ID = friend["id"].ToString();
			us.Name = friend["name"].ToString();
			
			IDictionary picDict = (IDictionary)friend["picture"];
			IDictionary dataDict = (IDictionary)picDict["data"];
			us.Avatar = dataDict["url"].ToString();
			
			ListFriendFB.Add(us);
		}
	}
	
	/// <summary>
	/// Posts the Facebook identity with method_id 10; only a successful request saves it locally,
	/// so a failure keeps the old ID.
	/// </summary>
	IEnumerator changeId()
	{
		WWWForm form = new WWWForm ();
		form.AddField ("method_id", "10");
		form.AddField ("user_new", UserFB.ID);
		form.AddField ("user_name", UserFB.Name);
		form.AddField ("user_avatar", UserFB.Avatar);
		
		WWW www = Util.Execute(form);
			
		yield return www;
			
		bool check = Util.checkRequest(www);
			
		if (check) {
			Util.utilizer.GetComponent<GameSettings>().SavePlayerBaseInfo(UserFB.ID, UserFB.Name,
				UserFB.Avatar);
			Util.updateUserInfo();
		}
	}
	
	void getUserItem(UserItem user, Dictionary<string, object> dict){
		user.ID = dict["id"].ToString();
		user.Name = dict["name"].ToString();
		// The avatar URL sits two levels deep, under picture and then data.
		Dictionary<string, object> Dict1 = (Dictionary<string, object>)dict ["picture"];
		Dictionary<string, object> Dict2 = (Dictionary<string, object>)Dict1 ["data"];
		user.Avatar = Dict2 ["url"].ToString ();
	}
}

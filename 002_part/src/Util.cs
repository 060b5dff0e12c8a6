/*
 * Provides the game's shared client–server helpers. Each request is a WWWForm carrying a
 * "method_id" that goes through Execute, which adds the player id, a client version and a
 * transaction id before posting to SERVER_URL. Coroutines yield on the returned WWW and then call
 * checkRequest, which reads the JSON "ret" flag and shows server messages. On success they copy
 * server values into utilizer.playerData and persist them through GameSettings. State is shared
 * through the static utilizer and ninjaPlugin fields, and the file helpers keep one file per
 * player id under the persistent data path.
 */
using MiniJSON;
using System;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;
 
public static class Util  {
	public const string PACKAGE_NAME = "com.belteto.ninjalegend";
	
	// KEY APIs ID
	public const string KEY_GOOGLE_ADMOB = "YOUR_ADMOB_AD_UNIT_ID";
	public const string KEY_FB_APP_ID = "YOUR_FB_APP_ID";
	public const string KEY_FB_APP_SECRET= "YOUR_FB_APP_SECRET";
	
	//NEND
	public const string KEY_NEND_API = "YOUR_NEND_API_KEY";
	public const int KEY_NEND_SPOT = 0;
	
	// Server
	public static string SERVER_URL = "http://us.ninja.belteto-us.example/ninja/ninja_api/requestApi";
	public static string SERVER_TEST = "http://203.0.113.10/ninja/ninja_api/requestApi";
	public static string BASE_URL = "http://us.ninja.belteto-us.example/ninja/";
	public static string BASE_URL_TEST = "http://203.0.113.10/ninja/";
	
	// PlayerPrefab Key
	public const string REGISTRY = "registry";
	
	// Icon Launch
	public const string ICON_LAUNCH = "http://images.example/albums/oboro_512.png";
	
	//My Sent message. Because my message can't be received => Player ID = Me
	public const string ME = "Me_";
	// System ID
	public const string SYSTEM_ID =	"000000000000001";	//Player ID =  System_ID
	// Public ID
	public const string ALL_USER_ID =	"000000000000002";	//Player ID =  Public ID
	// Login Bonus ID
	public const string LOGIN_BONUS =	"000000000000003";

	/// <summary>
	/// Read by cUpdateUserInfo only when non-null, and dereferenced directly by checkBlackApps and
	/// CheckRooted, so it must be assigned before those two are called.
	/// </summary>
	public static AppCCloud ninjaPlugin;
	
	/// <summary>
	/// These static initializers run on the first use of Util, so a GameObject tagged Utilizer must
	/// already exist in the scene by then. goUtilizer is also the receiver of the quit and update
	/// confirm messages.
	/// </summary>
	private static GameObject goUtilizer  = GameObject.FindGameObjectWithTag("Utilizer");
	public static Utilizer utilizer = (Utilizer)goUtilizer.GetComponent(typeof(Utilizer));
	
	//game var
	public static string LinkItuneStore = "https://itunes.apple.com/us/app/ninja-legend/id780308939?ls=1&mt=8";
	public static string LinkInfoGame = "http://itunes.apple.com/lookup?id=780308939";
	public static string LinkPlayStore = "https://play.google.com/store/apps/details?id=com.belteto.ninjalegend"; 
	public static string VersionOnStore = string.Empty;
	// CheckUpdate version 1.1.6
	public static string CurrentVersion = "1.1.6";
	public static string CurrentVersion_IOS = "1.0.6";
	/// <summary>
	/// Returns null without sending when checkNetwork fails, when no player id is stored, or when
	/// the id is still the REGISTRY placeholder. Callers must handle that null: yielding it only
	/// waits a frame, and checkRequest(null) returns false.
	/// </summary>
	public static WWW Execute(WWWForm form, GameObject panel = null){
		if(checkNetwork(panel)){	
			GameSettings gameSettings = utilizer.GetComponent<GameSettings>();	
			string playerID = gameSettings.GetPlayerID();		
			if(playerID != null && playerID.Length > 0){
				// if registry pass -> update userinfo
				if(playerID.Equals(Util.REGISTRY) && !getMethodId(form).Equals("2")){
					utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.syncing"), new Vector3(0,0,0), panel);
					utilizer.ShowLoading(null, string.Empty, 0.5f, 0f);
					updateUserInfo(true, null);
					return null;
				}
				// Builds the version field by prefixing the platform, so CurrentVersion "1.1.6" is
				// sent as "Android1.1.6".
				form.AddField("current_version", "Android" + CurrentVersion); // for Android
				form.AddField("user_id", playerID);
				form.AddField("transaction_id", RandomString());
				return new WWW(SERVER_URL, form);
		}//end if !playerID.equals("")
			return null;
		}
		return null;
	}
	
	/// <summary>
	/// A static class cannot run coroutines, so the work is started on the utilizer component. When
	/// mustParseData is true, callback is the method name sent to caller once parsing succeeds.
	/// </summary>
	public static void updateUserInfo(bool mustParseData = true, GameObject caller = null, string callback = ""){
		// GetComponent(Utilizer) can update userinfor
		utilizer.GetComponent<Utilizer>().StartCoroutine( cUpdateUserInfo(mustParseData, caller, callback) );
	}
	
	private static IEnumerator cUpdateUserInfo( bool mustParseData, GameObject caller = null, string callback = "" ){
		WWWForm form = new WWWForm();
		// The Added* fields and the KilledBoss and UsedQuest counts are sent as deltas. parseData
		// zeroes them after a successful response, so the same amounts are not sent twice.
		form.AddField("method_id", "2");
		//add data
		form.AddField("current_diamond", utilizer.playerData.AddedDiamond);
		form.AddField("coin", utilizer.playerData.AddedCoin);
		form.AddField("exp", utilizer.playerData.AddedExp);
		form.AddField("stage_passed", utilizer.playerData.StagePassed);
		form.AddField("best_score", utilizer.playerData.BestScore);
		form.AddField("best_kills", utilizer.playerData.BestKills);
		form.AddField("best_coin", utilizer.playerData.BestCoinRecord);
		form.AddField("total_boss_killed", utilizer.playerData.KilledBoss);
		form.AddField("total_quest_used", utilizer.playerData.UsedQuest);
		form.AddField("current_slot", utilizer.playerData.NumWeaponSlots);
		
		GameSettings gameSettings = utilizer.GetComponent<GameSettings>();
		string playerID = gameSettings.GetPlayerID();
		
		// if registry pass -> update user avatar and player name
		if(playerID != null && playerID.Length > 0){
			// if registry pass -> update user avatar and player name
			form.AddField("user_name", gameSettings.GetPlayerName());
			form.AddField("user_avatar", gameSettings.GetPlayerAvatar());
			// Save timesave
			form.AddField("time_save", gameSettings.GetTimeSavePlayerProperties());
		}
		
		form.AddField("current_os", 1);
		
		// Offset in whole hours, wrapped into -12..12 when the two clocks fall on different days.
		// For example, local 02:00 against UTC 20:00 gives -18, which becomes +6. Any minute part
		// of the offset is lost.
		int timeZone = System.DateTime.Now.Hour - System.DateTime.UtcNow.Hour;
		if(timeZone > 12){
			timeZone-=24;
		}else if(timeZone < -12){
			timeZone+=24;
		}
		form.AddField("timezone", timeZone); //Time zone of user = Time User - 0 (number - GMT);
		// ninjaPlugin
		if(ninjaPlugin != null){
			form.AddField("device_token", ninjaPlugin.Ad.GetGCMId());
		}

		// If Execute returned null, parseData's checkRequest fails, so only the loading indicator
		// is hidden.
		WWW www = Execute(form, null);
		yield return www;
		// If request don't execute by: parseData it will no call parseData function.
		// After play vibrate & sound effect we will back senceTitle. So we don't want call parseData function.
		if(mustParseData){
			parseData(www, caller, callback);
		}
	}

	
	//get info frm server
	//username, score, stageInLevel
	public static IEnumerator getUserInfo()
	{
		WWWForm form = new WWWForm();
		// Method 1 fetches the stored profile. parseData is given no caller, so no callback is
		// sent.
		form.AddField("method_id", "1");
		WWW www = Execute(form, null);
		yield return www;
		parseData(www, null);
	}
	
	
	/**
	 * Parse data on server 
	 */
	static void parseData(WWW www, GameObject caller = null, string callback=""){
		// On success it zeroes the deltas and then, for each record in "dat", overwrites the
		// properties, weapons and characters, saving each group through GameSettings. HideLoading
		// runs whatever the outcome.
		if(checkRequest(www, null)){
			utilizer.playerData.AddedDiamond = 0;
			utilizer.playerData.AddedCoin = 0;
			utilizer.playerData.AddedExp = 0;
			utilizer.playerData.KilledBoss = 0;
			utilizer.playerData.UsedQuest = 0;
			IDictionary jsonData = (IDictionary)Json.Deserialize(www.text);
			IList dat = (IList)jsonData["dat"];
			int len = dat.Count;
			for (int i=0; i<len; i++) {
				IDictionary rec = (IDictionary) dat[i];
				//userInfo			
				GameSettings gameSettings = utilizer.GetComponent<GameSettings>();
				// The server id replaces the stored one, including the REGISTRY placeholder, which
				// changes the file names used by the file helpers.
				gameSettings.SetPlayerID(rec["user_id"].ToString());
				utilizer.playerData.ExpTotal = Convert.ToInt32(rec["exp"].ToString());
				utilizer.playerData.Coin = Convert.ToInt32(rec["coin"].ToString());
				utilizer.playerData.Diamond = Convert.ToInt32(rec["current_diamond"].ToString());
				utilizer.playerData.BestScore = Convert.ToInt32(rec["best_score"].ToString());
				utilizer.playerData.ScoreMax = Convert.ToInt32(rec["score_max"].ToString());
				utilizer.playerData.BestKills = Convert.ToInt32(rec["best_kills"].ToString());
				utilizer.playerData.BestCoinRecord = Convert.ToInt32(rec["best_coin"].ToString());
				utilizer.playerData.TotalBossKills = Convert.ToInt32(rec["total_boss_killed"].ToString());
				utilizer.playerData.TotalQuestCount = Convert.ToInt32(rec["total_quest_used"].ToString());
				utilizer.playerData.StagePassed = Convert.ToInt32(rec["stage_passed"].ToString());
				utilizer.playerData.NumWeaponSlots = Convert.ToInt32(rec["current_slot"].ToString());
				utilizer.GetComponent<GameSettings>().SavePlayerStages();
				utilizer.GetComponent<GameSettings>().SavePlayerProperties();
				//weapons
				utilizer.playerData.PlayerWeapons.Clear();
				IList weaponIds = (IList)rec["list_weapon_id"];
				IList weaponLevels = (IList)rec["list_weapon_level"];
				IList weaponBonusStats = (IList)rec["list_weapon_bonus"];
				// The three weapon lists are parallel arrays indexed by j. Each bonus entry is
				// comma-separated text, so "3,0,5" fills BonusStats[0..2] with 3, 0 and 5. Empty
				// entries are dropped, so "3,,5" puts 5 at index 1.
				for (int j=0; j < weaponIds.Count; j++) {
					PlayerWeapon pw =  (PlayerWeapon)ScriptableObject.CreateInstance("PlayerWeapon");
					pw.ID = (BaseWeapon.WeaponID)Convert.ToInt32(weaponIds[j]);
					pw.Level = Convert.ToInt32(weaponLevels[j]);
					
					char[] ch = {','};
					string[] bonusStats = weaponBonusStats[j].ToString().Split(ch,StringSplitOptions.RemoveEmptyEntries);
					for (int m=0; m<bonusStats.Length; m++){
						int bonus = Convert.ToInt32(bonusStats[m]);
						pw.BonusStats[m] = bonus;
					}
					utilizer.playerData.PlayerWeapons.Add(pw);
				}
				// Rebuilds the equipped list when fewer weapons are equipped than slots allow and
				// more are owned: at most 2 equipped with 3 or more slots, or at most 1 with fewer
				// slots. For example, with 3 slots, 2 equipped and 5 owned, it is cleared and
				// refilled with owned weapons 0 to 2.
				if((utilizer.playerData.NumWeaponSlots > 2 && 
					utilizer.playerData.WeaponsInUse.size <= 2 && 
					utilizer.playerData.WeaponsInUse.size < utilizer.playerData.PlayerWeapons.size) || 
					(utilizer.playerData.NumWeaponSlots < 3 
					&& utilizer.playerData.WeaponsInUse.size <= 1 
					&& utilizer.playerData.WeaponsInUse.size < utilizer.playerData.PlayerWeapons.size)){
					utilizer.playerData.WeaponsInUse.Clear();
					for(int i2=0; i2<utilizer.playerData.PlayerWeapons.size; i2++){
						if(i2>=utilizer.playerData.NumWeaponSlots)
							break;
						utilizer.playerData.WeaponsInUse.Add(utilizer.playerData.PlayerWeapons[i2]);
					}
				}
				utilizer.playerData.updateAllPlayerWeapons();
				utilizer.GetComponent<GameSettings>().SaveWeapons();
				
				//characters
				utilizer.playerData.CharactersOwned.Clear();
				IList characterIds = (IList)rec["list_character_id"];
				for (int j=0; j < characterIds.Count; j++) {
					utilizer.playerData.CharactersOwned.Add((NinjaCharacter.NinjaIDs)Convert.ToInt32(characterIds[j]));
				}
				utilizer.playerData.updatePlayerCharactersOwned();
				utilizer.GetComponent<GameSettings>().SaveCharacters();
				
				utilizer.playerData.LevelUp();
			}//end for
			// The callback is sent without an argument. DontRequireReceiver means a missing method
			// is ignored.
			if(caller != null){
				caller.SendMessage(callback, SendMessageOptions.DontRequireReceiver);
			}
		}//end if checkresult
		utilizer.HideLoading();
	}
	
	//return unique string for transaction_id
	public static string RandomString()
	{
		return RandomString(20);
	}

	public static string RandomString(int size)
	{
		// Seeded from the low bits of the clock ticks. Each character is Floor(26*r + 65), which
		// falls in 65..90, so the result is size uppercase letters A–Z.
		System.Random random = new System.Random((int)DateTime.Now.Ticks);
		StringBuilder builder = new StringBuilder();
		char ch;
		for(int i=0; i<size; i++){
			ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65)));
			builder.Append(ch);
		}

		return builder.ToString();
	}

		
	//check and show error message
	public static bool checkRequest(WWW www, GameObject panel = null){
		// A null www returns false silently. A transport error returns false, showing
		// "Server_error_06" only when a panel is given.
		if(www == null){
			return false;
		}else if(www.error == null){
			IDictionary jsonData = (IDictionary)Json.Deserialize(www.text);
			// An answer that is not JSON counts as a failed request.
			if(jsonData == null){
				return false;
			}
			// "ret" must be a JSON boolean, which MiniJSON returns as bool. When it is false, the
			// records in "dat" are shown only if a panel is given, so parseData's calls stay
			// silent.
			bool ret = (bool) jsonData["ret"];			
			if(!ret){							
				if(panel != null){
					IList dat = (IList)jsonData["dat"];
					int len = dat.Count;
					for (int i=0; i<len; i++) {
						IDictionary rec = (IDictionary) dat[i];
						string result = rec["err_msg"].ToString();
						// A blocked account gets a modal confirm whose button sends
						// "onQuitConfirmed" to goUtilizer, and the current screen stops taking
						// clicks meanwhile.
						if(result.Equals("Your_account_has_blocked")){
							GameObject goGenericConfirm = NGUITools.AddChild(utilizer.InfoBar.transform.parent.gameObject, utilizer.getScreen(BasicScreen.ScreenID.GenericConfirm) );
							utilizer.goTargetScreen.GetComponent<BasicScreen>().CanClick = false;
							goGenericConfirm.GetComponent<GenericConfirm>().SetUp(null, LanguageManager.Instance.GetTextValue(result), goUtilizer, "onQuitConfirmed", true );
						}else if(result.Equals("Server_is_maintenancing")){
							//show time in referent local time GMT
							string timezone = rec["timezone"].ToString();
							// Keeps the sign and hours, so "+09:00" becomes "+09". That suffix is
							// appended to each server time, parsed with the "zz" offset format,
							// and converted to device local time.
							timezone = timezone.Substring(0,3);
							DateTime startTime = System.DateTime.ParseExact(rec["maintenance_start_time"].ToString()+" "+timezone, "yyyy-MM-dd HH:mm:ss zz", null);
							startTime = startTime.ToLocalTime();
							DateTime endTime = System.DateTime.ParseExact(rec["maintenance_end_time"].ToString()+" "+timezone, "yyyy-MM-dd HH:mm:ss zz", null);
							endTime = endTime.ToLocalTime();
							string content = rec["content"].ToString();
							// The server content carries [start_time] and [end_time] placeholders,
							// which are filled with the local times.
							content = content.Replace("[start_time]", startTime.ToString());
							content = content.Replace("[end_time]", endTime.ToString());
							GameObject goGenericConfirm = NGUITools.AddChild(utilizer.InfoBar.transform.parent.gameObject, utilizer.getScreen(BasicScreen.ScreenID.GenericConfirm) );
							utilizer.goTargetScreen.GetComponent<BasicScreen>().CanClick = false;
							goGenericConfirm.GetComponent<GenericConfirm>().SetUp(null, content, goUtilizer, "onQuitConfirmed", true );
						}else{
							// Any other err_msg is treated as a localization key.
							utilizer.ShowNotice(LanguageManager.Instance.GetTextValue(result),new Vector3(0,0,0), panel);
						}

					}
				}
				return false;
			}
			return true;
		}else if(panel != null){
			utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("Server_error_06"),new Vector3(0,0,0), panel);
		}
		return false;
	}
	
	//method 4 as get free coin
	public static IEnumerator sendQuestToFriend(GameObject panel,GameObject go){
		// go is a button whose parent holds the UserItem and the BgSend, BgShare and BgWait
		// children. The request uses method 5.
		UserItem friend = go.transform.parent.GetComponent<UserItem>();
		
		WWWForm form = new WWWForm();
		form.AddField("method_id", "5");
		form.AddField("to_id", friend.ID);
		
		WWW www = Execute(form, panel);
		yield return www;
		
		if(checkRequest(www, panel)){
			int lastCoin = utilizer.playerData.Coin;
			IDictionary data = (IDictionary)Json.Deserialize(www.text);
			// "dat" holds the new coin total, not the gain. The notice shows the difference, so
			// going from 120 to 150 coins replaces [quantity] with 30.
			utilizer.playerData.Coin = Convert.ToInt32(data["dat"]);
			utilizer.GetComponent<GameSettings>().SavePlayerProperties();
			string popupContent = LanguageManager.Instance.GetTextValue("notice.send_success");
			popupContent = popupContent.Replace("[quantity]", (utilizer.playerData.Coin-lastCoin).ToString());
			utilizer.ShowNotice(popupContent, new Vector3(0,0,0), panel);
			
			//show send button and hide wait button
			friend.Type = 0;
			GameObject BgSend = (utilizer.FindChildByName(go.transform.parent,"BgSend")).gameObject;
			GameObject BgShare = (utilizer.FindChildByName(go.transform.parent,"BgShare")).gameObject;
			GameObject BgWait = (utilizer.FindChildByName(go.transform.parent,"BgWait")).gameObject;
			
			// Disabling the collider and showing BgWait stops the same friend from being sent to
			// again from this item.
			if(go.GetComponent<BoxCollider>() != null){
				go.GetComponent<BoxCollider>().enabled = false;
			}
			NGUITools.SetActive(BgWait, true);
			NGUITools.SetActive(BgSend, false);
			NGUITools.SetActive(BgShare, false);
		}
	}
	
	/**
	 * check network is not enable
	 */
	public static bool checkNetwork(GameObject panel){
		// A loopback or unspecified address counts as no connection. The notice appears only when
		// a panel is given.
		string playerIpAddress = Network.player.ipAddress;
		if(playerIpAddress.Equals("127.0.0.1") || playerIpAddress.Equals("0.0.0.0")){			
			if(panel != null){
				utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("notice.no_connection"), new Vector3(0,0,0), panel);				
			}
			return false;	
		}
		return true;
	}
	
	/*
	 * save image to internal storeage
	 */
	public static void saveTextureToFile(Texture2D texture, string fileName){
		 GameSettings gameSettings = utilizer.GetComponent<GameSettings>();
		 string playerID = gameSettings.GetPlayerID();
		 // The file name is prefixed with the current player id, so each player has a separate
		 // file. FileMode.Create overwrites an existing file, and on any exception the write is
		 // attempted again with File.Create.
		 string path = Application.persistentDataPath + "/" + playerID + "_" + fileName;
		 byte[] bytes = texture.EncodeToPNG();
		try{
			 FileStream fileStream = File.Open(path, FileMode.Create);
		     BinaryWriter binary = new BinaryWriter(fileStream);
		     binary.Write(bytes);
		     fileStream.Close();
		}catch{
			 FileStream fileStream = File.Create(path);
		     BinaryWriter binary = new BinaryWriter(fileStream);
		     binary.Write(bytes);
		     fileStream.Close();
		 }
		 
	}
	
	/// <summary>
	/// Overwrites the per-player file with str plus a line break.
	/// </summary>
	public static void writeStringToFile(string str, string filename){
		GameSettings gameSettings = utilizer.GetComponent<GameSettings>();
		string playerID = gameSettings.GetPlayerID();
		 string path = Application.persistentDataPath + "/" + playerID + "_" + filename;
		 FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
		 StreamWriter sw = new StreamWriter(fs);
		 sw.WriteLine(str);
		 sw.Close();
		 fs.Close();
	}
	
	/// <summary>
	/// Returns only the first line, so text written with line breaks comes back cut. Returns null
	/// when the file for the current player id does not exist.
	/// </summary>
	public static string readStringFromFile(string filename){
		GameSettings gameSettings = utilizer.GetComponent<GameSettings>();
		string playerID = gameSettings.GetPlayerID();
		 string path = Application.persistentDataPath + "/" + playerID + "_" + filename;
		if(File.Exists(path)){
			FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
			StreamReader sr = new StreamReader(fs);
			string text = null;
			text = sr.ReadLine();
			sr.Close();
			fs.Close();
			return (text);
		}
		return null;
	}
	
	//call from function update and menu shop (diamond)
	public static IEnumerator updateDiamond(GameObject caller, int valueDiamond, string successCallBack = "", object callBackValue = null, string failureCallBack = ""){
		// Notices go to a child named "Panel" when the caller has one, and otherwise to the caller
		// itself.
		GameObject panel = caller;
		if(utilizer.FindChildByName(caller.transform,"Panel") != null){
			panel = (utilizer.FindChildByName(caller.transform,"Panel")).gameObject;
		}
			
		WWWForm form = new WWWForm();
		form.AddField("method_id","15");
		form.AddField("value",valueDiamond);
		//udpdate this field is 1 when need update
		if(successCallBack.Equals("onDiamondPurchaseSuccessful") && failureCallBack.Equals("onDiamondUpdateFailed")){
			form.AddField("is_buy_diamond",1);
		}
				
		WWW www = Execute(form, panel);
		yield return www;
		
		// On success, "dat" holds the new diamond total and the success callback receives
		// callBackValue. Any other outcome, including a null request, sends the failure callback
		// with no argument.
		if(checkRequest(www, panel)){
			IDictionary data = (IDictionary)Json.Deserialize(www.text);
			utilizer.playerData.Diamond = Convert.ToInt32(data["dat"]);
			utilizer.GetComponent<GameSettings>().SavePlayerProperties();
			//update success
			caller.SendMessage(successCallBack, callBackValue, SendMessageOptions.DontRequireReceiver);
		}else{
			//update failure because no internet connection
			caller.SendMessage(failureCallBack, SendMessageOptions.DontRequireReceiver);
		}
	}

	// Save diamond log want to send
	public static IEnumerator sendLogDiamond(string description, int diamond_old, string screen){
		// Method 20. The response is not read. Execute runs checkNetwork again before sending.
		if(checkNetwork(null)){
			WWWForm form = new WWWForm();
			form.AddField("method_id", "20");
			form.AddField("description", description);
			form.AddField("diamond_old", diamond_old);
			form.AddField("screen", screen);

			WWW www = Execute(form, null);
			yield return www;

		}

	}

	/**
	 * Encode
	 * param Encode
	 */
	public static void endcodeBase64( ref int valueEncode, ref string encodeText ){
		// Encodes the decimal text of the value as ASCII Base64, so 150 becomes "MTUw". The random
		// amount then added means the int no longer holds the real value, and decodeBase64
		// restores it from encodeText.
		byte[] toEncodeAsBytes = System.Text.ASCIIEncoding.ASCII.GetBytes(valueEncode.ToString());
		encodeText = System.Convert.ToBase64String(toEncodeAsBytes);
		// Set value encode
		valueEncode = valueEncode + NGUITools.RandomRange(10000, 99999);
	}
	
	/// <summary>
	/// Throws a FormatException when encodeText is not Base64 or does not decode to an integer.
	/// </summary>
	public static void decodeBase64( ref int valueEncode, ref string encodeText ){
		byte[] encodedDataAsBytes = System.Convert.FromBase64String(encodeText);
		string returnValue =  System.Text.ASCIIEncoding.ASCII.GetString(encodedDataAsBytes);
		valueEncode = System.Convert.ToInt32(returnValue);
	}
	// get methodId from form for check Send log diamond
	public static string getMethodId(WWWForm form){
		string methodId = string.Empty;
		// form.data is URL-encoded "key=value&key=value" text. Substring(10) skips the ten
		// characters of "method_id=", so "method_id=2&value=5" yields "2". An empty string is
		// returned when the field is absent.
		string pairs = System.Text.Encoding.Default.GetString(form.data);
		string[] pair = pairs.Split('&');
		for(int i=0; i<pair.Length;i++){
			if(pair[i].Contains("method_id=")){
				methodId = pair[i].ToString().Substring(10);
				break;
			}
		}
		return methodId;
	}

	// Compares two versions part by part as numbers, so "1.1.10" is newer than "1.1.9"; a missing part
	// counts as 0. Below zero when a is older than b, as string.Compare, whose order a version with a
	// part that is no number keeps.
	public static int compareVersion(string a, string b){
		string[] pa = a.Split('.'), pb = b.Split('.');
		// Shorter versions are padded with zeros, so "1.2" and "1.2.0" compare equal (0), and
		// "1.3" against "1.2.9" stops at the second part and returns a positive value.
		for(int i = 0; i < Math.Max(pa.Length, pb.Length); i++){
			int x = 0, y = 0;
			if((i < pa.Length && !int.TryParse(pa[i], out x)) || (i < pb.Length && !int.TryParse(pb[i], out y))){
				return string.Compare(a, b);
			}
			if(x != y) return x.CompareTo(y);
		}
		return 0;
	}

	//show popup check update version when relaunch game... GoToUpadate
	public static void showPopUpCheckUpdate(){
		// The confirm's button sends "onGoToUpdate" to goUtilizer, and the current screen stops
		// taking clicks while it is shown.
		GameObject goGenericConfirm = NGUITools.AddChild(Util.utilizer.InfoBar.transform.parent.gameObject,utilizer.getScreen(BasicScreen.ScreenID.GenericConfirm));
		utilizer.goTargetScreen.GetComponent<BasicScreen>().CanClick = false;
		goGenericConfirm.GetComponent<GenericConfirm>().SetUp(null, LanguageManager.Instance.GetTextValue("popup.updateapp"), goUtilizer, "onGoToUpdate", true);
	}

	public static bool checkBlackApps(){
		bool checkBad = Util.ninjaPlugin.Ad.CheckBlackApps();
		checkBad = false;
		if(checkBad){
			// show popup notice null for action when notice has closed
			Util.utilizer.ShowNotice(LanguageManager.Instance.GetTextValue("message.hackapps"), new Vector3(0,0,0), null);
		}
		return checkBad;
	}
	
	// Check Rooted
	public static bool CheckRooted(){
		return Util.ninjaPlugin.Ad.CheckRooted();
	}
}

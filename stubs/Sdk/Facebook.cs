// Stands in for the Facebook SDK for Unity (FB, FBResult and the Facebook namespace types the game names).
// No network: Login signs in the local player described by the JSON file at FB.LocalPlayerPath
// ({"id": "...", "name": "...", "picture": "url (optional)", "friends": [{"id": "...", "name": "...", "picture": "..."}, ...]});
// without that file it answers as a cancelled login. Every callback runs at once, inside the call.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Facebook;
using UnityEngine;

namespace Facebook
{
	public enum HttpMethod { GET, POST, DELETE }

	public delegate void FacebookDelegate(FBResult result);
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
}

public class FBResult
{
	public FBResult(string text, string error = null) {
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }
	public string Error { get; private set; }
}

public static class FB
{
	/// <summary>The local player's JSON file; set by the program's start from its option. Null or a missing file: logins are cancelled.</summary>
	public static string LocalPlayerPath;

	static bool loggedIn;
	static string userId = "";
	static Dictionary<string, object> me;
	static List<object> friends;
	static int requestCount;

	public static bool IsLoggedIn { get { return loggedIn; } }
	public static string UserId { get { return userId; } }

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null) {
		if (onInitComplete != null)
			Messages.Guard(() => onInitComplete());
	}

	public static void GetAuthResponse(FacebookDelegate callback = null) {
		answer(callback, authText(false));
	}

	public static void Login(string scope = "", FacebookDelegate callback = null) {
		if (!loggedIn && !loadLocalPlayer()) {
			Debug.Log("FB stand-in: no local player, login cancelled");
			answer(callback, authText(true));
			return;
		}
		loggedIn = true;
		answer(callback, authText(false));
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback = null) {
		if (!loggedIn) {
			answer(callback, null, "not logged in");
			return;
		}
		string path = query.Split('?')[0].TrimEnd('/');
		if (path == "/me/friends" || path == "/" + userId + "/friends") {
			Dictionary<string, object> result = new Dictionary<string, object>();
			result["data"] = friends;
			answer(callback, JsonSerializer.Serialize(result));
		}
		else if (path == "/me" || path == "/" + userId) {
			answer(callback, JsonSerializer.Serialize(me));
		}
		else {
			answer(callback, null, "unknown query " + query);
		}
	}

	public static void Feed(string link = "", string linkName = "", string linkCaption = "", string linkDescription = "",
		string picture = "", FacebookDelegate callback = null) {
		if (!loggedIn) {
			answer(callback, "{\"cancelled\":true}");
			return;
		}
		requestCount++;
		answer(callback, "{\"post_id\":\"" + userId + "_" + requestCount + "\"}");
	}

	public static void AppRequest(string message, string[] to = null, string filters = "", string[] excludeIds = null,
		int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null) {
		if (!loggedIn) {
			answer(callback, "{\"cancelled\":true}");
			return;
		}
		requestCount++;
		Dictionary<string, object> result = new Dictionary<string, object>();
		result["request"] = requestCount.ToString();
		result["to"] = to != null ? to : new string[0];
		answer(callback, JsonSerializer.Serialize(result));
	}

	static void answer(FacebookDelegate callback, string text, string error = null) {
		if (callback != null)
			Messages.Guard(() => callback(new FBResult(text, error)));
	}

	static string authText(bool cancelled) {
		Dictionary<string, object> result = new Dictionary<string, object>();
		result["is_logged_in"] = loggedIn;
		result["user_id"] = userId;
		result["access_token"] = loggedIn ? "local" : "";
		if (cancelled)
			result["cancelled"] = true;
		return JsonSerializer.Serialize(result);
	}

	/// <summary>Reads LocalPlayerPath into the "/me" and friends answers; false when there is no usable file.</summary>
	static bool loadLocalPlayer() {
		if (string.IsNullOrEmpty(LocalPlayerPath) || !File.Exists(LocalPlayerPath))
			return false;
		try {
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(LocalPlayerPath))) {
				JsonElement root = doc.RootElement;
				me = person(root);
				friends = new List<object>();
				JsonElement list;
				if (root.TryGetProperty("friends", out list) && list.ValueKind == JsonValueKind.Array) {
					foreach (JsonElement friend in list.EnumerateArray())
						friends.Add(person(friend));
				}
			}
		}
		catch (System.Exception e) {
			Debug.LogError("FB stand-in: cannot read " + LocalPlayerPath + ": " + e.Message);
			return false;
		}
		userId = (string)me["id"];
		return userId.Length > 0;
	}

	// {"id", "name", "picture": {"data": {"url"}}} as the Graph API answers a person.
	static Dictionary<string, object> person(JsonElement e) {
		Dictionary<string, object> url = new Dictionary<string, object>();
		url["url"] = text(e, "picture");
		Dictionary<string, object> picture = new Dictionary<string, object>();
		picture["data"] = url;
		Dictionary<string, object> p = new Dictionary<string, object>();
		p["id"] = text(e, "id");
		p["name"] = text(e, "name");
		p["picture"] = picture;
		return p;
	}

	static string text(JsonElement e, string name) {
		JsonElement v;
		if (e.ValueKind != JsonValueKind.Object || !e.TryGetProperty(name, out v))
			return "";
		return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ToString();
	}
}

// Stands in for the localisation plug-in's LanguageManager: string tables per language ("en", "ja"),
// read from Resources/Languages/<lang>.json (a flat JSON object of key -> text). An unknown key gives
// the key back. The first table is the system language's; ChangeLanguage switches it.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public class LanguageManager {

	public const string DefaultLanguage = "en";

	static LanguageManager instance;

	Dictionary<string, string> table = new Dictionary<string, string>();
	string currentLanguage;

	public static LanguageManager Instance {
		get {
			if (instance == null) {
				instance = new LanguageManager();
				instance.ChangeLanguage(instance.GetSystemLanguage());
			}
			return instance;
		}
	}

	public string CurrentLanguage {
		get { return currentLanguage; }
	}

	/// <summary>
	/// The code the game stores and compares ("ja" or "en"): Japanese for a Japanese system, else English.
	/// </summary>
	public string GetSystemLanguage() {
		return Application.systemLanguage == SystemLanguage.Japanese ? "ja" : DefaultLanguage;
	}

	/// <summary>
	/// Loads the table of lang ("en", "ja"; "ja-JP" counts as "ja"). A language without a table falls back to English.
	/// </summary>
	public void ChangeLanguage(string lang) {
		string code = Normalize(lang);
		Dictionary<string, string> loaded = Load(code);
		if (loaded == null && code != DefaultLanguage) {
			code = DefaultLanguage;
			loaded = Load(code);
		}
		table = loaded ?? new Dictionary<string, string>();
		currentLanguage = code;
	}

	public string GetTextValue(string key) {
		string text;
		if (key != null && table.TryGetValue(key, out text) && text != null)
			return text;
		return key;
	}

	static string Normalize(string lang) {
		if (string.IsNullOrEmpty(lang))
			return DefaultLanguage;
		string code = lang.Trim().ToLowerInvariant();
		int cut = code.IndexOfAny(new char[] { '-', '_' });
		if (cut > 0)
			code = code.Substring(0, cut);
		return code.Length > 0 ? code : DefaultLanguage;
	}

	static Dictionary<string, string> Load(string code) {
		TextAsset asset = Resources.Load<TextAsset>("Languages/" + code);
		if (asset == null || string.IsNullOrEmpty(asset.text))
			return null;
		try {
			return JsonSerializer.Deserialize<Dictionary<string, string>>(asset.text);
		} catch (JsonException e) {
			Debug.LogError("LanguageManager: bad table Languages/" + code + ": " + e.Message);
			return null;
		}
	}
}

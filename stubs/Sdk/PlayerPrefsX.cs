// Stands in for the PlayerPrefsX helper: string/int arrays and bools kept in UnityEngine.PlayerPrefs,
// so they persist with it. Arrays are stored as a JSON array string under the key ("[1,2,3]",
// "[\"a\"]", "[]"); a bool as the int 1 or 0. A missing key, or a value that is not such an array,
// reads as an empty array.
using System.Text.Json;
using UnityEngine;

public static class PlayerPrefsX {

	public static void SetStringArray(string key, string[] values) {
		PlayerPrefs.SetString(key, JsonSerializer.Serialize(values ?? new string[0]));
	}

	public static string[] GetStringArray(string key) {
		return Read<string[]>(key) ?? new string[0];
	}

	public static void SetIntArray(string key, int[] values) {
		PlayerPrefs.SetString(key, JsonSerializer.Serialize(values ?? new int[0]));
	}

	public static int[] GetIntArray(string key) {
		return Read<int[]>(key) ?? new int[0];
	}

	public static void SetBool(string key, bool value) {
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}

	public static bool GetBool(string key, bool defaultValue) {
		if (!PlayerPrefs.HasKey(key))
			return defaultValue;
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
	}

	static T Read<T>(string key) where T : class {
		if (!PlayerPrefs.HasKey(key))
			return null;
		string stored = PlayerPrefs.GetString(key, string.Empty);
		if (string.IsNullOrEmpty(stored) || stored[0] != '[')
			return null;
		try {
			return JsonSerializer.Deserialize<T>(stored);
		} catch (JsonException) {
			return null;
		}
	}
}

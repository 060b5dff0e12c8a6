/*
 * Picks one of two ad networks when the object starts. It uses the Init and Load pair if
 * IsStoreJapan is true or the stored language is "ja", and the Admob pair otherwise, and only when
 * Util.checkNetwork passes. Each failure callback switches to the other network's pair. Every
 * static call first checks isAvailable, so in the editor each returns at once, giving false for
 * the queries.
 */
using System;
using UnityEngine;

public class AdManager : MonoBehaviour
{
	public const string MK_APPC_IOS = @"YOUR_APPC_MEDIA_KEY";

	private int countAppC = 0;

	/// <summary>
	/// False inside the Unity editor and true in any player build.
	/// </summary>
	public static bool isAvailable
	{
		get
		{
			if (Application.isEditor)
				return false;

			return true;
		}
	}

	public static void Init()
	{
		if (!isAvailable)
			return;
	}

	public static void Load()
	{
		if (!isAvailable)
			return;
	}

	public static void RemoveNadView()
	{
		if (!isAvailable)
			return;
	}

	public static bool IsStoreJapan()
	{
		if (!isAvailable)
			return false;

		return false;
	}

	public static bool IsNadViewExisted()
	{
		if (!isAvailable)
			return false;

		return false;
	}

	public static void InitAdmob()
	{
		if (!isAvailable)
			return;
	}

	public static void LoadAdmob()
	{
		if (!isAvailable)
			return;
	}

	public static void RemoveAdmobView()
	{
		if (!isAvailable)
			return;
	}

	public static bool IsAdmobExisted()
	{
		if (!isAvailable)
			return false;

		return false;
	}

	void Awake()
	{
	}

	void Start()
	{
		// An empty stored language is filled from the system language before the "ja" check below.
		if (Util.utilizer.Language == String.Empty)
			Util.utilizer.Language = LanguageManager.Instance.GetSystemLanguage();

		if (IsStoreJapan() || Util.utilizer.Language.Equals("ja"))
		{
			if (Util.checkNetwork(null))
			{
				Init();
				Load();
			}
		}
		else
		{
			if (Util.checkNetwork(null))
			{
				InitAdmob();
				LoadAdmob();
			}
		}
	}

	public void NadViewLoadFailed()
	{
		InitAdmob();
		LoadAdmob();
	}

	public void AdmobViewLoadFailed()
	{
		Init();
		Load();
	}

	/// <summary>
	/// Counts resumes and wraps back to 0 on the third.
	/// </summary>
	void OnApplicationPause(bool value)
	{
		if (value)
		{
			//pausing
		}
		else
		{
			//resuming
			countAppC++;
			if (countAppC == 3)
			{
				countAppC = 0;
			}
		}
	}

	void OnApplicationQuit()
	{
	}
}

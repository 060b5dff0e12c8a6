// Stands in for NGUI's UICamera (event dispatch with genericEventHandler, and mainCamera) and UIEventListener (the
// onClick delegate). Nothing is raycast: the host's `tap` calls UICamera.Tap(go), which delivers NGUI's click sequence
// to that object.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static public List<UICamera> list = new List<UICamera>();

	/// <summary>
	/// Receives a copy of every event sent to an object.
	/// </summary>
	static public GameObject genericEventHandler;

	static bool mNotifying = false;

	/// <summary>
	/// The camera of the first UICamera in the scene; without one, Camera.main.
	/// </summary>
	static public Camera mainCamera
	{
		get
		{
			for (int i = 0; i < list.Count; ++i)
			{
				UICamera uc = list[i];
				if (uc != null)
				{
					Camera cam = uc.GetComponent<Camera>();
					if (cam != null) return cam;
				}
			}
			return Camera.main;
		}
	}

	protected virtual void Awake ()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	protected virtual void OnEnable ()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	protected virtual void OnDisable ()
	{
		list.Remove(this);
	}

	protected virtual void OnDestroy ()
	{
		list.Remove(this);
	}

	/// <summary>
	/// Sends the event to the object (if active) and a copy to genericEventHandler, as NGUI does.
	/// </summary>
	static public void Notify (GameObject go, string funcName, object obj)
	{
		if (mNotifying) return;
		mNotifying = true;

		try
		{
			if (NGUITools.GetActive(go))
			{
				go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);

				if (genericEventHandler != null && genericEventHandler != go)
				{
					genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		finally
		{
			mNotifying = false;
		}
	}

	/// <summary>
	/// The host's touch on an object: like NGUI's press and release on it, it sends OnPress(true), OnPress(false) and
	/// OnClick to the object (copies to genericEventHandler); like NGUI, a message is skipped when an earlier handler
	/// has turned the object off. False when the object is missing or inactive.
	/// </summary>
	static public bool Tap (GameObject target)
	{
		if (!NGUITools.GetActive(target)) return false;

		Notify(target, "OnPress", true);
		Notify(target, "OnPress", false);
		Notify(target, "OnClick", null);
		return true;
	}
}

/// <summary>
/// Turns the clicks an object receives into onClick calls; Get(go) adds it when missing.
/// </summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate (GameObject go);

	[System.NonSerialized] public VoidDelegate onClick;

	void OnClick () { if (onClick != null) onClick(gameObject); }

	static public UIEventListener Get (GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

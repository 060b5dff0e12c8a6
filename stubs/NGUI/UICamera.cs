// Stands in for NGUI's UICamera (event dispatch: current, currentTouch, hovered/selected object, genericEventHandler,
// mainCamera) and UIEventListener (per-object delegates). Nothing is raycast: the host's `tap` calls UICamera.Tap(go),
// which delivers NGUI's click sequence to that object.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>
	/// What NGUI keeps about one touch or mouse button.
	/// </summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public Camera pressedCam;
		public GameObject last;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
		public float clickTime = 0f;
		public bool touchBegan = true;
		public bool pressStarted = false;
	}

	static public List<UICamera> list = new List<UICamera>();

	static public UICamera current = null;
	static public Camera currentCamera = null;
	static public int currentTouchID = -1;
	static public MouseOrTouch currentTouch = null;
	static public GameObject hoveredObject;
	static public GameObject selectedObject;
	static public Vector2 lastTouchPosition = Vector2.zero;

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

	static public UICamera eventHandler
	{
		get
		{
			for (int i = 0; i < list.Count; ++i)
			{
				if (list[i] != null && list[i].enabled) return list[i];
			}
			return null;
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
	/// The host's touch on an object: like NGUI's press and release on it. Sets current, currentCamera, currentTouch
	/// (pos at the object's screen point when there is a camera), hoveredObject and selectedObject, then sends
	/// OnPress(true), OnPress(false) and OnClick to the object (copies to genericEventHandler); like NGUI, a message
	/// is skipped when an earlier handler has turned the object off. False when the object is missing or inactive.
	/// </summary>
	static public bool Tap (GameObject target)
	{
		if (!NGUITools.GetActive(target)) return false;

		Camera cam = mainCamera;
		Vector2 pos = Vector2.zero;
		if (cam != null) pos = cam.WorldToScreenPoint(target.transform.position);

		MouseOrTouch touch = new MouseOrTouch();
		touch.pos = pos;
		touch.lastPos = pos;
		touch.pressedCam = cam;
		touch.current = target;
		touch.last = target;
		touch.pressed = target;
		touch.dragged = target;
		touch.pressStarted = true;

		current = eventHandler;
		currentCamera = cam;
		currentTouchID = -1;
		currentTouch = touch;
		lastTouchPosition = pos;
		hoveredObject = target;
		selectedObject = target;

		Notify(target, "OnPress", true);

		touch.touchBegan = false;
		touch.pressStarted = false;
		Notify(target, "OnPress", false);

		touch.clickTime = Time.realtimeSinceStartup;
		Notify(target, "OnClick", null);

		currentTouch = null;
		current = null;
		return true;
	}
}

/// <summary>
/// Turns the UI messages an object receives into delegate calls; Get(go) adds it when missing.
/// </summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate (GameObject go);
	public delegate void BoolDelegate (GameObject go, bool state);
	public delegate void FloatDelegate (GameObject go, float delta);
	public delegate void VectorDelegate (GameObject go, Vector2 delta);
	public delegate void ObjectDelegate (GameObject go, GameObject draggedObject);
	public delegate void StringDelegate (GameObject go, string text);
	public delegate void KeyCodeDelegate (GameObject go, KeyCode key);

	public object parameter;

	[System.NonSerialized] public VoidDelegate onSubmit;
	[System.NonSerialized] public VoidDelegate onClick;
	[System.NonSerialized] public VoidDelegate onDoubleClick;
	[System.NonSerialized] public BoolDelegate onHover;
	[System.NonSerialized] public BoolDelegate onPress;
	[System.NonSerialized] public BoolDelegate onSelect;
	[System.NonSerialized] public FloatDelegate onScroll;
	[System.NonSerialized] public VectorDelegate onDrag;
	[System.NonSerialized] public ObjectDelegate onDrop;
	[System.NonSerialized] public StringDelegate onInput;
	[System.NonSerialized] public KeyCodeDelegate onKey;

	void OnSubmit () { if (onSubmit != null) onSubmit(gameObject); }
	void OnClick () { if (onClick != null) onClick(gameObject); }
	void OnDoubleClick () { if (onDoubleClick != null) onDoubleClick(gameObject); }
	void OnHover (bool isOver) { if (onHover != null) onHover(gameObject, isOver); }
	void OnPress (bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	void OnSelect (bool selected) { if (onSelect != null) onSelect(gameObject, selected); }
	void OnScroll (float delta) { if (onScroll != null) onScroll(gameObject, delta); }
	void OnDrag (Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
	void OnDrop (GameObject go) { if (onDrop != null) onDrop(gameObject, go); }
	void OnInput (string text) { if (onInput != null) onInput(gameObject, text); }
	void OnKey (KeyCode key) { if (onKey != null) onKey(gameObject, key); }

	static public UIEventListener Get (GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

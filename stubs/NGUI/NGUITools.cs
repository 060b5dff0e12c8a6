// Stands in for NGUI's helper classes NGUITools (children, widgets, activation, destroy, sound, random) and NGUIMath
// (hex colours, pivot offsets, widget bounds), with NGUI's behaviour for the members the game calls.
using UnityEngine;

static public class NGUITools
{
	static public float soundVolume = 1f;

	/// <summary>
	/// NGUI's sound call. Nothing is heard here: with a clip and an audible volume the clip is handed to an AudioSource
	/// on the main camera (PlayOneShot, state only) and that source is returned; otherwise null.
	/// </summary>
	static public AudioSource PlaySound (AudioClip clip) { return PlaySound(clip, 1f, 1f); }

	static public AudioSource PlaySound (AudioClip clip, float volume) { return PlaySound(clip, volume, 1f); }

	static public AudioSource PlaySound (AudioClip clip, float volume, float pitch)
	{
		volume *= soundVolume;

		if (clip != null && volume > 0.01f)
		{
			Camera cam = UICamera.mainCamera;
			if (cam == null) return null;

			AudioSource source = cam.GetComponent<AudioSource>();
			if (source == null) source = cam.gameObject.AddComponent<AudioSource>();
			source.pitch = pitch;
			source.PlayOneShot(clip, volume);
			return source;
		}
		return null;
	}

	/// <summary>
	/// A random integer between min and max, both included.
	/// </summary>
	static public int RandomRange (int min, int max)
	{
		if (min == max) return min;
		return UnityEngine.Random.Range(min, max + 1);
	}

	/// <summary>
	/// A new empty child of the parent, at the parent's origin, on the parent's layer.
	/// </summary>
	static public GameObject AddChild (GameObject parent)
	{
		return Attach(new GameObject(), parent);
	}

	/// <summary>
	/// An instance of the prefab under the parent, at the parent's origin with unit scale, on the parent's layer.
	/// </summary>
	static public GameObject AddChild (GameObject parent, GameObject prefab)
	{
		return Attach(Object.Instantiate(prefab) as GameObject, parent);
	}

	static GameObject Attach (GameObject go, GameObject parent)
	{
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	static public T AddChild<T> (GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = GetTypeName<T>();
		return go.AddComponent<T>();
	}

	static public string GetTypeName<T> ()
	{
		string s = typeof(T).ToString();
		if (s.StartsWith("UI")) s = s.Substring(2);
		else if (s.StartsWith("UnityEngine.")) s = s.Substring(12);
		return s;
	}

	/// <summary>
	/// The depth one above the highest widget under the object (0 when there is none).
	/// </summary>
	static public int CalculateNextDepth (GameObject go)
	{
		int depth = -1;
		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
		for (int i = 0, imax = widgets.Length; i < imax; ++i) depth = Mathf.Max(depth, widgets[i].depth);
		return depth + 1;
	}

	/// <summary>
	/// A new child carrying a widget of type T, 100 x 100, one depth above the widgets already there.
	/// </summary>
	static public T AddWidget<T> (GameObject go) where T : UIWidget
	{
		int depth = CalculateNextDepth(go);
		T widget = AddChild<T>(go);
		widget.width = 100;
		widget.height = 100;
		widget.depth = depth;
		widget.gameObject.layer = go.layer;
		return widget;
	}

	static public UISprite AddSprite (GameObject go, UIAtlas atlas, string spriteName)
	{
		UISpriteData sp = (atlas != null) ? atlas.GetSprite(spriteName) : null;
		UISprite sprite = AddWidget<UISprite>(go);
		sprite.type = (sp == null || !sp.hasBorder) ? UISprite.Type.Simple : UISprite.Type.Sliced;
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}

	/// <summary>
	/// A trigger BoxCollider sized to the widgets of the object (another kind of collider there is replaced).
	/// </summary>
	static public BoxCollider AddWidgetCollider (GameObject go)
	{
		if (go == null) return null;

		Collider col = go.GetComponent<Collider>();
		BoxCollider box = col as BoxCollider;

		if (box == null)
		{
			if (col != null) Object.DestroyImmediate(col);
			box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
		}

		Vector3 min, max;
		NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform, false, out min, out max);
		box.center = (min + max) * 0.5f;
		Vector3 size = max - min;
		box.size = new Vector3(size.x, size.y, 0f);
		return box;
	}

	static public bool GetActive (GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	static public bool GetActive (Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}

	static public void SetActiveSelf (GameObject go, bool state)
	{
		go.SetActive(state);
	}

	/// <summary>
	/// NGUI's activation: turning on activates the object and, when all of its children are inactive, each child
	/// the same way (Unity 3.5-style nesting); turning off deactivates the object only.
	/// </summary>
	static public void SetActive (GameObject go, bool state)
	{
		if (go == null) return;
		if (state) Activate(go.transform);
		else Deactivate(go.transform);
	}

	static public void SetActiveChildren (GameObject go, bool state)
	{
		Transform t = go.transform;

		if (state)
		{
			for (int i = 0, imax = t.childCount; i < imax; ++i) Activate(t.GetChild(i));
		}
		else
		{
			for (int i = 0, imax = t.childCount; i < imax; ++i) Deactivate(t.GetChild(i));
		}
	}

	static void Activate (Transform t)
	{
		SetActiveSelf(t.gameObject, true);

		for (int i = 0, imax = t.childCount; i < imax; ++i)
		{
			if (t.GetChild(i).gameObject.activeSelf) return;
		}

		for (int i = 0, imax = t.childCount; i < imax; ++i) Activate(t.GetChild(i));
	}

	static void Deactivate (Transform t)
	{
		SetActiveSelf(t.gameObject, false);
	}

	/// <summary>
	/// Destroys the object; a GameObject is first taken out of its parent, so it no longer counts as a child this frame.
	/// </summary>
	static public void Destroy (Object obj)
	{
		if (obj != null)
		{
			GameObject go = obj as GameObject;
			if (go != null) go.transform.parent = null;
			Object.Destroy(obj);
		}
	}

	static public T FindInParents<T> (GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}
}

static public class NGUIMath
{
	/// <summary>
	/// 0xRRGGBBAA to a colour.
	/// </summary>
	static public Color HexToColor (uint val)
	{
		float r = ((val >> 24) & 0xFF) / 255f;
		float g = ((val >> 16) & 0xFF) / 255f;
		float b = ((val >> 8) & 0xFF) / 255f;
		float a = (val & 0xFF) / 255f;
		return new Color(r, g, b, a);
	}

	/// <summary>
	/// Where the pivot sits inside the widget, from (0,0) bottom-left to (1,1) top-right.
	/// </summary>
	static public Vector2 GetPivotOffset (UIWidget.Pivot pv)
	{
		Vector2 v = Vector2.zero;

		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
		else v.x = 0f;

		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
		else v.y = 0f;

		return v;
	}

	/// <summary>
	/// The box, in the space of relativeTo, around the widgets of content and its descendants (active ones only unless
	/// considerInactive). With no widget, both corners are zero.
	/// </summary>
	static public void CalculateRelativeWidgetBounds (Transform relativeTo, Transform content, bool considerInactive, out Vector3 min, out Vector3 max)
	{
		min = Vector3.zero;
		max = Vector3.zero;
		bool found = false;
		Collect(relativeTo, content, considerInactive, ref min, ref max, ref found);
	}

	static void Collect (Transform relativeTo, Transform t, bool considerInactive, ref Vector3 min, ref Vector3 max, ref bool found)
	{
		if (!considerInactive && !t.gameObject.activeInHierarchy) return;

		UIWidget w = t.GetComponent<UIWidget>();

		if (w != null && (considerInactive || w.enabled))
		{
			Vector2 po = w.pivotOffset;
			float x0 = -po.x * w.width;
			float y0 = -po.y * w.height;
			float x1 = x0 + w.width;
			float y1 = y0 + w.height;

			Vector3[] corners = new Vector3[]
			{
				new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f),
			};

			for (int i = 0; i < 4; ++i)
			{
				Vector3 p = ToSpace(relativeTo, t, corners[i]);

				if (!found)
				{
					min = p;
					max = p;
					found = true;
				}
				else
				{
					min = Vector3.Min(min, p);
					max = Vector3.Max(max, p);
				}
			}
		}

		for (int i = 0, imax = t.childCount; i < imax; ++i)
		{
			Collect(relativeTo, t.GetChild(i), considerInactive, ref min, ref max, ref found);
		}
	}

	// A point in t's local space carried up through the local transforms until the space of relativeTo.
	static Vector3 ToSpace (Transform relativeTo, Transform t, Vector3 p)
	{
		for (Transform c = t; c != null && c != relativeTo; c = c.parent)
		{
			p = c.localRotation * Vector3.Scale(c.localScale, p) + c.localPosition;
		}
		return p;
	}
}

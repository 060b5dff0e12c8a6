// Stands in for NGUI's UIRoot (scales its object so that the UI's design height spans the camera's two units, as NGUI
// does) and UIAnchor (sticks an object to a screen side by a relative and a pixel offset; kept as data, not laid out).
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		PixelPerfect,
		FixedSize,
		FixedSizeOnMobiles,
	}

	static public List<UIRoot> list = new List<UIRoot>();

	public Scaling scalingStyle = Scaling.PixelPerfect;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	/// <summary>
	/// The height the UI is laid out for: manualHeight for a fixed size, otherwise the screen height within the limits.
	/// </summary>
	public int activeHeight
	{
		get
		{
			if (scalingStyle == Scaling.FixedSize) return manualHeight;
			int height = Mathf.Max(2, Screen.height);
			if (scalingStyle == Scaling.FixedSizeOnMobiles) return manualHeight;
			if (height < minimumHeight) return minimumHeight;
			if (height > maximumHeight) return maximumHeight;
			return height;
		}
	}

	protected virtual void OnEnable () { list.Add(this); }

	void Start () { Update(); }

	void Update ()
	{
		float size = 2f / activeHeight;
		transform.localScale = new Vector3(size, size, size);
	}

	protected virtual void OnDisable () { list.Remove(this); }
}

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	public Side side = Side.Center;

	/// <summary>
	/// Offset as a fraction of the screen size; the game writes its y.
	/// </summary>
	public Vector2 relativeOffset = Vector2.zero;
}

// Stands in for NGUI's drawable classes: UIRect (anchors, alpha, finalAlpha), UIWidget (color, depth, size, pivot),
// UILabel, UISprite, UITexture, UIPanel, and the data they point at (UIAtlas with UISpriteData, UIFont).
// Nothing is drawn: they hold the state the game reads and writes. Serialized state uses NGUI's own field names.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;

		public AnchorPoint () { }
		public AnchorPoint (float relative) { this.relative = relative; }

		public void Set (Transform target, float relative, float absolute)
		{
			this.target = target;
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}
	}

	// Anchors are kept as data (nothing is laid out from them).
	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	/// <summary>
	/// The nearest UIRect on an ancestor object, or null.
	/// </summary>
	public UIRect parent
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				UIRect r = t.GetComponent<UIRect>();
				if (r != null) return r;
			}
			return null;
		}
	}

	/// <summary>
	/// The alpha this rect is seen with: its own alpha times the finalAlpha of the nearest UIRect above it
	/// (a widget under a panel fades with the panel, a panel under a panel with its parent panel).
	/// </summary>
	public float finalAlpha
	{
		get
		{
			UIRect p = parent;
			return (p != null) ? p.finalAlpha * alpha : alpha;
		}
	}

	public void SetAnchor (GameObject go, int left, int bottom, int right, int top)
	{
		Transform t = (go != null) ? go.transform : null;
		leftAnchor.Set(t, 0f, left);
		rightAnchor.Set(t, 1f, right);
		bottomAnchor.Set(t, 0f, bottom);
		topAnchor.Set(t, 1f, top);
	}

	public void SetAnchor (GameObject go) { SetAnchor(go, 0, 0, 0, 0); }
}

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = Mathf.Max(value, minWidth); }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = Mathf.Max(value, minHeight); }
	}

	public virtual int minWidth { get { return 2; } }
	public virtual int minHeight { get { return 2; } }

	/// <summary>
	/// As in NGUI, changing the pivot moves the transform so that the widget stays where it was on screen.
	/// </summary>
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot != value)
			{
				Vector2 before = pivotOffset;
				mPivot = value;
				Vector2 after = pivotOffset;

				Transform t = transform;
				Vector3 delta = new Vector3((after.x - before.x) * mWidth, (after.y - before.y) * mHeight, 0f);
				Vector3 s = t.localScale;
				delta = t.localRotation * new Vector3(delta.x * s.x, delta.y * s.y, 0f);
				Vector3 pos = t.localPosition;
				pos.x = Mathf.Round(pos.x + delta.x);
				pos.y = Mathf.Round(pos.y + delta.y);
				t.localPosition = pos;
			}
		}
	}

	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

	public bool isVisible { get { return enabled && gameObject.activeInHierarchy && finalAlpha > 0.001f; } }

	public virtual void MakePixelPerfect () { }
}

public class UILabel : UIWidget
{
	[SerializeField] protected string mText = "";
	[SerializeField] protected int mFontSize = 16;
	[SerializeField] protected UIFont mFont;
	[SerializeField] protected Font mTrueTypeFont;

	static readonly Regex mMarkup = new Regex(@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{2}|-|/?[bius]|/?sub|/?sup|/?c|/url|url=[^\]]*)\]");

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = Mathf.Clamp(value, 0, 256); }
	}

	public UIFont bitmapFont
	{
		get { return mFont; }
		set { mFont = value; }
	}

	public Font trueTypeFont
	{
		get { return mTrueTypeFont; }
		set { mTrueTypeFont = value; }
	}

	/// <summary>
	/// The text without NGUI's colour and style markup, as it would be printed.
	/// </summary>
	public string printedText
	{
		get { return string.IsNullOrEmpty(mText) ? "" : mMarkup.Replace(mText, ""); }
	}

	/// <summary>
	/// Plain measure: each character is half the font size wide, each line one font size high.
	/// </summary>
	public Vector2 printedSize
	{
		get
		{
			string s = printedText;
			if (s.Length == 0) return Vector2.zero;
			string[] lines = s.Split('\n');
			int longest = 0;
			for (int i = 0; i < lines.Length; ++i) longest = Mathf.Max(longest, lines[i].Length);
			return new Vector2(longest * mFontSize * 0.5f, lines.Length * mFontSize);
		}
	}
}

public class UISprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
		Filled,
		Advanced,
	}

	public enum FillDirection
	{
		Horizontal,
		Vertical,
		Radial90,
		Radial180,
		Radial360,
	}

	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;
	[SerializeField] Type mType = Type.Simple;
	[SerializeField] FillDirection mFillDirection = FillDirection.Radial360;
	[SerializeField] float mFillAmount = 1.0f;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}

	public Type type
	{
		get { return mType; }
		set { mType = value; }
	}

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}

	public UISpriteData GetAtlasSprite ()
	{
		return (mAtlas != null) ? mAtlas.GetSprite(mSpriteName) : null;
	}

	/// <summary>
	/// Takes the sprite's size from the atlas data when the atlas has it; otherwise the size stays.
	/// </summary>
	public override void MakePixelPerfect ()
	{
		UISpriteData sp = GetAtlasSprite();
		if (sp != null && sp.width > 0 && sp.height > 0 && (mType == Type.Simple || mType == Type.Filled))
		{
			width = sp.width;
			height = sp.height;
		}
	}
}

public class UITexture : UIWidget
{
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);
	[SerializeField] Texture mTexture;
	[SerializeField] Material mMat;

	public Texture mainTexture
	{
		get
		{
			if (mTexture != null) return mTexture;
			return (mMat != null) ? mMat.mainTexture : null;
		}
		set { mTexture = value; }
	}

	public Material material
	{
		get { return mMat; }
		set { mMat = value; }
	}

	public Rect uvRect
	{
		get { return mRect; }
		set { mRect = value; }
	}

	/// <summary>
	/// Takes the texture's size when it has one; otherwise the size stays.
	/// </summary>
	public override void MakePixelPerfect ()
	{
		Texture tex = mainTexture;
		if (tex != null && tex.width > 0 && tex.height > 0)
		{
			width = tex.width;
			height = tex.height;
		}
	}
}

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}
}

[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x = 0;
	public int y = 0;
	public int width = 0;
	public int height = 0;

	public int borderLeft = 0;
	public int borderRight = 0;
	public int borderTop = 0;
	public int borderBottom = 0;

	public bool hasBorder { get { return (borderLeft | borderRight | borderTop | borderBottom) != 0; } }
}

public class UIAtlas : MonoBehaviour
{
	// The sprites the atlas holds (names and sizes only).
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();

	public List<UISpriteData> spriteList
	{
		get { return mSprites; }
		set { mSprites = value; }
	}

	/// <summary>
	/// The sprite data of that name, or null when the atlas has no such sprite.
	/// </summary>
	public UISpriteData GetSprite (string name)
	{
		if (string.IsNullOrEmpty(name) || mSprites == null) return null;
		for (int i = 0, imax = mSprites.Count; i < imax; ++i)
		{
			UISpriteData s = mSprites[i];
			if (s != null && s.name == name) return s;
		}
		return null;
	}
}

public class UIFont : MonoBehaviour
{
}

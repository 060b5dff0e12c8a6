// Stands in for NGUI's layout and scrolling classes: UIGrid and UITable (Reposition lays out the active children),
// UIScrollView and its old name UIDraggablePanel, UIDragScrollView and UICenterOnChild. Nothing is dragged here.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;

	/// <summary>
	/// Children per row (Horizontal) or column (Vertical); 0 for a single line.
	/// </summary>
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	[System.NonSerialized] bool mStarted = false;
	[System.NonSerialized] bool mReposition = false;

	/// <summary>
	/// Asks for a Reposition at the next Update.
	/// </summary>
	public bool repositionNow
	{
		get { return mReposition; }
		set
		{
			if (value)
			{
				mReposition = true;
				enabled = true;
			}
		}
	}

	protected virtual void Start ()
	{
		mStarted = true;
		Reposition();
		enabled = false;
	}

	protected virtual void Update ()
	{
		if (mReposition) Reposition();
		enabled = false;
	}

	/// <summary>
	/// The active children, in order; inactive ones take no cell (of a grid or a table).
	/// </summary>
	internal static List<Transform> ActiveChildren (Transform parent)
	{
		List<Transform> list = new List<Transform>();

		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform t = parent.GetChild(i);
			if (t != null && NGUITools.GetActive(t.gameObject)) list.Add(t);
		}
		return list;
	}

	/// <summary>
	/// Puts the children into cells: along x by cellWidth and down y by cellHeight, starting a new line after
	/// maxPerLine. Before the grid has started this only marks the work, which Start then does (as in NGUI).
	/// </summary>
	public void Reposition ()
	{
		if (!mStarted)
		{
			mReposition = true;
			return;
		}

		mReposition = false;

		List<Transform> list = ActiveChildren(transform);
		int x = 0;
		int y = 0;

		for (int i = 0, imax = list.Count; i < imax; ++i)
		{
			Transform t = list[i];
			float depth = t.localPosition.z;
			Vector3 pos = (arrangement == Arrangement.Horizontal) ?
				new Vector3(cellWidth * x, -cellHeight * y, depth) :
				new Vector3(cellWidth * y, -cellHeight * x, depth);
			t.localPosition = pos;

			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

public class UITable : MonoBehaviour
{
	/// <summary>
	/// Children per row; 0 for a single row.
	/// </summary>
	public int columns = 0;

	[System.NonSerialized] bool mStarted = false;

	protected virtual void Start ()
	{
		mStarted = true;
		Reposition();
	}

	/// <summary>
	/// Lays the active children out by the size of their widgets: left to right in rows of `columns`, rows going
	/// down, each cell as wide as its column's widest child and as high as its row's highest. Before the table has
	/// started this does nothing: Start lays them out (as in NGUI).
	/// </summary>
	public void Reposition ()
	{
		if (!mStarted) return;

		List<Transform> list = UIGrid.ActiveChildren(transform);
		int count = list.Count;
		if (count == 0) return;

		int cols = columns > 0 ? columns : count;
		int rows = (count + cols - 1) / cols;

		Vector3[] mins = new Vector3[count];
		Vector3[] maxs = new Vector3[count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[rows];

		for (int i = 0; i < count; ++i)
		{
			Transform t = list[i];
			Vector3 min, max;
			NGUIMath.CalculateRelativeWidgetBounds(t, t, false, out min, out max);
			Vector3 scale = t.localScale;
			min = Vector3.Scale(min, scale);
			max = Vector3.Scale(max, scale);
			mins[i] = min;
			maxs[i] = max;

			int c = i % cols;
			int r = i / cols;
			colWidth[c] = Mathf.Max(colWidth[c], max.x - min.x);
			rowHeight[r] = Mathf.Max(rowHeight[r], max.y - min.y);
		}

		float yOffset = 0f;

		for (int r = 0; r < rows; ++r)
		{
			float xOffset = 0f;

			for (int c = 0; c < cols; ++c)
			{
				int i = r * cols + c;
				if (i >= count) break;

				Transform t = list[i];
				Vector3 pos = t.localPosition;
				// The child's left edge at the cell's left edge, its top edge at the row's top.
				pos.x = xOffset - mins[i].x;
				pos.y = -yOffset - maxs[i].y;
				t.localPosition = pos;

				xOffset += colWidth[c];
			}
			yOffset += rowHeight[r];
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom,
	}

	public Movement movement = Movement.Horizontal;

	[System.NonSerialized] bool mHasStart = false;
	[System.NonSerialized] Vector3 mStartPos;

	protected virtual void Awake ()
	{
		mStartPos = transform.localPosition;
		mHasStart = true;
	}

	/// <summary>
	/// Back to the unscrolled place. Nothing is dragged here, so this puts the view back where it began.
	/// </summary>
	public void ResetPosition ()
	{
		if (mHasStart) transform.localPosition = mStartPos;
	}
}

/// <summary>
/// NGUI's old name for UIScrollView.
/// </summary>
public class UIDraggablePanel : UIScrollView
{
}

public class UIDragScrollView : MonoBehaviour
{
	/// <summary>
	/// The scroll view that drags on this object move; found in the parents when not set.
	/// </summary>
	public UIScrollView scrollView;

	protected virtual void Start ()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}
}

public class UICenterOnChild : MonoBehaviour
{
	[System.NonSerialized] GameObject mCenteredObject;

	protected virtual void OnEnable () { Recenter(); }

	/// <summary>
	/// NGUI springs the scroll view to its nearest child; nothing scrolls here, so this only picks the first active child.
	/// </summary>
	public void Recenter ()
	{
		mCenteredObject = null;
		Transform t = transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			GameObject go = t.GetChild(i).gameObject;
			if (go.activeInHierarchy)
			{
				mCenteredObject = go;
				break;
			}
		}
	}
}

// Stands in for NGUI's UISpriteAnimation: steps the UISprite on the same object through the atlas sprites whose names
// start with namePrefix, framesPerSecond frames a second, looping or stopping at the last frame.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
	[SerializeField] protected int mFPS = 30;
	[SerializeField] protected string mPrefix = "";
	[SerializeField] protected bool mLoop = true;

	[System.NonSerialized] protected UISprite mSprite;
	[System.NonSerialized] protected float mDelta = 0f;
	[System.NonSerialized] protected int mIndex = 0;
	[System.NonSerialized] protected bool mActive = true;
	[System.NonSerialized] protected List<string> mSpriteNames = new List<string>();

	public int frames { get { return mSpriteNames.Count; } }

	public int framesPerSecond
	{
		get { return mFPS; }
		set { mFPS = value; }
	}

	public string namePrefix
	{
		get { return mPrefix; }
		set
		{
			if (mPrefix != value)
			{
				mPrefix = value;
				RebuildSpriteList();
			}
		}
	}

	public bool loop
	{
		get { return mLoop; }
		set { mLoop = value; }
	}

	public bool isPlaying { get { return mActive; } }

	protected virtual void Start () { RebuildSpriteList(); }

	protected virtual void Update ()
	{
		if (mActive && mSpriteNames.Count > 1 && mFPS > 0)
		{
			mDelta += Time.deltaTime;
			float rate = 1f / mFPS;

			while (rate < mDelta)
			{
				mDelta = (rate > 0f) ? mDelta - rate : 0f;

				if (++mIndex >= mSpriteNames.Count)
				{
					mIndex = 0;
					mActive = mLoop;
				}

				if (mActive) mSprite.spriteName = mSpriteNames[mIndex];
				else break;
			}
		}
	}

	public void RebuildSpriteList ()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		mSpriteNames.Clear();

		if (mSprite != null && mSprite.atlas != null)
		{
			List<UISpriteData> sprites = mSprite.atlas.spriteList;

			for (int i = 0, imax = sprites.Count; i < imax; ++i)
			{
				UISpriteData sprite = sprites[i];
				if (sprite != null && (string.IsNullOrEmpty(mPrefix) || sprite.name.StartsWith(mPrefix))) mSpriteNames.Add(sprite.name);
			}
			mSpriteNames.Sort();
		}
	}

	public void Reset ()
	{
		mActive = true;
		mIndex = 0;

		if (mSprite != null && mSpriteNames.Count > 0) mSprite.spriteName = mSpriteNames[mIndex];
	}
}

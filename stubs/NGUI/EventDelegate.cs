// Stands in for NGUI's EventDelegate: a callback kept either as a delegate or as a serialized target + method name
// (what an inspector-wired event holds), and the static helpers Set, Add, Remove, Execute, IsValid over lists of them.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;

	public bool oneShot = false;

	public delegate void Callback ();

	[System.NonSerialized] Callback mCachedCallback;

	public EventDelegate () { }

	public EventDelegate (Callback call) { Set(call); }

	public EventDelegate (MonoBehaviour target, string methodName) { Set(target, methodName); }

	public MonoBehaviour target
	{
		get { return mTarget; }
		set { mTarget = value; mCachedCallback = null; }
	}

	public string methodName
	{
		get { return mMethodName; }
		set { mMethodName = value; mCachedCallback = null; }
	}

	public bool isValid
	{
		get { return mCachedCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); }
	}

	public bool isEnabled
	{
		get
		{
			if (mCachedCallback != null && mTarget == null) return true;
			return mTarget != null && mTarget.enabled;
		}
	}

	public void Set (Callback call)
	{
		mCachedCallback = call;
		if (call != null)
		{
			mTarget = call.Target as MonoBehaviour;
			mMethodName = call.Method.Name;
		}
		else
		{
			mTarget = null;
			mMethodName = null;
		}
	}

	public void Set (MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
		mCachedCallback = null;
	}

	public bool Execute ()
	{
		if (mCachedCallback != null)
		{
			mCachedCallback();
			return true;
		}
		if (mTarget != null && !string.IsNullOrEmpty(mMethodName))
		{
			// An inspector-wired event: a method without parameters on the target, private ones too.
			for (System.Type t = mTarget.GetType(); t != null; t = t.BaseType)
			{
				MethodInfo mi = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
					null, System.Type.EmptyTypes, null);
				if (mi != null)
				{
					mi.Invoke(mTarget, null);
					return true;
				}
			}
		}
		return false;
	}

	bool Matches (Callback call)
	{
		if (call == null) return false;
		if (mCachedCallback != null) return mCachedCallback.Equals(call);
		return mTarget == (call.Target as MonoBehaviour) && mMethodName == call.Method.Name;
	}

	public override string ToString ()
	{
		if (mTarget != null) return mTarget.GetType().Name + "." + mMethodName;
		return mMethodName ?? "[delegate]";
	}

	static public void Execute (List<EventDelegate> list)
	{
		if (list == null) return;

		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];

			if (del != null)
			{
				del.Execute();

				if (i >= list.Count) break;
				if (list[i] != del) continue;

				if (del.oneShot)
				{
					list.RemoveAt(i);
					continue;
				}
			}
			++i;
		}
	}

	static public bool IsValid (List<EventDelegate> list)
	{
		if (list != null)
		{
			for (int i = 0, imax = list.Count; i < imax; ++i)
			{
				EventDelegate del = list[i];
				if (del != null && del.isValid) return true;
			}
		}
		return false;
	}

	static public void Set (List<EventDelegate> list, Callback callback)
	{
		if (list != null)
		{
			list.Clear();
			list.Add(new EventDelegate(callback));
		}
	}

	static public void Set (List<EventDelegate> list, EventDelegate del)
	{
		if (list != null)
		{
			list.Clear();
			list.Add(del);
		}
	}

	static public void Add (List<EventDelegate> list, Callback callback) { Add(list, callback, false); }

	static public void Add (List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return;

		for (int i = 0, imax = list.Count; i < imax; ++i)
		{
			EventDelegate del = list[i];
			if (del != null && del.Matches(callback)) return;
		}

		EventDelegate ed = new EventDelegate(callback);
		ed.oneShot = oneShot;
		list.Add(ed);
	}

	static public void Add (List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev.oneShot); }

	static public void Add (List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null) return;

		for (int i = 0, imax = list.Count; i < imax; ++i)
		{
			EventDelegate del = list[i];
			if (del == ev) return;
			if (del != null && del.mTarget == ev.mTarget && del.mMethodName == ev.mMethodName && del.mCachedCallback == ev.mCachedCallback) return;
		}

		EventDelegate copy = new EventDelegate();
		copy.mTarget = ev.mTarget;
		copy.mMethodName = ev.mMethodName;
		copy.mCachedCallback = ev.mCachedCallback;
		copy.oneShot = oneShot;
		list.Add(copy);
	}

	static public bool Remove (List<EventDelegate> list, Callback callback)
	{
		if (list != null)
		{
			for (int i = 0, imax = list.Count; i < imax; ++i)
			{
				EventDelegate del = list[i];

				if (del != null && del.Matches(callback))
				{
					list.RemoveAt(i);
					return true;
				}
			}
		}
		return false;
	}
}

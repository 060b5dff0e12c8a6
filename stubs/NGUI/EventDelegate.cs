// Stands in for NGUI's EventDelegate as the game uses it: EventDelegate.Set puts a callback into a control's list
// (UIInput.onSubmit, UISlider.onChange) in place of what it held, and the controls run the list with Execute.
// Not serializable: no view wires one, and Instantiate leaves a copy its own empty lists.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback ();

	readonly Callback callback;

	public EventDelegate (Callback call) { callback = call; }

	static public void Set (List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		list.Add(new EventDelegate(callback));
	}

	/// <summary>
	/// Calls each callback that the list held when the run began; one that raises is logged, and the rest still run.
	/// </summary>
	static public void Execute (List<EventDelegate> list)
	{
		foreach (EventDelegate del in list.ToArray())
		{
			if (del.callback != null) UnityEngine.Messages.Guard(() => del.callback());
		}
	}

	static public bool IsValid (List<EventDelegate> list)
	{
		foreach (EventDelegate del in list)
		{
			if (del.callback != null) return true;
		}
		return false;
	}
}

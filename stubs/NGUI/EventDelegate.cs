// Stand-in for NGUI (the UI library): EventDelegate, a callback kept in the lists that widgets
// execute when their event happens.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }

	public bool Execute()
	{
		if (mCallback == null) return false;
		mCallback();
		return true;
	}

	public override bool Equals(object obj)
	{
		EventDelegate other = obj as EventDelegate;
		if (other != null) return ReferenceEquals(this, other) || (mCallback != null && mCallback.Equals(other.mCallback));
		Callback call = obj as Callback;
		return call != null && call.Equals(mCallback);
	}

	public override int GetHashCode() { return mCallback == null ? 0 : mCallback.GetHashCode(); }

	/// <summary>Runs every delegate of the list in order (a copy, so a callback may change the list).</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del != null) del.Execute();
		}
	}

	/// <summary>Adds a delegate for the callback unless the list already holds that callback.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		foreach (EventDelegate del in list) if (del != null && del.Equals(callback)) return del;
		EventDelegate ed = new EventDelegate(callback);
		list.Add(ed);
		return ed;
	}

	/// <summary>Adds the delegate unless the list already holds an equal one.</summary>
	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null || ev == null) return;
		foreach (EventDelegate del in list) if (del != null && del.Equals(ev)) return;
		list.Add(ev);
	}
}

using System.Collections.Generic;

/// <summary>
/// The callbacks of one event name, in registration order. Enter and Leave bracket a dispatch and
/// nest; while one runs, a removed callback's slot holds a no-op, and the list closes up at the
/// last Leave, so the list being walked never shifts.
/// </summary>
public class DelegateObjList
{
	public List<CALLBACK> events = new List<CALLBACK>();
	
	private static readonly CALLBACK removed = delegate(object[] args) {};
	private int depth = 0;
	private bool hasRemoved = false;
	
	public void Enter()
	{
		++depth;
	}
	
	public void Leave()
	{
		--depth;
		if (depth == 0 && hasRemoved)
		{
			events.RemoveAll(callback => object.ReferenceEquals(callback, removed));
			hasRemoved = false;
		}
	}
	
	/// <summary>
	/// Appended at the end: a dispatch under way does not reach it.
	/// </summary>
	public void Add(CALLBACK callback)
	{
		events.Add(callback);
	}
	
	/// <summary>
	/// Removes the first entry that is this very delegate instance; no match does nothing.
	/// </summary>
	public void Remove(CALLBACK callback)
	{
		int index = events.FindIndex(item => object.ReferenceEquals(item, callback));
		if (index < 0)
		{
			return;
		}
		
		if (depth > 0)
		{
			events[index] = removed;
			hasRemoved = true;
		}
		else
		{
			events.RemoveAt(index);
		}
	}
}

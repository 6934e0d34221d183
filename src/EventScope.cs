using System.Collections.Generic;

/// <summary>
/// A node of event listeners. new EventScope(null) makes the root; children share the root's
/// eventTable, so a callback listened on any scope is called by Eventer.Fire.
/// </summary>
public class EventScope
{
	public Dictionary<string, DelegateObjList> eventTable;
	
	private EventScope parent;
	private List<EventScope> children = new List<EventScope>();
	// Name and callback of each Listen on this scope, so Destroy can take them out again.
	private List<KeyValuePair<string, CALLBACK>> listened = new List<KeyValuePair<string, CALLBACK>>();
	
	public EventScope(EventScope parent)
	{
		this.parent = parent;
		this.eventTable = (parent == null) ? new Dictionary<string, DelegateObjList>() : parent.eventTable;
	}
	
	public EventScope CreateChild()
	{
		EventScope child = new EventScope(this);
		children.Add(child);
		return child;
	}
	
	/// <summary>
	/// Adds callback at the end of the root's list for name.
	/// </summary>
	public void Listen(string name, CALLBACK callback)
	{
		DelegateObjList list;
		if (!eventTable.TryGetValue(name, out list))
		{
			list = new DelegateObjList();
			eventTable.Add(name, list);
		}
		list.Add(callback);
		listened.Add(new KeyValuePair<string, CALLBACK>(name, callback));
	}
	
	/// <summary>
	/// Takes out every callback this scope and its children added, and unlinks it from its parent.
	/// </summary>
	public void Destroy()
	{
		while (children.Count > 0)
		{
			children[children.Count - 1].Destroy();
		}
		
		for (int i = 0; i < listened.Count; ++i)
		{
			DelegateObjList list;
			if (eventTable.TryGetValue(listened[i].Key, out list))
			{
				list.Remove(listened[i].Value);
			}
		}
		listened.Clear();
		
		if (parent != null)
		{
			parent.children.Remove(this);
			parent = null;
		}
	}
}

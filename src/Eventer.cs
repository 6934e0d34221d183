/// <summary>
/// Static event bus built on one global EventScope. Create hands out child scopes, and Fire
/// invokes, in list order, each callback registered under a name in the global scope's table,
/// passing the argument array. The _Fire overloads pack one to six separate arguments into that
/// array.
/// </summary>
public class Eventer
{
	public static EventScope globe = new EventScope(null);
	
	public static EventScope Create()
	{
		return globe.CreateChild();
	}
	
	public static void Fire(string name, params object[] args)
	{
		DelegateObjList list;
		// An unregistered name is ignored silently.
		if (globe.eventTable.TryGetValue(name, out list))
		{
			list.Enter();
			// The count is read once before the loop, so callbacks appended during dispatch are
			// not called in this pass. Enter and Leave bracket the loop.
			int count = list.events.Count;
			for (int i = 0; i < count; ++i)
			{
				CALLBACK callback = list.events[i];
				callback(args);
			}
			list.Leave();
		}
	}
	
	public static void Fire(string name)
	{
		object[] args = new object[]{};
		Fire(name, args);
	}
	
	public static void _Fire(string name)
	{
		object[] args = new object[]{};
		Fire(name, args);
	}
	
	public static void _Fire(string name, object arg1)
	{
		object[] args = new object[]{arg1};
		Fire(name, args);
	}
	
	public static void _Fire(string name, object arg1, object arg2)
	{
		object[] args = new object[]{arg1, arg2};
		Fire(name, args);
	}
	
	public static void _Fire(string name, object arg1, object arg2, object arg3)
	{
		object[] args = new object[]{arg1, arg2, arg3};
		Fire(name, args);
	}
	
	public static void _Fire(string name, object arg1, object arg2, object arg3, object arg4)
	{
		object[] args = new object[]{arg1, arg2, arg3, arg4};
		Fire(name, args);
	}
	
	public static void _Fire(string name, object arg1, object arg2, object arg3, object arg4, object arg5)
	{
		object[] args = new object[]{arg1, arg2, arg3, arg4, arg5};
		Fire(name, args);
	}
	
	public static void _Fire(string name, object arg1, object arg2, object arg3, object arg4, object arg5, object arg6)
	{
		object[] args = new object[]{arg1, arg2, arg3, arg4, arg5, arg6};
		Fire(name, args);
	}
}

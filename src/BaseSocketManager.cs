using System.Collections.Generic;

/// <summary>
/// 驱动Lua创建的Socket任务
/// </summary>
public static class BaseSocketManager
{
	private static List<BaseSocketTask> tasks = new List<BaseSocketTask>();

	public static void Add(BaseSocketTask task)
	{
		if (task != null && !tasks.Contains(task))
		{
			tasks.Add(task);
		}
	}

	/// <summary>
	/// A task whose Update returns false has delivered its result: it is closed and dropped.
	/// </summary>
	public static void Update()
	{
		BaseSocketTask[] current = tasks.ToArray();
		for (int i = 0; i < current.Length; ++i)
		{
			if (!current[i].Update())
			{
				current[i].Close();
				tasks.Remove(current[i]);
			}
		}
	}

	/// <summary>
	/// Closes and drops every task without calling Lua.
	/// </summary>
	public static void Reset()
	{
		for (int i = 0; i < tasks.Count; ++i)
		{
			tasks[i].Close();
		}
		tasks.Clear();
	}
}

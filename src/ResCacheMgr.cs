/// <summary>
/// 资源缓存管理
/// </summary>
public static class ResCacheMgr
{
	/// <summary>
	/// Called when every bundle has been unloaded: the assets nothing uses any more are released.
	/// </summary>
	public static void Clear()
	{
		ResourceMgr.CleanMemory(3);
	}
}

using UnityEngine;

/// <summary>
/// 系统相关的帮助函数
/// </summary>
public static class SystemUtils
{
	/// <summary>
	/// Lua逻辑帧的时长(秒)
	/// </summary>
	private const float LUA_LOGIC_STEP = 1.0f / 15.0f;

	public static float GetMaxUpdateDeltaTime()
	{
		return LUA_LOGIC_STEP;
	}

	public static bool IsNetworkEnable()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public static bool IsWifiEnable()
	{
		return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
	}

	/// <summary>
	/// The app quits; the next start runs with what was installed.
	/// </summary>
	public static void RestartApp()
	{
		GameLog.Procedure("SystemUtils: restart app");
		Application.Quit();
	}
}

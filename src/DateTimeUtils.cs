/*
 * Wraps time queries: local UTC offset hours, seconds since startup (floored or double), and
 * Unity's scaled game time.
 */
using System;

public static class DateTimeUtils
{
	public static int GetLocalTimeZone()
	{
		// .Hours drops minutes, so a +5:30 offset gives 5.
		return TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Hours;
	}
	
	public static long GetUTCTimeTicks()
	{
		return (long)Math.Floor (UnityEngine.Time.realtimeSinceStartup);
	}

    public static double GetDoubleTimeTicks()
    {
        return UnityEngine.Time.realtimeSinceStartup;
    }

    /// <summary>
    /// 获取当前游戏时间
    /// </summary>
    /// <returns></returns>
    public static double GetUnityTime()
    {
        return UnityEngine.Time.time;
    }
}

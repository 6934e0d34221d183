/*
 * Static front for notifications. The static constructor creates the Android implementation once
 * and calls Init on it. Each public call forwards to that implementation and does nothing while it
 * is null.
 */
using UnityEngine;

public static class NotificationManager
{
    static private NotificationInterface notificationImpl;

    static NotificationManager()
    {
		notificationImpl = new NotificationAndroid();
        if (notificationImpl != null)
        {
            notificationImpl.Init();
        }
    }

    public static void ClearBadge()
    {
        if (notificationImpl == null)
            return;

        notificationImpl.ClearBadge();
    }

    public static void ResetLocalNotifications()
    {
        if (notificationImpl == null)
            return;

        notificationImpl.ResetLocalNotifications();
    }

	public static void ScheduleLocalNotification(int type, int seconds, string text)
	{
		if (notificationImpl == null)
			return;

		notificationImpl.ScheduleLocalNotification(type, seconds, text);
	}
}

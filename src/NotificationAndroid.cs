/*
 * Android notifications: scheduling passes type, delay in seconds and text to a static Java
 * method, while the other three operations do nothing.
 */
using UnityEngine;

public class NotificationAndroid : NotificationInterface
{
	const string JAVA_NOTIFICATION_MGR_NAME = "com.obvivo.android.LocalNotification";

	public override void Init ()
	{

	}

	public override void ClearBadge ()
	{

	}
	
    public override void ResetLocalNotifications()
    {

    }

	public override void ScheduleLocalNotification(int type, int seconds, string text)
	{
		using( AndroidJavaClass jc = new AndroidJavaClass(JAVA_NOTIFICATION_MGR_NAME) )
		{
			jc.CallStatic( "ScheduleLocalNotification",  type, seconds, text);
		}
	}
}

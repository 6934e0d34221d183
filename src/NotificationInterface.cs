/// <summary>
/// Platform contract for initializing, badge clearing, resetting and scheduling local
/// notifications.
/// </summary>
public abstract class NotificationInterface
{
    public abstract void Init();
    public abstract void ClearBadge();
    public abstract void ResetLocalNotifications();
	public abstract void ScheduleLocalNotification(int type, int seconds, string text); //msg为文本类型，如：@"您的大局已定，请前来收取胜利果实！"
}

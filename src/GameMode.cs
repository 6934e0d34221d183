/// <summary>
/// 游戏的几种运行模式
/// </summary>
public class GameMode
{
    const int GM_RECORD = 1;    // 录制
    const int GM_REPLAY = 2;    // 回放    
    
    /// <summary>
    /// The shared static mode starts as record. The setters switch it, and only these two constants
    /// are ever stored.
    /// </summary>
    static int mode = GM_RECORD;

    public static bool IsRecordMode()
    { 
        return mode == GM_RECORD; 
    }

    public static bool IsRePlayMode()
    { 
        return mode == GM_REPLAY;
    }

    public static void SetRecordMode()
    {
        mode = GM_RECORD;
    }

    public static void SetReplayMode()
    {
        mode = GM_REPLAY; 
    }
}

/*
 * Exposes setters for role, scene and battle metadata, and recording controls, all with empty
 * bodies, so calls change nothing. Each status query returns false. Callers therefore see
 * recording as unsupported, never active or paused, and with nothing to share.
 */
using UnityEngine;

public static class GamecordManager
{
    public static void SetStaticRoleMeta(string gameId, string serverId, string serverName, string channelId, string roleId, string roleName)
    {
       
    }

    public static void SetRealtimeRoleMeta(int roleLevel, int roleVIPLevel, int topPvpRank, int currentPvpRank)
    {
        
    }

    /// <summary>
    /// r0 through r9 are ten integer slots that are accepted but not used.
    /// </summary>
    public static void SetSceneMeta(int sceneId, string title, int teamPoints, int r0, int r1, int r2, int r3, int r4, int r5, int r6, int r7, int r8, int r9)
    {
        
    }

    public static void SetBattleResultMeta(string battleType, int isWin)
    {
        
    }
    

    private static void GamecordLog(string text)
    {
    }

    public static void Start()
    {
        
    }

    public static void Stop()
    {
        
    }

    public static void Pause()
    {
        
    }

    public static void Resume()
    {
       
    }

    public static void ShowShare()
    {
        
    }

    public static bool IsSupport()
    {
        return false;
    }

    public static bool IsRecording()
    {
        return false;
    }

    public static bool IsPaused()
    {
        return false;
    }

    public static bool HasRecordToShare()
    {
        return false;
    }

    public static void DeleteExistedRecord()
    {
        
    }

    public static void SetShareWebShowDownloadLink(bool canShow)
    {
        
    }
}

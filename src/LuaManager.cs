/*
 * Owns the Lua state, runs scripts from the LuaScript folder and paces the Lua per-frame update.
 * Release builds read bytes through VFSManager, other builds read streaming-asset text.
 */
using UnityEngine;
using LuaInterface;

public class LuaManager : Singleton<LuaManager>
{
    const string LUA_SCRIPT_ROOT = "LuaScript/";
    private LuaState luaState;
    private LuaFunction updateFunction;
    private float luaUpdateDeltaTime;

    public LuaManager()
    {

    }

    public void Init()
    {
        luaState = new LuaState();
    }

    static object[] args_true = new object[] { true };

    public object[] DoString(string str)
    {
        return luaState.DoString(str, "chunk");
    }

    public LuaState GetLuaState()
    {
        return luaState;
    }

    /// <summary>
    /// Compiles without running; it returns null, with no log, on a failed read or, outside release
    /// mode, empty text.
    /// </summary>
    public LuaFunction LoadFile(string filename)
    {
        string filePath = LUA_SCRIPT_ROOT + filename;
        if (!BuildSetting.ReleaseMode)
        {
            string text = BaseHelper.ReadStreamingAssetText(filePath);
            if (!string.IsNullOrEmpty(text))
            {
                return luaState.LoadString(text, filename);
            }
        }
        else
        {
            byte[] bytes = Singleton<VFSManager>.Ins.ReadBytes(filePath);
            if (bytes != null)
            {
                return luaState.LoadBuffer(bytes, filename);
            }
        }
        return null;
    }

    public object[] DoFile(string filename)
    {
        string filePath = LUA_SCRIPT_ROOT + filename;
        // Only the file-name part becomes the chunk name.
        string luaScriptName = System.IO.Path.GetFileName(filename);

        if (BuildSetting.ReleaseMode)
        {
            byte[] bytes = Singleton<VFSManager>.Ins.ReadBytes(filePath);
            if (bytes != null)
            {
                return luaState.DoBuffer(bytes, luaScriptName, null);
            }
        }
        else
        {
            string text = BaseHelper.ReadStreamingAssetText(filePath);
            // Empty text still runs here; only a null read reaches the warning.
            if (text != null)
            {
                return luaState.DoString(text, luaScriptName);
            }
        }
        Debug.LogWarning("Load Lua Failed: " + filename);
        return null;
    }

    public void UpdateLua()
    {
        if (updateFunction == null)
        {
            return;
        }
        // With a 0.05 s step and 0.02 s frames, two frames call UpdateLua(true); the third leaves
        // 0.01, syncs actors and calls it with no arguments.
        luaUpdateDeltaTime += Time.deltaTime;
        var luaScriptDeltaTime = SystemUtils.GetMaxUpdateDeltaTime();
        if (luaUpdateDeltaTime < luaScriptDeltaTime)
        {
            updateFunction.Call(args_true);
        }
        else
        {
            luaUpdateDeltaTime -= luaScriptDeltaTime;
            // A 0.2 s frame leaves 0.15, cut to 0.05, so at most one extra full step follows.
            if (luaUpdateDeltaTime > luaScriptDeltaTime)
            {
                luaUpdateDeltaTime = luaScriptDeltaTime;
            }
            ActorManager.Ins.SyncActorPosition();
            updateFunction.Call();
        }
    }

    public void StartLua()
    {
        GameLog.Procedure("LuaManager: start lua");
        var timeBegin = Time.realtimeSinceStartup;
        // Runs before the lookups below, which find functions in the state this script sets up.
        DoFile("Boot.lua");

        updateFunction = luaState.GetFunction("UpdateLua");
        if (updateFunction == null)
        {
            Debug.LogWarning("Can't find lua function: UpdateLua");
        }

        LuaFunSet.Init();
        GameLog.Procedure(string.Format("LuaManager: load cost time={0} s", Time.realtimeSinceStartup - timeBegin));
    }
}

/*
 * Wraps named global Lua functions in typed C# calls that pack arguments into an object array and
 * read the first return value. Init looks each function up once by name, so it must run after the
 * Lua state holds them. FireEvent and FireUIEvent send an event name and its arguments to a single
 * Lua dispatcher.
 */
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;

public static class LuaFunSet
{
    /// <summary>
    /// Set by Init and cleared by Unload; while it is null, FireEvent does nothing, but the other
    /// wrappers have no such check.
    /// </summary>
    private static LuaFunction fireEvent;
    private static LuaFunction setActorsPosition;
    private static LuaFunction getScenePkgName;
    private static LuaFunction getPositionInterpolationByDelegate;
    private static LuaFunction figherControlCallBack;
    private static LuaFunction getLuaString;

    /// <summary>
    /// Falls back to an empty string when Lua returns nothing, null or a non-string.
    /// </summary>
    public static string GetLuaString(string key)
    {
        object[] args = new object[] { key };
        object[] retVals = getLuaString.Call(args);
        if (retVals != null && retVals.Length > 0 && retVals[0] is string)
        {
            return (string)retVals[0];
        }
        return string.Empty;
    }

    public static string GetScenePkgName(string floorId)
    {
        object[] args = new object[] { floorId };
        object[] retVals = getScenePkgName.Call(args);
        // Casts the first result without checks, so the Lua function must return at least one
        // value.
        return (string)retVals[0];
    }

    public static void FireEvent(string name, params object[] arg)
    {
        if (fireEvent == null)
        {
            return;
        }

        // A null params array sends only the name, so Lua gets one argument.
        if (arg == null)
        {
            fireEvent.Call(name);
        }
        else if (arg != null)
        {
            // Puts the name first, so FireEvent("a", 1, 2) calls the dispatcher with ("a", 1, 2).
            object[] args = new object[arg.Length + 1];
            args[0] = name;
            for (int i = 0; i < arg.Length; ++i)
            {
                args[i + 1] = arg[i];
            }
            fireEvent.Call(args);
        }
    }

    public static void FireUIEvent(params object[] args)
    {
        if (args == null)
        {
            LuaFunSet.FireEvent("LuaCallback0", null);
        }
        else
        {
            // The suffix counts every argument but the first: three arguments give "LuaCallback2",
            // and all three still follow that name.
            string funcName = string.Format("LuaCallback{0}", args.Length - 1);
            LuaFunSet.FireEvent(funcName, args);
        }
    }

    public static void SetActorsPosition(List<SyncActPos> posList)
    {
        int size = posList.Count;
        if (size > 0)
        {
            // Four slots per actor, in the order id, x, y, z, with coordinates widened to double;
            // two actors give eight arguments, the second starting at index 4.
            object[] args = new object[size * 4];
            for (int i = 0; i < size; ++i)
            {
                SyncActPos data = posList[i];
                Vector3 pos = data.pos;
                double x = pos.x;
                double y = pos.y;
                double z = pos.z;
                int idx = i * 4;
                args[idx++] = data.id;
                args[idx++] = x;
                args[idx++] = y;
                args[idx++] = z;
            }
            setActorsPosition.Call(args);
        }
    }

    public static Vector3 GetPositionInterpolationByDelegate(int actorId, double time)
    {
        object[] args = new object[] { actorId, time };
        object[] retVals = getPositionInterpolationByDelegate.Call(args);
        return (Vector3)retVals[0];
    }

    public static void FigherControlCallBackEvent(int id, Vector3 scenePos)
    {
        object[] args = new object[] { id, scenePos };
        figherControlCallBack.Call(args);
    }

    public static void Unload()
    {
        fireEvent = null;
        setActorsPosition = null;
        getScenePkgName = null;
        getPositionInterpolationByDelegate = null;
    }

    public static void Init()
    {
        LuaInterface.LuaState luaState = Singleton<LuaManager>.Ins.GetLuaState();
        fireEvent = luaState.GetFunction("CSharpFireEvent");
        setActorsPosition = luaState.GetFunction("SetActorsPosition");
        getScenePkgName = luaState.GetFunction("GetScenePkgName");
        getPositionInterpolationByDelegate = luaState.GetFunction("GetPositionInterpolationByDelegate");
        figherControlCallBack = luaState.GetFunction("FigherControlCallBackEvent");
        getLuaString = luaState.GetFunction("GetString");
    }
}

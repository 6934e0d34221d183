/*
 * Logging entry points with empty bodies, so calls have no effect.
 */
using UnityEngine;

public static class GameLog
{
    public static void Log(string str)
    {
    }

    public static void Warning(string str)
    {
    }

    public static void Procedure(string str)
    {
    }

    public static void Luanet(string str)
    {
    }
}

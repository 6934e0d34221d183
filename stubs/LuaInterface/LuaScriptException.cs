// Stand-in for the Lua binding (LuaInterface) over MoonSharp: a Lua error as seen from C#.
using System;

namespace LuaInterface
{
    public class LuaScriptException : Exception
    {
        public LuaScriptException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

// Stand-in for the Lua binding (LuaInterface) over MoonSharp: a Lua function that C# can call.
using MoonSharp.Interpreter;

namespace LuaInterface
{
    public class LuaFunction
    {
        internal readonly Script script;
        internal readonly DynValue function;

        internal LuaFunction(Script script, DynValue function)
        {
            this.script = script;
            this.function = function;
        }

        /// <summary>
        /// Numbers, strings and bools go as Lua values, byte[] as a string of the same bytes, null as
        /// nil, other objects as userdata. Gives all the function's results.
        /// </summary>
        public object[] Call(params object[] args)
        {
            args = args ?? new object[0];
            DynValue[] values = new DynValue[args.Length];
            for (int i = 0; i < args.Length; ++i)
            {
                values[i] = DynValue.FromObject(script, args[i]);
            }
            return LuaState.Results(LuaState.Guard(() => script.Call(function, values)));
        }
    }
}

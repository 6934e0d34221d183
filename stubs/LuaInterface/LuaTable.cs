// Stand-in for the Lua binding (LuaInterface) over MoonSharp: a Lua table that C# reads and fills.
using System.Collections;
using System.Collections.Generic;
using MoonSharp.Interpreter;

namespace LuaInterface
{
    public class LuaTable
    {
        internal readonly Table table;

        internal LuaTable(Table table)
        {
            this.table = table;
        }

        public object this[int index]
        {
            get { return LuaState.ToObject(table.Get(index)); }
            set { table.Set(index, DynValue.FromObject(table.OwnerScript, value)); }
        }

        public object this[string key]
        {
            get { return LuaState.ToObject(table.Get(key)); }
            set { table.Set(key, DynValue.FromObject(table.OwnerScript, value)); }
        }

        /// <summary>
        /// The values of all the table's entries, whatever their keys.
        /// </summary>
        public ICollection Values
        {
            get
            {
                List<object> values = new List<object>();
                foreach (TablePair pair in table.Pairs)
                {
                    values.Add(LuaState.ToObject(pair.Value));
                }
                return values;
            }
        }
    }
}

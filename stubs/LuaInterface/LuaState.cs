// Stand-in for the Lua binding (LuaInterface) over MoonSharp: one Lua state, with the public classes
// of Assembly-CSharp and UnityEngine reachable from Lua as globals by their type names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using MoonSharp.Interpreter.Loaders;
using MoonSharp.Interpreter.Platforms;

namespace LuaInterface
{
    public class LuaState
    {
        static readonly string[] exposedAssemblies = { "Assembly-CSharp", "UnityEngine" };
        // One char a byte, both ways, for byte[] values.
        internal static readonly Encoding Latin1 = Encoding.Latin1;

        readonly Script script;
        readonly Dictionary<string, Type> exposedTypes = new Dictionary<string, Type>();

        static LuaState()
        {
            // MoonSharp takes the UnityEngine stand-in for Unity, prints that it finds no Unity assets
            // and picks a platform without io and os: hush it, then give it the plain .NET ones.
            TextWriter output = Console.Out;
            Console.SetOut(TextWriter.Null);
            try
            {
                RuntimeHelpers.RunClassConstructor(typeof(Script).TypeHandle);
            }
            finally
            {
                Console.SetOut(output);
            }
            Script.GlobalOptions.Platform = new StandardPlatformAccessor();
            Script.DefaultOptions.ScriptLoader = new FileSystemScriptLoader();
            // Errors read "chunk:line: message", as Lua writes them.
            Script.DefaultOptions.UseLuaErrorLocations = true;
            UserData.RegistrationPolicy = InteropRegistrationPolicy.Automatic;
            var converters = Script.GlobalOptions.CustomConverters;
            converters.SetClrToScriptCustomConversion(typeof(byte[]), (s, o) => DynValue.NewString(Latin1.GetString((byte[])o)));
            converters.SetClrToScriptCustomConversion(typeof(LuaTable), (s, o) => DynValue.NewTable(((LuaTable)o).table));
            converters.SetClrToScriptCustomConversion(typeof(LuaFunction), (s, o) => ((LuaFunction)o).function);
            converters.SetScriptToClrCustomConversion(DataType.String, typeof(byte[]), v => Latin1.GetBytes(v.String));
            converters.SetScriptToClrCustomConversion(DataType.Table, typeof(LuaTable), v => new LuaTable(v.Table));
            converters.SetScriptToClrCustomConversion(DataType.Table, typeof(object), v => new LuaTable(v.Table));
            converters.SetScriptToClrCustomConversion(DataType.Function, typeof(LuaFunction), v => new LuaFunction(v.Function.OwnerScript, v));
            converters.SetScriptToClrCustomConversion(DataType.Function, typeof(object), v => new LuaFunction(v.Function.OwnerScript, v));
        }

        public LuaState()
        {
            script = new Script(CoreModules.Preset_Complete);
            foreach (string name in exposedAssemblies)
            {
                Assembly assembly = FindAssembly(name);
                if (assembly == null)
                {
                    continue;
                }
                foreach (Type type in assembly.GetExportedTypes())
                {
                    if (type.IsNested || type.IsGenericTypeDefinition)
                    {
                        continue;
                    }
                    // The game's own global-namespace classes win over same-named ones elsewhere.
                    if (type.Namespace == null)
                    {
                        exposedTypes[type.Name] = type;
                    }
                    else
                    {
                        exposedTypes.TryAdd(type.Name, type);
                    }
                }
            }
            // A class becomes a global the first time Lua reads its name, so creating a state stays cheap.
            Table meta = new Table(script);
            meta["__index"] = DynValue.NewCallback((ctx, args) => ExposeType(args[0].Table, args[1]));
            script.Globals.MetaTable = meta;
        }

        static Assembly FindAssembly(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.GetName().Name == name)
                {
                    return assembly;
                }
            }
            try
            {
                return Assembly.Load(new AssemblyName(name));
            }
            catch (Exception)
            {
                return null;
            }
        }

        DynValue ExposeType(Table globals, DynValue key)
        {
            Type type;
            if (key.Type != DataType.String || !exposedTypes.TryGetValue(key.String, out type))
            {
                return DynValue.Nil;
            }
            DynValue value;
            if (type.IsEnum)
            {
                UserData.RegisterType(type);
                value = UserData.CreateStatic(type);
            }
            else
            {
                value = UserData.CreateStatic(new ClassDescriptor(type));
            }
            globals.Set(key.String, value);
            return value;
        }

        public object[] DoString(string chunk, string chunkName)
        {
            return Results(Guard(() => script.DoString(chunk, null, chunkName)));
        }

        public object[] DoBuffer(byte[] buffer, string chunkName, LuaTable env)
        {
            Table globals = env == null ? null : env.table;
            return Results(Guard(() => script.DoString(BufferText(buffer), globals, chunkName)));
        }

        public LuaFunction LoadString(string chunk, string name)
        {
            return new LuaFunction(script, Guard(() => script.LoadString(chunk, null, name)));
        }

        public LuaFunction LoadBuffer(byte[] buffer, string name)
        {
            return LoadString(BufferText(buffer), name);
        }

        /// <summary>
        /// Null when the global is missing or is not a function.
        /// </summary>
        public LuaFunction GetFunction(string name)
        {
            DynValue value = script.Globals.RawGet(name);
            if (value == null || (value.Type != DataType.Function && value.Type != DataType.ClrFunction))
            {
                return null;
            }
            return new LuaFunction(script, value);
        }

        public LuaTable NewTable()
        {
            return new LuaTable(new Table(script));
        }

        // Lua source kept as bytes is UTF-8 text, possibly with a byte order mark.
        static string BufferText(byte[] buffer)
        {
            return Encoding.UTF8.GetString(buffer).TrimStart('\uFEFF');
        }

        /// <summary>
        /// A Lua error becomes a LuaScriptException whose message names the chunk and line.
        /// </summary>
        internal static DynValue Guard(Func<DynValue> lua)
        {
            try
            {
                return lua();
            }
            catch (InterpreterException e)
            {
                throw new LuaScriptException(e.DecoratedMessage ?? e.Message, e);
            }
        }

        /// <summary>
        /// All the results of a chunk or call, as C# values.
        /// </summary>
        internal static object[] Results(DynValue result)
        {
            if (result.Type == DataType.Void)
            {
                return new object[0];
            }
            if (result.Type != DataType.Tuple)
            {
                return new object[] { ToObject(result) };
            }
            object[] values = new object[result.Tuple.Length];
            for (int i = 0; i < values.Length; ++i)
            {
                values[i] = ToObject(result.Tuple[i]);
            }
            return values;
        }

        /// <summary>
        /// Numbers come out as double, tables and functions as LuaTable and LuaFunction, userdata as
        /// the C# object it holds.
        /// </summary>
        internal static object ToObject(DynValue value)
        {
            switch (value.Type)
            {
                case DataType.Nil:
                case DataType.Void:
                    return null;
                case DataType.Number:
                    return value.Number;
                case DataType.Table:
                    return new LuaTable(value.Table);
                case DataType.Function:
                    return new LuaFunction(value.Function.OwnerScript, value);
                case DataType.UserData:
                    return value.UserData.Object;
                case DataType.Tuple:
                    return value.Tuple.Length == 0 ? null : ToObject(value.Tuple[0]);
                default:
                    return value.ToObject();
            }
        }
    }

    /// <summary>
    /// A class as a Lua global: its statics, the statics it inherits (such as Singleton's Ins), and
    /// Class(...) calling its constructor as Class.__new(...) does.
    /// </summary>
    class ClassDescriptor : StandardUserDataDescriptor
    {
        ClassDescriptor baseClass;

        public ClassDescriptor(Type type) : base(type, InteropAccessMode.Default, null)
        {
        }

        public override DynValue Index(Script script, object obj, DynValue index, bool isDirectIndexing)
        {
            DynValue value = base.Index(script, obj, index, isDirectIndexing);
            Type baseType = Type.BaseType;
            if (value == null && baseType != null && baseType != typeof(object) && baseType != typeof(ValueType))
            {
                baseClass = baseClass ?? new ClassDescriptor(baseType);
                value = baseClass.Index(script, obj, index, isDirectIndexing);
            }
            return value;
        }

        public override DynValue MetaIndex(Script script, object obj, string metaname)
        {
            if (metaname == "__call")
            {
                DynValue constructor = base.Index(script, null, DynValue.NewString("__new"), true);
                if (constructor != null)
                {
                    return DynValue.NewCallback((ctx, args) => script.Call(constructor, args.GetArray(1)));
                }
            }
            return base.MetaIndex(script, obj, metaname);
        }
    }
}

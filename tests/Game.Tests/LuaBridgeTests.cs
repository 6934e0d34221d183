/*
 * Exercises the bridge between Lua and the game after GameHost.Boot. It covers Lua firing game
 * events and binding clicks, the debug log written from Lua, and C# calls into Lua globals through
 * LuaFunSet. It also covers LuaManager's file loading and update pacing, and Lua tables and
 * callbacks handed to game classes.
 */
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
using Xunit;
using static Game.Tests.GameHost;

namespace Game.Tests
{
	public class LuaBridgeTests
	{
		[Fact]
		public void LuaCallsTheGameClassesAndListenersGetDoubles()
		{
			GameHost.Boot();
			List<object[]> fired = new List<object[]>();
			EventScope scope = Eventer.Create();
			scope.Listen("LuaBridgeEvt", args => fired.Add(args));
			Lua("Eventer._Fire('LuaBridgeEvt', 90, 0.5, 'x')");
			// Lua numbers reach C# listeners as doubles, so 90 arrives as 90.0.
			Assert.Equal(new object[] { 90.0, 0.5, "x" }, fired[0]);

			Lua("AddListener('LuaCallback0', function(id) clicked = id end) UIHelper.BindClickEvent(GameObject.Find('_ROOT/_UI_ROOT'), 3)");
			GameObject.Find("_ROOT/_UI_ROOT").SendMessage("OnClick");
			Assert.Equal(3.0, Lua("return clicked")[0]);
			scope.Destroy();
		}

		[Fact]
		public void LuaWritesTheDebugLogAndWritesAfterCloseAreDropped()
		{
			GameHost.Boot();
			Lua("DbgLogFile.Open('dbg.log') DbgLogFile.Append('a') DbgLogFile.Flush() DbgLogFile.WriteNow('b') DbgLogFile.Close() DbgLogFile.WriteNow('c') DbgLogFile.Flush()");
			// 'a' lands through Flush and 'b' through WriteNow, while 'c', written after Close,
			// never reaches the file.
			Assert.Equal("ab", System.IO.File.ReadAllText(System.IO.Path.Combine(DirDefine.DBGLOG_DIR, "dbg.log")));
		}

		[Fact]
		public void TheGameCallsTheLuaGlobals()
		{
			GameHost.Boot();
			Lua("AddListener('BridgeEvt', function(...) got = {...} end) AddListener('LuaCallback2', function(...) ui = {...} end) Strings.TITLE = 'Title'");
			LuaFunSet.FireEvent("BridgeEvt", 1, "a", true);
			Assert.Equal(new object[] { 1.0, "a", true }, Lua("return got[1], got[2], got[3]"));
			LuaFunSet.FireUIEvent(5.0, 7, "x");
			Assert.Equal(new object[] { 5.0, 7.0, "x" }, Lua("return ui[1], ui[2], ui[3]"));

			LuaFunSet.SetActorsPosition(new List<SyncActPos> { new SyncActPos { id = 4, pos = new Vector3(1, 2, 3) } });
			Assert.Equal(new Vector3(1, 2, 3), LuaFunSet.GetPositionInterpolationByDelegate(4, 0.5));
			Assert.Equal("Title", LuaFunSet.GetLuaString("TITLE"));
			Assert.Equal("Scene/F2", LuaFunSet.GetScenePkgName("F2"));

			LuaFunSet.Unload();
			LuaFunSet.FireEvent("BridgeEvt", 2);
			// After Unload the fire no longer reaches Lua, so got still holds the first event's
			// 1.0.
			Assert.Equal(1.0, Lua("return got[1]")[0]);
		}

		[Fact]
		public void LuaManagerLoadsFilesAndPacesUpdateLua()
		{
			LuaManager lua = GameHost.Boot();
			Assert.Null(lua.DoFile("Missing.lua"));
			Assert.Null(lua.LoadFile("Missing.lua"));
			Lua("Listeners.Marker = 1");
			LuaFunction chunk = lua.LoadFile("Boot.lua");
			// LoadFile only compiles Boot.lua; the marker survives until chunk.Call runs the
			// chunk, and it reads nil afterwards.
			Assert.Equal(1.0, Lua("return Listeners.Marker")[0]);
			chunk.Call();
			Assert.Null(Lua("return Listeners.Marker")[0]);

			Engine.Step(0.2f);
			Engine.Step(0.01f);
			object[] before = Lua("return UpdateCount, LogicFrames");
			Engine.Step(0.01f);
			// After the two warm-up steps, a 10 ms step adds one UpdateCount but no LogicFrames,
			// and a 50 ms step then adds one of each. UpdateCount counts every Step, while
			// LogicFrames advances only on some.
			Assert.Equal(new object[] { (double)before[0] + 1, before[1] }, Lua("return UpdateCount, LogicFrames"));
			Engine.Step(0.05f);
			Assert.Equal(new object[] { (double)before[0] + 2, (double)before[1] + 1 }, Lua("return UpdateCount, LogicFrames"));
		}

		[Fact]
		public void LuaTablesAndFunctionsReachTheGameClasses()
		{
			GameHost.Boot();
			Lua("parts = {} UIHelper.SplitRichText('a{b}c', parts)");
			Assert.Equal(new object[] { "a", "{b}", "c" }, Lua("return parts[1], parts[2], parts[3]"));

			Lua("ResourceMgr.LoadResourceAsync('UIAtlas/HP', function(url) loaded = url end)");
			// The load completes over later frames, so frames run for up to one second until the
			// callback sets loaded.
			Assert.True(GameHost.RunUntil(() => Lua("return loaded")[0] != null, 1f));
			Assert.Equal("UIAtlas/HP", Lua("return loaded")[0]);
		}
	}
}

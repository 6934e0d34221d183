/*
 * Drives a release-mode start of the game through GameHost and checks what it leaves in the
 * document folder, the start events it fires and the Lua it then runs from the VFS package. Each
 * test gets a new instance: the constructor turns the first-run version check off and records
 * progress values and three start events into fired in arrival order, and Dispose restores the
 * check, drops any log callback and destroys the event scope. StartAgain resets the engine and
 * starts the program again on the same data folder, so a test can compare a first start with later
 * ones. Every test calls GameHost.Start or GameHost.Reset before it touches the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Release mode: the bundled data released to the document folder, Lua read from its VFS package.</summary>
	public class ReleaseTests : IDisposable
	{
		/// <summary>
		/// Owns every listener this instance adds, so destroying it in Dispose removes them before
		/// the next test's listeners are added.
		/// </summary>
		readonly EventScope scope = Eventer.Create();
		/// <summary>
		/// Progress values are stored as floats and named events as their names, so one ordered
		/// list can be compared with a mixed object array.
		/// </summary>
		readonly List<object> fired = new List<object>();

		public ReleaseTests()
		{
			// This is a static setting, so Dispose sets it back to true to keep it from carrying
			// into other test classes.
			BuildSetting.FirstRunCheckVersionUpdate = false;
			// args[0] is the progress value; on a first start it arrives twice as 0.5.
			scope.Listen("GameStartProgressValue", args => fired.Add(args[0]));
			// A foreach variable is fresh on each pass, so each listener records its own event
			// name rather than the last one.
			foreach (string name in new[] { "GameVersionInitFailed", "EnterVersionUpdateCheck", "ClearGameStartProgressBar" })
				scope.Listen(name, args => fired.Add(name));
		}

		public void Dispose()
		{
			BuildSetting.FirstRunCheckVersionUpdate = true;
			// The tests register log callbacks of their own; null removes whichever is still set.
			Application.RegisterLogCallback(null);
			scope.Destroy();
		}

		/// <summary>
		/// For example, ConfigFile("Bin.bytes") gives DOCUMENT_BINARY_DIR/Config/Bin.bytes.
		/// </summary>
		static string ConfigFile(string name) { return Path.Combine(DirDefine.DOCUMENT_BINARY_DIR, "Config", name); }

		/// <summary>A second start of the app: the scene again on the data folder as it is.</summary>
		bool StartAgain()
		{
			// Cleared so the assertions after a restart see only that start's events.
			fired.Clear();
			Engine.Reset();
			Player.Program.Start(GameHost.Assets, GameHost.Data, RuntimePlatform.WindowsEditor, true, "http://127.0.0.1:9/version.xml");
			// False if RunUntil stops before the progress bar is cleared; callers assert on it.
			return GameHost.RunUntil(() => fired.Contains("ClearGameStartProgressBar"));
		}

		[Fact]
		public void FirstStartReleasesTheDataAndLuaRunsFromThePackage()
		{
			float bar = -1;
			// Reads the bar's x scale at the moment the version check begins, where the test
			// expects it to be at half.
			scope.Listen("EnterVersionUpdateCheck", args => bar = GameObject.Find("_ROOT/_UI_ROOT/ProgressBarUI(Clone)/progress_100").transform.localScale.x);
			GameHost.Start(release: true);
			Assert.True(GameHost.RunUntil(() => fired.Contains("ClearGameStartProgressBar")));

			// A first start shows 0.5 twice before the version check; a later start without a
			// release shows it once, as the next test expects.
			Assert.Equal(new object[] { 0.5f, 0.5f, "EnterVersionUpdateCheck", "ClearGameStartProgressBar" }, fired);
			Assert.Equal(0.5f, bar);
			Assert.Equal("http://127.0.0.1:8080/version.xml", GlobeVar.pickCdnUrl);
			Assert.Equal("1.0.0.0", File.ReadAllText(ConfigFile("Version.bytes")));
			Assert.Equal("1.0.0.0", File.ReadAllText(ConfigFile("Bin.bytes")));
			Assert.Contains("<en version=\"1.0.0.0\" />", File.ReadAllText(ConfigFile("I18NVersion.bytes")));
			// A byte-for-byte match with the bundled Boot.lua shows the package in the folder was
			// released from the bundled data.
			Assert.Equal(File.ReadAllBytes(Path.Combine(GameHost.Assets, "StreamingAssets", "LuaScript", "Boot.lua")),
				Singleton<VFSManager>.Ins.ReadBytes("LuaScript/Boot.lua"));
			// Running 0.2 seconds lets the Lua updates advance UpdateCount; Lua numbers come back
			// as double.
			GameHost.Run(0.2f);
			Assert.True((double)Singleton<LuaManager>.Ins.DoString("return UpdateCount")[0] > 0);
		}

		[Fact]
		public void ReleasesAgainOnlyAfterAnInterruptedReleaseOrForAnotherBinary()
		{
			GameHost.Start(release: true);
			Assert.True(GameHost.RunUntil(() => fired.Contains("ClearGameStartProgressBar")));
			// Every release first clears the old .bytes files from the folder.
			string stale = Path.Combine(DirDefine.DOCUMENT_BINARY_DIR, "Stale.bytes");
			// An empty .bytes file that a release would delete shows whether a later start
			// released again.
			File.WriteAllText(stale, "");

			// A second start after a finished release skips it: one progress value and the stale
			// file survives.
			Assert.True(StartAgain());
			Assert.Equal(new object[] { 0.5f, "EnterVersionUpdateCheck", "ClearGameStartProgressBar" }, fired);
			Assert.True(File.Exists(stale));

			// Sets the flag that marks a release as begun but not finished, so the next start must
			// release again and clear the flag.
			PatchFileUpdate.MarkReleaseFileFlag();
			Assert.True(StartAgain());
			Assert.False(File.Exists(stale));
			Assert.False(PatchFileUpdate.IsLastReleaseFileFailed());

			File.WriteAllText(stale, "");
			File.WriteAllText(ConfigFile("Bin.bytes"), "0.9.0.0");
			Assert.True(StartAgain());
			Assert.False(File.Exists(stale));
			Assert.Equal("1.0.0.0", File.ReadAllText(ConfigFile("Bin.bytes")));
		}

		[Fact]
		public void AFileThatCannotBeReleasedStopsTheStartWithTheBadDataText()
		{
			List<string> log = new List<string>();
			GameHost.Start(release: true);
			// BugReport holds the log callback once the game has started: take it back at the failure.
			scope.Listen("GameVersionInitFailed", args => Application.RegisterLogCallback((text, trace, type) => log.Add(text)));
			// A folder where the package goes makes its write fail.
			Directory.CreateDirectory(Path.Combine(DirDefine.DOCUMENT_BINARY_DIR, "Stream", "LuaScript.bytes"));
			// The folder put in the package's place makes the release fail, so this waits for the
			// failure event instead of the cleared bar.
			Assert.True(GameHost.RunUntil(() => fired.Contains("GameVersionInitFailed")));
			// One more second lets the failure text be drawn, and the GUI.Label log line reaches
			// the callback registered above.
			GameHost.Run(1f);

			// Only the failure event fires: no progress value, no version check and no cleared
			// bar.
			Assert.Equal(new object[] { "GameVersionInitFailed" }, fired);
			Assert.Contains("GUI.Label: " + LanguageRes.BAD_DATA, log);
			// Version.bytes is not written when a release fails.
			Assert.False(File.Exists(ConfigFile("Version.bytes")));
		}

		[Fact]
		public void AnErrorLoggedInOneRunIsPostedToTheConfigsAddressOnTheNextStart()
		{
			// The listener on port 0 takes a free loopback port, and the served folder receives
			// the posted report.
			string server = GameHost.Root + "-bugreports";
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			string url = GameHost.ServeCdn(server, listener) + "bugreport";
			// The bundled config names the servers' usual port: point it at this test's server once it is read.
			scope.Listen("GameStartProgressValue", args => GlobeVar.bugReportUrl = url);
			// A new process has no report file open yet.
			typeof(BugReport).GetField("writer", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			GameHost.Start(release: true);
			// report is the local log file the error is written to, and stored is where the served
			// folder keeps the posted report.
			string report = Path.Combine(DirDefine.DOCUMENT_DIR, "_sl_log.log"), stored = Path.Combine(server, HttpServer.BUG_REPORT_FILE);
			Assert.True(GameHost.RunUntil(() => fired.Contains("ClearGameStartProgressBar")));
			// An error logged after the start is expected in the report file after 0.1 seconds.
			Debug.LogError("the battle failed to load");
			GameHost.Run(0.1f);
			Assert.Contains("the battle failed to load", File.ReadAllText(report));

			Assert.True(StartAgain());
			// RunUntilServed keeps both the frames and the server running until the report file
			// appears.
			Assert.True(GameHost.RunUntilServed(() => File.Exists(stored)));
			Assert.Matches("platform=4\nversion=Time=.*,Bin=1.0.0.0,Local=1.0.0.0\n.*\ncontent=.*the battle failed to load", File.ReadAllText(stored));
			Assert.False(File.Exists(report));
			listener.Stop();
			Directory.Delete(server, true);
		}

		[Fact]
		public void AConfigWithoutTheBugReportLengthReadsItAsZero()
		{
			// Builds an assets folder by hand whose only config is a Config.bytes carrying just
			// the cdn address attribute.
			GameHost.Reset();
			string assets = Path.Combine(GameHost.Root, "assets"), config = Path.Combine(assets, "Resources", "BinaryData", "Config");
			Directory.CreateDirectory(config);
			File.WriteAllText(Path.Combine(config, "Config.bytes"), "<Config cdnUrl=\"http://127.0.0.1:8080/version.xml\"/>");
			// Points Application at the hand-made assets folder before the config is read.
			Application.Configure(assets, GameHost.Data, RuntimePlatform.WindowsEditor);
			Assert.True(VfsHelper.ReadInternalConfigInfo());
			// The missing length attribute reads as 0 and the read still succeeds.
			Assert.Equal(0, GlobeVar.bugMaxLen);
		}

		[Fact]
		public void MissesReadAsNullOrEmpty()
		{
			// Releases and loads only the Lua package, without a full start, so misses can be
			// checked directly against the VFS and LuaManager.
			GameHost.Reset();
			BuildSetting.ReleaseMode = true;
			Assert.True(VfsHelper.ReleaseAssetToPersistent(Path.Combine(DirDefine.DOCUMENT_BINARY_DIR, "Stream", "LuaScript.bytes"), "BinaryData/Stream/LuaScript"));
			VFSManager vfs = Singleton<VFSManager>.Ins;
			vfs.LoadAllPackage();
			Singleton<LuaManager>.Ins.Init();

			Assert.NotEmpty(vfs.ReadText("LuaScript/Boot.lua"));
			// A name outside the package root, a nested name under the wrong prefix and a missing
			// file each give null bytes and empty text.
			foreach (string name in new[] { "Boot.lua", "Scripts/Boot.lua", "LuaScript/None.lua" })
			{
				Assert.Null(vfs.ReadBytes(name));
				Assert.Equal("", vfs.ReadText(name));
			}
			// LuaManager takes names relative to LuaScript: "Boot.lua" loads here although
			// vfs.ReadBytes("Boot.lua") is null.
			Assert.Null(Singleton<LuaManager>.Ins.DoFile("None.lua"));
			Assert.Null(Singleton<LuaManager>.Ins.LoadFile("None.lua"));
			Assert.NotNull(Singleton<LuaManager>.Ins.LoadFile("Boot.lua"));
		}
	}
}

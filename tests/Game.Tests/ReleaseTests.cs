using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Release mode: the bundled data released to the document folder, Lua read from its VFS package.</summary>
	public class ReleaseTests : IDisposable
	{
		readonly EventScope scope = Eventer.Create();
		readonly List<object> fired = new List<object>();

		public ReleaseTests()
		{
			BuildSetting.FirstRunCheckVersionUpdate = false;
			scope.Listen("GameStartProgressValue", args => fired.Add(args[0]));
			foreach (string name in new[] { "GameVersionInitFailed", "EnterVersionUpdateCheck", "ClearGameStartProgressBar" })
				scope.Listen(name, args => fired.Add(name));
		}

		public void Dispose()
		{
			BuildSetting.FirstRunCheckVersionUpdate = true;
			Application.RegisterLogCallback(null);
			scope.Destroy();
		}

		static string ConfigFile(string name) { return Path.Combine(DirDefine.DOCUMENT_BINARY_DIR, "Config", name); }

		/// <summary>A second start of the app: the scene again on the data folder as it is.</summary>
		bool StartAgain()
		{
			fired.Clear();
			Engine.Reset();
			Player.Program.Start(GameHost.Assets, GameHost.Data, RuntimePlatform.WindowsEditor, true, "http://127.0.0.1:9/version.xml");
			return GameHost.RunUntil(() => fired.Contains("ClearGameStartProgressBar"));
		}

		[Fact]
		public void FirstStartReleasesTheDataAndLuaRunsFromThePackage()
		{
			float bar = -1;
			scope.Listen("EnterVersionUpdateCheck", args => bar = GameObject.Find("_ROOT/_UI_ROOT/ProgressBarUI(Clone)/progress_100").transform.localScale.x);
			GameHost.Start(release: true);
			Assert.True(GameHost.RunUntil(() => fired.Contains("ClearGameStartProgressBar")));

			Assert.Equal(new object[] { 0.5f, 0.5f, "EnterVersionUpdateCheck", "ClearGameStartProgressBar" }, fired);
			Assert.Equal(0.5f, bar);
			Assert.Equal("http://127.0.0.1:8080/version.xml", GlobeVar.pickCdnUrl);
			Assert.Equal("1.0.0.0", File.ReadAllText(ConfigFile("Version.bytes")));
			Assert.Equal("1.0.0.0", File.ReadAllText(ConfigFile("Bin.bytes")));
			Assert.Contains("<en version=\"1.0.0.0\" />", File.ReadAllText(ConfigFile("I18NVersion.bytes")));
			Assert.Equal(File.ReadAllBytes(Path.Combine(GameHost.Assets, "StreamingAssets", "LuaScript", "Boot.lua")),
				Singleton<VFSManager>.Ins.ReadBytes("LuaScript/Boot.lua"));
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
			File.WriteAllText(stale, "");

			Assert.True(StartAgain());
			Assert.Equal(new object[] { 0.5f, "EnterVersionUpdateCheck", "ClearGameStartProgressBar" }, fired);
			Assert.True(File.Exists(stale));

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
			Application.RegisterLogCallback((text, trace, type) => log.Add(text));
			// A folder where the package goes makes its write fail.
			Directory.CreateDirectory(Path.Combine(DirDefine.DOCUMENT_BINARY_DIR, "Stream", "LuaScript.bytes"));
			Assert.True(GameHost.RunUntil(() => fired.Contains("GameVersionInitFailed")));
			GameHost.Run(1f);

			Assert.Equal(new object[] { "GameVersionInitFailed" }, fired);
			Assert.Contains("GUI.Label: " + LanguageRes.BAD_DATA, log);
			Assert.False(File.Exists(ConfigFile("Version.bytes")));
		}

		[Fact]
		public void MissesReadAsNullOrEmpty()
		{
			GameHost.Reset();
			BuildSetting.ReleaseMode = true;
			Assert.True(VfsHelper.ReleaseAssetToPersistent(Path.Combine(DirDefine.DOCUMENT_BINARY_DIR, "Stream", "LuaScript.bytes"), "BinaryData/Stream/LuaScript"));
			VFSManager vfs = Singleton<VFSManager>.Ins;
			vfs.LoadAllPackage();
			Singleton<LuaManager>.Ins.Init();

			Assert.NotEmpty(vfs.ReadText("LuaScript/Boot.lua"));
			foreach (string name in new[] { "Boot.lua", "Scripts/Boot.lua", "LuaScript/None.lua" })
			{
				Assert.Null(vfs.ReadBytes(name));
				Assert.Equal("", vfs.ReadText(name));
			}
			Assert.Null(Singleton<LuaManager>.Ins.DoFile("None.lua"));
			Assert.Null(Singleton<LuaManager>.Ins.LoadFile("None.lua"));
			Assert.NotNull(Singleton<LuaManager>.Ins.LoadFile("Boot.lua"));
		}
	}
}

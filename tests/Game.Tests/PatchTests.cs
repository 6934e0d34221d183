/*
 * Covers the release-mode version check and hot patch against a local CDN serving version.xml,
 * patches.xml and patch zips. Each test writes the server files, starts the game with release on,
 * and checks the ordered events, the panel's hint, the local Version.bytes and Lua state. Cases
 * include a confirmed patch whose Lua runs, matching and QA binaries, an unreachable server, a
 * newer binary, malformed files, patch-chain ordering, and relogin and re-patch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The version check and hot patch after the release, against the server stand-in's CDN.</summary>
	public class PatchTests : IDisposable
	{
		const string Panel = "_ROOT/_UI_ROOT/UIPanelAutoPatch/";
		readonly string cdn = GameHost.Root + "-patchcdn";
		readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		readonly EventScope scope = Eventer.Create();
		readonly List<string> fired = new List<string>();
		readonly List<string> log = new List<string>();
		readonly string url;
		/// <summary>
		/// Not readonly: the unreachable-server test swaps in a closed port before starting, and
		/// the EnterVersionUpdateCheck listener reads the field whenever it fires.
		/// </summary>
		string cdnUrl;

		public PatchTests()
		{
			url = GameHost.ServeCdn(cdn, listener);
			cdnUrl = url + "version.xml";
			// The bundled config names the CDN's usual port: point it at this test's server once it is read.
			scope.Listen("EnterVersionUpdateCheck", args => GlobeVar.setCdnUrl(cdnUrl));
			foreach (string name in new[] { "GameShutdown", "EnterVersionCheck", "ServerVersionFileDownloadFail", "ServerVersionFileInvalid", "CdnPatchFileInvalid",
				"DownloadFileWriteError", "VersionNeedInstallNewBinary", "VersionUpdateFinished", "ClearGameStartProgressBar" })
				scope.Listen(name, args => fired.Add(name));
		}

		public void Dispose()
		{
			Application.RegisterLogCallback(null);
			scope.Destroy();
			listener.Stop();
			Directory.Delete(cdn, true);
		}

		/// <summary>
		/// {0} becomes the server's base URL, which ends with a slash, so '{0}patches.xml' forms a
		/// full address.
		/// </summary>
		void Write(string name, string text) { File.WriteAllText(Path.Combine(cdn, name), string.Format(text, url)); }

		void WriteVersion(string current, string inner = "")
		{
			// The root's dispatch server and port are what the game keeps when no QA entry
			// matches, and win32 points at patches.xml.
			Write("version.xml", "<Version current=\"" + current + "\" dispatchServer=\"main-dispatch\" dispatchPort=\"9000\" win32=\"{0}patches.xml\">" + inner +
				"<install win32=\"{0}install.html\"/></Version>");
		}

		static string Text(string path) { return GameObject.Find(Panel + path).GetComponent<UILabel>().text; }

		static string LocalVersion { get { return File.ReadAllText(Path.Combine(DirDefine.DOCUMENT_BINARY_DIR, "Config", "Version.bytes")); } }

		static void Click(string path) { GameObject.Find(Panel + path).SendMessage("OnClick"); }

		/// <summary>A patch zip holding a LuaScript VFS package with one entry.</summary>
		static byte[] PatchZip(string entry, byte[] data)
		{
			MemoryStream package = new MemoryStream();
			BinaryWriter w = new BinaryWriter(package);
			byte[] name = Encoding.UTF8.GetBytes(entry);
			// The package is written as an entry count of 1, the name length, the name bytes, the
			// data offset and length as longs, then the data.
			w.Write(1);
			w.Write(name.Length);
			w.Write(name);
			// The offset counts from the package start: 4 for the count, 4 for the name length,
			// the name, and 16 for the two longs. For 'LuaScript/Boot.lua' (18 bytes) that gives
			// 42.
			w.Write((long)(4 + 4 + name.Length + 16));
			w.Write((long)data.Length);
			w.Write(data);
			MemoryStream zip = new MemoryStream();
			using (ZipOutputStream zs = new ZipOutputStream(zip))
			{
				// The package is stored as Stream/LuaScript.bytes; leaving the using block
				// finishes the archive before ToArray reads it.
				zs.PutNextEntry(new ZipEntry("Stream/LuaScript.bytes"));
				zs.Write(package.ToArray(), 0, (int)package.Length);
			}
			return zip.ToArray();
		}

		[Fact]
		public void AConfirmedPatchDownloadsUnpacksAndItsLuaRuns()
		{
			// The patched Boot.lua is the bundled one plus a global Patched, so the game still
			// boots and the test can tell which copy ran.
			string boot = File.ReadAllText(Path.Combine(GameHost.Assets, "StreamingAssets", "LuaScript", "Boot.lua")) + "\nPatched = '1.0.1.0'\n";
			byte[] zip = PatchZip("LuaScript/Boot.lua", Encoding.UTF8.GetBytes(boot));
			File.WriteAllBytes(Path.Combine(cdn, "1.0.1.0.zip"), zip);
			Write("patches.xml", "<Patches><Patch prev=\"1.0.0.0\" next=\"1.0.1.0\" url1=\"{0}1.0.1.0.zip\"/></Patches>");
			WriteVersion("1.0.1.0");
			long size = -1;
			string shown = null;
			scope.Listen("StartDownloadingFile", args => size = (long)args[1]);
			scope.Listen("LeaveVersionCheck", args => shown = Text("Main/FileProgressName") + " " + Text("Main/FileProgressPrecent"));

			GameHost.Start(release: true);
			Assert.True(GameHost.RunUntilServed(() => GameObject.Find(Panel + "UpdateQuaryDialog") != null));
			// One more second with the dialog open shows nothing is downloaded before
			// confirmation: size stays -1.
			GameHost.Run(1f);
			Assert.Equal(-1, size);
			Click("UpdateQuaryDialog/ConfirmUpdateBtn");
			Assert.True(GameHost.RunUntilServed(() => fired.Contains("ClearGameStartProgressBar")));

			Assert.Equal(new[] { "EnterVersionCheck", "VersionUpdateFinished", "ClearGameStartProgressBar" }, fired);
			Assert.Equal(zip.Length, size);
			// Captured at LeaveVersionCheck, the progress labels show the zip's name and 100.00%.
			Assert.Equal("1.0.1.0.zip 100.00%", shown);
			Assert.Equal("1.0.1.0", LocalVersion);
			Assert.NotNull(GameObject.Find("_ROOT/_UI_ROOT/@GAME_LOADING_PANEL"));
			Assert.Equal("1.0.1.0", Singleton<LuaManager>.Ins.DoString("return Patched")[0]);
		}

		[Theory]
		[InlineData("1.0.0.0", "", "main-dispatch", 9000)]
		[InlineData("0.9.0.0", "<qa><s bin=\"0.9.5.0\" dispatchServer=\"qa-old\"/><s bin=\"1.0.0.0\" dispatchServer=\"qa-dispatch\" dispatchPort=\"9100\"/></qa>", "qa-dispatch", 9100)]
		public void TheSameVersionOrAQaBinaryGoesStraightToTheGame(string current, string inner, string dispatch, int port)
		{
			WriteVersion(current, inner);
			GameHost.Start(release: true);
			Assert.True(GameHost.RunUntilServed(() => fired.Contains("ClearGameStartProgressBar")));
			Assert.Equal(new[] { "EnterVersionCheck", "VersionUpdateFinished", "ClearGameStartProgressBar" }, fired);
			Assert.Equal(dispatch, GlobeVar.dispatchServer);
			Assert.Equal(port, GlobeVar.dispatchPort);
			Assert.Equal("1.0.0.0", LocalVersion);
		}

		[Fact]
		public void AnUnreachableServerShowsTheHintAndIsAskedAgainEveryFiveSeconds()
		{
			TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
			closed.Start();
			// Starting and stopping a listener yields a free loopback port that then refuses
			// connections.
			cdnUrl = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/version.xml";
			closed.Stop();

			GameHost.Start(release: true);
			Assert.True(GameHost.RunUntilServed(() => fired.Contains("ServerVersionFileDownloadFail")));
			Assert.Equal(LanguageRes.CONNECT_TO_SERVER_FAIL, Text("Hint"));
			// At 4.5 s later only one failure has fired; within 4 more seconds a second one
			// arrives, about five seconds after the first.
			GameHost.Run(4.5f);
			Assert.Equal(new[] { "EnterVersionCheck", "ServerVersionFileDownloadFail" }, fired);
			Assert.True(GameHost.RunUntilServed(() => fired.Count == 3, 4f));
			Assert.Equal("ServerVersionFileDownloadFail", fired[2]);
		}

		[Fact]
		public void ANewerBinaryShowsTheInstallButtonThatOpensItsUrl()
		{
			WriteVersion("1.1.0.0");
			GameHost.Start(release: true);
			Assert.True(GameHost.RunUntilServed(() => GameObject.Find(Panel + "OpenInstallURL") != null));
			Assert.Equal("A new version is available (1.0.0.0 installed, 1.1.0.0 available): please install it.", Text("Hint"));
			// BugReport holds the log callback once the game has started.
			Application.RegisterLogCallback((text, trace, type) => log.Add(text));
			Click("OpenInstallURL");
			Assert.Contains("Application.OpenURL: " + url + "install.html", log);
			Assert.Equal(new[] { "EnterVersionCheck", "VersionNeedInstallNewBinary" }, fired);
		}

		[Fact]
		public void APatchWithoutAnAddressIsAskedAgainWithoutAnnouncingADownload()
		{
			Write("patches.xml", "<Patches><Patch prev=\"1.0.0.0\" next=\"1.0.1.0\"/></Patches>");
			WriteVersion("1.0.1.0");
			int announced = 0;
			scope.Listen("StartDownloadingFile", args => announced++);

			GameHost.Start(release: true);
			Assert.True(GameHost.RunUntilServed(() => GameObject.Find(Panel + "UpdateQuaryDialog") != null));
			Click("UpdateQuaryDialog/ConfirmUpdateBtn");
			// Three seconds after confirming a patch with no url1, StartDownloadingFile has still
			// not fired.
			Assert.False(GameHost.RunUntilServed(() => announced > 0, 3f));
		}

		static string HintOf(string outcome)
		{
			// The CdnPatchFileInvalid hint names the local and server versions; the other outcomes
			// use fixed LanguageRes strings.
			switch (outcome)
			{
				case "ServerVersionFileInvalid": return LanguageRes.INVALID_SERVER_VERSION_FILE;
				case "CdnPatchFileInvalid": return "The patch list on the server is invalid (local 1.0.0.0, server 1.0.1.0).";
				default: return LanguageRes.WRITE_PATCH_FILE_FAIL;
			}
		}

		[Theory]
		[InlineData("not xml", "", "ServerVersionFileInvalid")]
		[InlineData("1.0.1", "", "ServerVersionFileInvalid")]
		[InlineData("0.9.0.0", "", "ServerVersionFileInvalid")]
		[InlineData("1.0.1.0", "<Patches><Patch prev=\"1.0.0.5\" next=\"1.0.1.0\" url1=\"{0}1.0.1.0.zip\"/></Patches>", "CdnPatchFileInvalid")]
		[InlineData("1.0.1.0", "<Patches><Patch prev=\"1.0.0.0\" next=\"1.0.1.0\" size=\"9\" url1=\"{0}1.0.1.0.zip\"/></Patches>", "DownloadFileWriteError")]
		public void ABadVersionFilePatchListOrZipShowsItsHintAndStops(string current, string patches, string outcome)
		{
			if (current == "not xml") Write("version.xml", current);
			else WriteVersion(current, "<qa><s bin=\"0.9.5.0\" dispatchServer=\"qa-old\"/></qa>");
			Write("patches.xml", patches);
			Write("1.0.1.0.zip", "not a zip");

			GameHost.Start(release: true);
			// Only the patch cases reach the update dialog; invalid version files fail before it.
			if (patches != "")
			{
				Assert.True(GameHost.RunUntilServed(() => GameObject.Find(Panel + "UpdateQuaryDialog") != null));
				Click("UpdateQuaryDialog/ConfirmUpdateBtn");
			}
			Assert.True(GameHost.RunUntilServed(() => fired.Contains(outcome)));
			// One extra second checks that nothing more fires after the failure and that the local
			// version stays 1.0.0.0.
			GameHost.Run(1f);
			Assert.Equal(new[] { "EnterVersionCheck", outcome }, fired);
			Assert.Equal(HintOf(outcome), Text("Hint"));
			Assert.Equal("1.0.0.0", LocalVersion);
		}

		[Fact]
		public void TheChainTakesTheMajorPatchesFirstThenTheMinorOnes()
		{
			StringBuilder xml = new StringBuilder("<Patches>");
			foreach (string step in new[] { "1.0.0.0>1.0.0.1", "1.0.0.0>1.0.2.1", "1.0.0.0>1.0.1.0", "1.0.1.0>1.0.1.1", "1.0.1.0>1.0.2.0", "1.0.2.0>1.0.2.1", "1.0.2.0>1.0.2.2", "1.0.2.2>1.0.3.0", "1.0.0.1>1.0.0.2" })
			{
				string[] v = step.Split('>');
				xml.AppendFormat("<Patch prev=\"{0}\" next=\"{1}\" url1=\"{1}.zip\"/>", v[0], v[1]);
			}
			SecurityElement list = XmlReadHandle.ReadString(xml + "</Patches>");
			Func<string, string, string> chain = (from, to) =>
			{
				VersionData source = new VersionData(), target = new VersionData();
				source.Load(from);
				target.Load(to);
				return string.Join(" ", PatchAssist.GetPatchTasks(source, target, list).ConvertAll(t => t.version.ToString()));
			};

			Assert.Equal("1.0.1.0 1.0.2.0 1.0.2.2", chain("1.0.0.0", "1.0.2.2"));
			Assert.Equal("1.0.0.1 1.0.0.2", chain("1.0.0.0", "1.0.0.2"));
			Assert.Equal("", chain("1.0.0.0", "1.0.3.1"));
		}

		[Fact]
		public void ReloginRestartsTheGameAndRePatchChecksTheVersionAgain()
		{
			WriteVersion("1.0.0.0");
			GameHost.Start(release: true);
			Assert.True(GameHost.RunUntilServed(() => fired.Contains("ClearGameStartProgressBar")));
			GameHost.Run(1f);
			// A panel added under the UI root marks the old session, which relogin must clear
			// away.
			new GameObject("LogicPanel").transform.parent = GameObject.Find("_ROOT/_UI_ROOT").transform;
			LuaManager lua = Singleton<LuaManager>.Ins;
			double before = (double)lua.DoString("return UpdateCount")[0];

			fired.Clear();
			lua.DoString("Eventer._Fire('SwitchToRelogin')");
			Assert.True(GameHost.RunUntilServed(() => fired.Contains("ClearGameStartProgressBar")));
			Assert.Equal(new[] { "GameShutdown", "ClearGameStartProgressBar" }, fired);
			Assert.Null(GameObject.Find("_ROOT/_UI_ROOT/LogicPanel"));
			Assert.NotNull(GameObject.Find("_ROOT/_UI_ROOT/@GAME_LOADING_PANEL"));
			// Lua's UpdateCount starting over below its earlier value shows the game logic
			// restarted.
			Assert.True((double)lua.DoString("return UpdateCount")[0] < before);

			fired.Clear();
			lua.DoString("Eventer._Fire('SwitchToAutoPatchProcedure')");
			Assert.True(GameHost.RunUntilServed(() => fired.Contains("ClearGameStartProgressBar")));
			// Unlike relogin, the re-patch path runs the version check again before the game
			// starts.
			Assert.Equal(new[] { "GameShutdown", "EnterVersionCheck", "VersionUpdateFinished", "ClearGameStartProgressBar" }, fired);
		}
	}
}

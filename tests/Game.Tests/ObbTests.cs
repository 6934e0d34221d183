/*
 * Drives the Android start-up path that fetches the OBB expansion file. Each test serves 100,000
 * seeded random bytes as main.obb, plus a version.xml naming it, from a local CDN folder. It
 * starts the game as Android and records the OBB events. The cases cover a first install followed
 * by a start that finds the file, download and write failures, and a server version newer than the
 * installed binary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The OBB expansion file on the Android device stand-in, fetched from the server stand-in's CDN.</summary>
	public class ObbTests : IDisposable
	{
		const string Panel = "_ROOT/_UI_ROOT/_DOWNLOAD_OBB/";
		readonly string cdn = GameHost.Root + "-cdn";
		readonly byte[] obb = new byte[100000];
		readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		readonly EventScope scope = Eventer.Create();
		readonly List<string> fired = new List<string>();
		readonly string versionUrl;

		public ObbTests()
		{
			// ServeCdn must run first, because WriteVersion builds the obb and install URLs from
			// versionUrl.
			versionUrl = GameHost.ServeCdn(cdn, listener) + "version.xml";
			new System.Random(5).NextBytes(obb);
			File.WriteAllBytes(Path.Combine(cdn, "main.obb"), obb);
			WriteVersion("1.0.0.0");
			foreach (string name in new[] { "OBBFileExisted", "OBBFileInstalled", "DownloadFileWriteError", "ClearGameStartProgressBar" })
				scope.Listen(name, args => fired.Add(name));
		}

		public void Dispose()
		{
			scope.Destroy();
			listener.Stop();
			Directory.Delete(cdn, true);
		}

		void WriteVersion(string current)
		{
			File.WriteAllText(Path.Combine(cdn, "version.xml"), "<version current=\"" + current + "\">" +
				"<obb_" + AndroidDevice.VersionCode + " url=\"" + versionUrl.Replace("version.xml", "main.obb") + "\"/>" +
				"<install android=\"" + versionUrl.Replace("version.xml", "install.html") + "\"/></version>");
		}

		static string ObbPath
		{
			// The expected install location is external storage under
			// Android/obb/<package>/main.<versionCode>.<package>.obb.
			get { return Path.Combine(AndroidDevice.ExternalStorage, "Android/obb", AndroidDevice.PackageName, "main." + AndroidDevice.VersionCode + "." + AndroidDevice.PackageName + ".obb"); }
		}

		static string Hint { get { return GameObject.Find(Panel + "Hint").GetComponent<UILabel>().text; } }

		void StartAndConfirm()
		{
			GameHost.Start(platform: RuntimePlatform.Android, cdn: versionUrl);
			// The confirm box appears only after the HTTP requests answer, hence RunUntilServed
			// with its real-time sleeps.
			Assert.True(GameHost.RunUntilServed(() => GameObject.Find(Panel + "MsgBox") != null));
			GameObject.Find(Panel + "MsgBox/MsgBoxBtn").SendMessage("OnClick");
		}

		[Fact]
		public void FirstStartInstallsTheObbAndRestartsTheNextStartBootsOn()
		{
			StartAndConfirm();
			// Once the OBB is installed, the game asks the engine to quit instead of booting on.
			Assert.True(GameHost.RunUntilServed(() => Engine.QuitRequested));
			Assert.Equal(new[] { "OBBFileInstalled" }, fired);
			Assert.Equal(obb, File.ReadAllBytes(ObbPath));

			fired.Clear();
			Engine.Reset();
			// Only the engine is reset, not the data folder, so this start sees the OBB installed
			// by the first run.
			Player.Program.Start(GameHost.Assets, GameHost.Data, RuntimePlatform.Android, false, versionUrl);
			Assert.True(GameHost.RunUntilServed(() => fired.Contains("ClearGameStartProgressBar")));
			Assert.Equal(new[] { "OBBFileExisted", "ClearGameStartProgressBar" }, fired);
			Assert.Null(GameObject.Find("_ROOT/_UI_ROOT/_DOWNLOAD_OBB"));
		}

		[Fact]
		public void FailedDownloadsRetryAndAFailedWriteShowsTheWriteError()
		{
			string file = Path.Combine(cdn, "main.obb"), away = file + ".away";
			List<long> sizes = new List<long>();
			scope.Listen("OBBStartDownloadingFile", args =>
			{
				sizes.Add((long)args[1]);
				// First the download itself fails, then the size request: both retry.
				if (sizes.Count == 1) File.Move(file, away);
				if (sizes.Count == 2) File.Move(away, file);
			});

			StartAndConfirm();
			// A directory where the file goes makes the write fail once the download succeeds.
			Directory.CreateDirectory(ObbPath);
			Assert.True(GameHost.RunUntilServed(() => fired.Contains("DownloadFileWriteError")));
			// The first announce carries the full length and that download fails. The retry
			// announces 0 while the file is away. The third, with the file back, carries the full
			// length again.
			Assert.Equal(new long[] { obb.Length, 0, obb.Length }, sizes);
			Assert.Equal(LanguageRes.WRITE_PATCH_FILE_FAIL, Hint);
			Assert.Equal(new[] { "DownloadFileWriteError" }, fired);
			// A write error shows its hint and leaves the game running.
			Assert.False(Engine.QuitRequested);
		}

		[Fact]
		public void ANewerBinaryOnTheServerShowsTheInstallUrl()
		{
			WriteVersion("1.1.0.0");
			GameHost.Start(platform: RuntimePlatform.Android, cdn: versionUrl);
			Assert.True(GameHost.RunUntilServed(() => GameObject.Find(Panel + "OpenInstallURL") != null));
			Assert.Equal("A new version is available (1.0.0.0 installed, 1.1.0.0 available): please install it.", Hint);
			Assert.Null(GameObject.Find(Panel + "MsgBox"));
		}
	}
}

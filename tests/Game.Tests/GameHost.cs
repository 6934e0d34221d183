using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>
	/// The engine, the game's statics and DirDefine's paths live once per process: every test runs on
	/// the same data folder, which Reset empties, and drives frames with Step.
	/// </summary>
	public static class GameHost
	{
		public static readonly string Root = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
		public static readonly string Data = Path.Combine(Root, "data");
		public static readonly string Assets = FindAssets();

		/// <summary>Every request takes this proxy, as a run's take http_proxy: ServeCdn points it at the servers' stand-in, so the hosts the code names reach it; local addresses go direct.</summary>
		static readonly WebProxy Proxy = new WebProxy { BypassProxyOnLocal = true };

		/// <summary>The https hosts' certificates come from the servers' stand-in CA, trusted as SSL_CERT_FILE.</summary>
		static GameHost()
		{
			HttpClient.DefaultProxy = Proxy;
			HttpServer.SaveCa(Root + "-ca.pem");
			Environment.SetEnvironmentVariable("SSL_CERT_FILE", Root + "-ca.pem");
		}

		static string FindAssets()
		{
			for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir))
				if (File.Exists(Path.Combine(dir, "Assets", "StreamingAssets", "LuaScript", "Boot.lua"))) return Path.Combine(dir, "Assets");
			throw new DirectoryNotFoundException("Assets");
		}

		/// <summary>Empties the scene and the data folder, then starts the player's scene the way the player does.</summary>
		public static GameObject Start(bool release = false, RuntimePlatform platform = RuntimePlatform.WindowsEditor, string cdn = "http://127.0.0.1:9/version.xml", string assets = null)
		{
			Reset();
			return Player.Program.Start(assets ?? Assets, Data, platform, release, cdn);
		}

		/// <summary>Starts the game (in editor mode by default) and runs frames until the game logic (and Lua) has started.</summary>
		public static LuaManager Boot(string assets = null, RuntimePlatform platform = RuntimePlatform.WindowsEditor)
		{
			Start(platform: platform, assets: assets);
			bool started = false;
			EventScope scope = Eventer.Create();
			scope.Listen("ClearGameStartProgressBar", args => started = true);
			bool ok = RunUntil(() => started);
			scope.Destroy();
			if (!ok) throw new TimeoutException("the game logic did not start");
			return Singleton<LuaManager>.Ins;
		}

		public static void Reset()
		{
			Engine.Reset();
			if (Directory.Exists(Root)) Directory.Delete(Root, true);
			Directory.CreateDirectory(Data);
			Application.Configure(Assets, Data, RuntimePlatform.WindowsEditor);
		}

		/// <summary>Runs frames of 50 ms until the condition holds or the simulated time runs out.</summary>
		public static bool RunUntil(Func<bool> done, float seconds = 10f)
		{
			for (float t = 0; t < seconds; t += 0.05f)
			{
				if (done()) return true;
				Engine.Step(0.05f);
			}
			return done();
		}

		public static void Run(float seconds) { RunUntil(() => false, seconds); }

		/// <summary>Runs a Lua chunk in the game's state, as a line typed into the player.</summary>
		public static object[] Lua(string code) { return Singleton<LuaManager>.Ins.DoString(code); }

		/// <summary>A mouse click at the screen point, pressed for one frame, as a player's tap.</summary>
		public static void Tap(float x, float y)
		{
			Input.FeedMousePosition(x, y);
			Input.FeedMouseButton(0, true);
			Engine.Step(0.05f);
			Input.FeedMouseButton(0, false);
			Engine.Step(0.05f);
		}

		/// <summary>Frames of 50 ms with a little real time each, for the HTTP requests on other threads.</summary>
		public static bool RunUntilServed(Func<bool> done, float seconds = 10f)
		{
			return RunUntil(() => { Thread.Sleep(10); return done(); }, seconds);
		}

		/// <summary>Serves dir from the servers' stand-in on the listener's free port, and points the proxy at it; returns the base URL.</summary>
		public static string ServeCdn(string dir, TcpListener listener)
		{
			Directory.CreateDirectory(dir);
			listener.Start();
			new HttpServer(dir, new AccountService()).Run(listener);
			Proxy.Address = new Uri("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/");
			return Proxy.Address.ToString();
		}
	}
}

// Stand-in for the Unity player: loads the start scene and runs frames. Each line typed on standard
// input is a Lua chunk run at the next frame in the game's LuaState (before LuaManager.Init has made
// it, in a LuaState of the player's own).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using LuaInterface;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		const float FrameSeconds = 1f / 30f;

		public static int Main(string[] args)
		{
			string assets = null, data = null, cdn = Scene.DefaultVersionConfigUrl;
			RuntimePlatform platform = RuntimePlatform.WindowsEditor;
			bool release = false;
			double seconds = -1;
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--assets": assets = args[++i]; break;
					case "--data": data = args[++i]; break;
					case "--platform": platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[++i]); break;
					case "--release": release = true; break;
					case "--cdn": cdn = args[++i]; break;
					case "--seconds": seconds = double.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture); break;
					default:
						Console.Error.WriteLine("usage: Player [--assets DIR] [--data DIR] [--platform NAME] [--release] [--cdn URL] [--seconds N]");
						return 2;
				}
			}
			assets = assets ?? FindAssets();
			data = data ?? Path.Combine(Path.GetTempPath(), "game-player", "data");
			Start(assets, data, platform, release, cdn);

			ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = Console.In.ReadLine()) != null) commands.Enqueue(line);
			});
			reader.IsBackground = true;
			reader.Start();

			LuaState own = null;
			Stopwatch clock = Stopwatch.StartNew();
			double last = 0;
			while (!Engine.QuitRequested && (seconds < 0 || clock.Elapsed.TotalSeconds < seconds))
			{
				string command;
				while (commands.TryDequeue(out command))
				{
					if (command.Trim().Length == 0) continue;
					LuaState lua = Singleton<LuaManager>.Ins.GetLuaState() ?? (own = own ?? new LuaState());
					try { lua.DoString(command, "command"); }
					catch (Exception e) { UnityEngine.Debug.LogError("command: " + e.Message); }
				}
				double now = clock.Elapsed.TotalSeconds;
				Engine.Step((float)(now - last));
				last = now;
				int sleep = (int)((FrameSeconds - (clock.Elapsed.TotalSeconds - now)) * 1000);
				if (sleep > 0) Thread.Sleep(sleep);
			}
			return 0;
		}

		/// <summary>Sets up the engine the way the player starts: paths, platform, mode, then the start scene.</summary>
		public static GameObject Start(string assets, string data, RuntimePlatform platform, bool release, string versionConfigUrl)
		{
			Application.Configure(assets, data, platform);
			BuildSetting.ReleaseMode = release;
			return Scene.Load(versionConfigUrl);
		}

		static string FindAssets()
		{
			for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir))
				if (Directory.Exists(Path.Combine(dir, "Assets", "StreamingAssets"))) return Path.Combine(dir, "Assets");
			return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
		}
	}
}

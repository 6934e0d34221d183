/*
 * Checks the scene-level components after the game has started: taps, keys and pause that reach
 * Lua listeners, the lobby's drag and move, camera letterboxing, links in a label, audio listeners
 * and the FPS label. Input is fed through GameHost.Tap or the Input feed methods, and Engine.Step
 * runs a frame so the components read it. UiChild builds a collider on the NGUI layer under the UI
 * root, which the tests use to take a tap away from the scene.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The scene's input, lobby, screen, link, audio and stats components as the player's scene joins them.</summary>
	public class SceneInputTests
	{
		/// <summary>
		/// The Ngui layer and the UI root parent put the collider in front of the UI camera; a unit
		/// scale keeps colliderSize in the root's own units.
		/// </summary>
		static GameObject UiChild(string name, Vector3 localPosition, Vector3 colliderSize)
		{
			GameObject go = new GameObject(name);
			go.layer = LayersDefine.Ngui;
			go.transform.parent = GameObject.Find("_ROOT/_UI_ROOT").transform;
			go.transform.localPosition = localPosition;
			go.transform.localScale = Vector3.one;
			go.AddComponent<BoxCollider>().size = colliderSize;
			return go;
		}

		[Fact]
		public void SceneTapsEscapeAndPauseReachLuaButTapsOnTheUiDoNot()
		{
			LuaManager lua = GameHost.Boot();
			// Each listener records the event name with its first and third argument as strings,
			// so a missing argument shows as nil.
			lua.DoString("got = {} for _, n in ipairs({'SceneTouchEnd', 'SystemInput', 'AppPause'}) do AddListener(n, function(a, b, c) table.insert(got, n .. ' ' .. tostring(a) .. ' ' .. tostring(c)) end) end");
			GameObject cube = new GameObject("CUBE");
			cube.transform.position = new Vector3(0, 0, 5);
			cube.AddComponent<BoxCollider>();
			// The button sits 360 units right of centre, which the tap at x 1000 (640 + 360) lands
			// on; that tap is expected to reach no Lua listener.
			UiChild("BUTTON", new Vector3(360, 0, 0), new Vector3(100, 100, 1));
			SceneManager.Ins.Enter();

			// The centre tap hits the cube 5 units ahead and is reported as SceneTouchEnd CUBE
			// true.
			GameHost.Tap(640, 360);
			GameHost.Tap(1000, 360);
			// Escape is held for one step and then released; Lua sees it as SystemInput
			// androidBackKey.
			Input.FeedKey(KeyCode.Escape, true);
			Engine.Step(0.05f);
			Input.FeedKey(KeyCode.Escape, false);
			GameObject.Find("_ROOT").SendMessage("OnApplicationPause", true);
			// Three entries only: the tap on the button adds nothing.
			Assert.Equal("SceneTouchEnd CUBE true,SystemInput androidBackKey nil,AppPause nil nil", lua.DoString("return table.concat(got, ',')")[0]);
		}

		[Fact]
		public void TheV1LobbyStopsDraggingOnDragEnableAndMovesToTheBuilding()
		{
			GameHost.Start();
			// BACK moves with speed factor 1 and carries SHOP at local x 6; FRONT moves with
			// factor 2.
			GameObject root = new GameObject("_MAIN_LOBBY_ROOT"), back = new GameObject("BACK"), front = new GameObject("FRONT"), shop = new GameObject("SHOP");
			root.transform.parent = GameObject.Find("_ROOT/_MANAGER/_APPEARS/_APPEAR_OBJS").transform;
			back.transform.parent = front.transform.parent = root.transform;
			shop.transform.parent = back.transform;
			shop.transform.localPosition = new Vector3(6, 0, 0);
			Camera cam = new GameObject("LOBBY_CAMERA").AddComponent<Camera>();
			cam.orthographic = true;
			cam.orthographicSize = 5;
			MainLobbyManager mgr = root.AddComponent<MainLobbyManager>();
			mgr.myCamera = cam;
			mgr.baseLayer = back;
			MainLobbyLayer layer = back.AddComponent<MainLobbyLayer>();
			layer.speedFactor = 1;
			layer.XLeftBorder = -10;
			layer.XRightBorder = 10;
			front.AddComponent<MainLobbyLayer>().speedFactor = 2;

			// With dragging off, a 120-pixel drag leaves BACK at x 0.
			Eventer._Fire("DragEnable", false);
			Input.FeedMousePosition(640, 360);
			Input.FeedMouseButton(0, true);
			Engine.Step(0.05f);
			Input.FeedMousePosition(760, 360);
			Engine.Step(0.05f);
			Input.FeedMouseButton(0, false);
			Engine.Step(0.05f);
			Assert.Equal(0f, back.transform.position.x);

			Eventer._Fire("DragEnable", true);
			Engine.Step(0.05f);
			// Moving to SHOP brings it to x 0: BACK goes to -6 and FRONT, at twice the factor, to
			// -12; a duration of 0.0 is checked with no step in between.
			Eventer._Fire("MainLobbyMoveTo", "SHOP", 0.0);
			Assert.Equal(-6f, back.transform.position.x, 3);
			Assert.Equal(-12f, front.transform.position.x, 3);

			// Held at the screen's origin, the drag still lets the frame end.
			Input.FeedMousePosition(0, 0);
			Input.FeedMouseButton(0, true);
			// The step runs on a task with a 5-second wait, so a hang fails the test instead of
			// blocking it.
			Assert.True(System.Threading.Tasks.Task.Run(() => Engine.Step(0.05f)).Wait(5000));
			Input.FeedMouseButton(0, false);
		}

		[Fact]
		public void SetResolutionLetterboxesTheCamera()
		{
			GameHost.Start();
			SceneManager.Ins.Enter();
			Camera cam = Camera.main;
			cam.gameObject.AddComponent<CameraAspectKeeper>();
			Engine.Step(0.05f);
			Assert.Equal(1f, cam.rect.height);
			// From 16:9 to 4:3: the kept aspect gives 1024 × 9 / 16 = 576 rows of 768, a height of
			// 0.75, and bars of (1 − 0.75) / 2 = 0.125.
			Screen.SetResolution(1024, 768, true);
			Engine.Step(0.05f);
			Assert.Equal(0.125f, cam.rect.y, 3);
			Assert.Equal(0.75f, cam.rect.height, 3);
		}

		[Fact]
		public void EachLinkInALabelOpensItsOwnUrl()
		{
			GameHost.Start();
			// A 400 × 16 label centred on the UI root, so the taps below land at x −32, 0 and +32
			// from its centre.
			GameObject go = UiChild("LINKS", Vector3.zero, new Vector3(400, 16, 1));
			UILabel label = go.AddComponent<UILabel>();
			label.width = 400;
			label.text = "[url=http://a.example/one]One[/url] and [url=http://b.example/two]Two[/url]";
			go.AddComponent<MyOpenURLOnClick>();
			List<string> log = new List<string>();
			// OpenURL shows up only as a log line, so the callback keeps just those lines.
			Application.RegisterLogCallback((text, trace, type) => { if (text.StartsWith("Application.OpenURL")) log.Add(text); });

			// The right tap opens the second link, the centre tap opens nothing and the left tap
			// opens the first; the expected list has exactly two entries in that order.
			GameHost.Tap(672, 360);
			GameHost.Tap(640, 360);
			GameHost.Tap(608, 360);
			Application.RegisterLogCallback(null);
			Assert.Equal(new[] { "Application.OpenURL: http://b.example/two", "Application.OpenURL: http://a.example/one" }, log);
		}

		[Fact]
		public void TheAudioCentresHaveTheirSourcesAndTheSceneSwitchesTheUiListener()
		{
			GameHost.Start();
			Assert.NotNull(MusicCenter.GetAudioSource());
			Assert.NotNull(UIAudioCenter.GetAudioSource());
			AudioListener ui = GameObject.Find("_ROOT/_UI_ROOT/_NGUI_CAMERA").GetComponent<AudioListener>();
			SceneManager scene = GameObject.Find("_ROOT/_MANAGER/_SCENE_MANAGER").GetComponent<SceneManager>();
			scene.Enter();
			// Entering the scene turns the UI camera's listener off and leaving turns it back on.
			Assert.False(ui.enabled);
			scene.Leave();
			Assert.True(ui.enabled);
		}

		[Fact]
		public void TheStatsLabelShowsTheFps()
		{
			GameHost.Start();
			UILabel label = GameObject.Find("_ROOT/_UI_ROOT/_RT_STATISTICS").GetComponent<UILabel>();
			// Waits up to 3 seconds until fps is above zero and the label shows exactly "FPS: "
			// plus that value.
			Assert.True(GameHost.RunUntil(() => GameManager.fps > 0 && label.text == "FPS: " + GameManager.fps, 3f));
		}
	}
}

// Stand-in for the Unity player loading the game's start scene: it creates the objects the code finds
// by path and adds the components that nothing in the scripts adds, with their inspector fields.
using UnityEngine;

namespace Player
{
	/// <summary>
	/// Builds the start scene in code: a _ROOT kept across scene loads, holding the main camera,
	/// the NGUI root with its orthographic UI camera, and a _MANAGER tree with one child per
	/// manager type plus the game, OBB and SDK objects. Objects whose components need inspector
	/// fields set before they wake are added while inactive. The game object is activated before
	/// the OBB one.
	/// </summary>
	public static class Scene
	{
		public const string DefaultVersionConfigUrl = "http://127.0.0.1:8080/version.xml";
		public const string BinaryVersion = "1.0.0.0";

		/// <summary>Builds the start scene; returns _ROOT.</summary>
		public static GameObject Load(string versionConfigUrl)
		{
			GameObject root = new GameObject("_ROOT");
			Object.DontDestroyOnLoad(root);
			root.AddComponent<SystemInput>();

			GameObject mainCamera = Child(root, "_MAIN_CAMERA", 0);
			mainCamera.tag = "MainCamera";
			mainCamera.AddComponent<Camera>();
			mainCamera.AddComponent<TouchListener>();
			mainCamera.AddComponent<AudioListener>();
			// The tracker's Awake reads its inspector fields and puts the camera away until SceneManager.Enter.
			mainCamera.SetActive(false);
			CameraTracker tracker = mainCamera.AddComponent<CameraTracker>();
			tracker.cameraDistance = 40f;
			tracker.trackerBoxSize = 10f;
			mainCamera.SetActive(true);

			GameObject uiRoot = Child(root, "_UI_ROOT", LayersDefine.Ngui);
			uiRoot.AddComponent<UIRoot>();
			GameObject uiCamera = Child(uiRoot, "_NGUI_CAMERA", LayersDefine.Ngui);
			Camera cam = uiCamera.AddComponent<Camera>();
			cam.orthographic = true;
			cam.orthographicSize = 1f;
			cam.nearClipPlane = -10f;
			cam.farClipPlane = 10f;
			cam.cullingMask = 1 << LayersDefine.Ngui;
			cam.depth = 10;
			uiCamera.AddComponent<UICamera>();
			uiCamera.AddComponent<AudioSource>();
			uiCamera.AddComponent<AudioListener>();
			uiCamera.AddComponent<UIAudioCenter>();
			Child(uiRoot, "_HANDLE_MASK_PANEL", LayersDefine.Ngui).SetActive(false);
			Child(uiRoot, "_FIGHTER_UI_MANAGER", LayersDefine.Ngui);
			GameObject stats = Child(uiRoot, "_RT_STATISTICS", LayersDefine.Ngui);
			stats.AddComponent<UILabel>();
			stats.AddComponent<RTStatistics>();
			GameObject obbPanel = Resources.Load("UILayout/Internal/OBB/_DOWNLOAD_OBB") as GameObject;
			if (obbPanel != null)
			{
				GameObject panel = NGUITools.AddChild(uiRoot, obbPanel);
				panel.name = "_DOWNLOAD_OBB";
				panel.SetActive(false);
			}

			GameObject manager = Child(root, "_MANAGER", 0);
			GameObject appears = Child(manager, "_APPEARS", 0);
			Child(appears, "_APPEAR_OBJS", 0);
			GameObject sceneManager = Child(manager, "_SCENE_MANAGER", 0);
			Child(sceneManager, "_BENCH_OBJECT", 0);
			SceneManager scene = sceneManager.AddComponent<SceneManager>();
			scene.sceneCamera = mainCamera;
			scene.cameraGroup = root;
			root.AddComponent<Animation>();
			GameObject shade = Child(sceneManager, "_SHADE", 0);
			scene.shadeControl = shade.AddComponent<ShadeControl>();
			scene.shadeControl.shade = Child(shade, "_SHADE_MASK", 0);
			scene.shadeControl.shade.SetActive(false);
			foreach (string type in Managers)
				Child(manager, "_" + type, 0).AddComponent(type);
			HelperSystem helper = GameObject.Find("_ROOT/_MANAGER/_HelperSystem").GetComponent<HelperSystem>();
			helper.uiRoot = uiRoot;
			helper.actorManager = GameObject.Find("_ROOT/_MANAGER/_ActorManager");
			GameObject.Find("_ROOT/_MANAGER/_MusicCenter").AddComponent<AudioSource>();
			ActorManager.Ins.logicRoot = Resources.Load("Internal/Battle/ActorLogic") as GameObject;
			LootDropMgr.Ins.logicRoot = Resources.Load("Internal/Battle/LootLogic") as GameObject;

			GameObject game = Child(manager, "_GAME_MANAGER", 0);
			game.SetActive(false);
			GameManager gm = game.AddComponent<GameManager>();
			gm.VersionConfigURL = versionConfigUrl;
			gm.BinaryVersion = BinaryVersion;
			gm.GameId = "1";
			gm.InnerI18NConfig = Resources.Load("Internal/Config/I18N") as TextAsset;
			gm.InnerLanguageTable = Resources.Load("Internal/Config/InnerLanguage") as TextAsset;
			game.AddComponent<DownloadManager>();
			game.AddComponent<AutoPatchServer>();
			game.AddComponent<AutoPatchUI>();
			game.AddComponent<OBBDownloadUI>();

			GameObject obb = Child(manager, "_OBB_DOWNLOAD", 0);
			obb.SetActive(false);
			obb.AddComponent<OBBDownloadServer>();

			GameObject sdk = Child(manager, "_SDK_MANAGER", 0);
			sdk.AddComponent<SDKConfig>();

			// GameManager.Ins is read by the others' Awake: the game object wakes first.
			game.SetActive(true);
			obb.SetActive(true);
			return root;
		}

		/// <summary>The game's managers: each keeps its own instance for the others to reach.</summary>
		static readonly string[] Managers =
		{
			"ActorManager", "BloodManager", "EntityEffectManager", "FighterManager", "FxManager", "GameObjectPointerMgr",
			"HelperSystem", "JumpMgr", "LabelHelper", "LootDropMgr", "MovieManager", "MusicCenter", "NumUpManager",
			"ObjectTweenManager", "SpellManager",
		};

		static GameObject Child(GameObject parent, string name, int layer)
		{
			GameObject go = new GameObject(name);
			go.layer = layer;
			go.transform.parent = parent.transform;
			return go;
		}
	}
}

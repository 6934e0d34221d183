/*
 * Owns every fighter spawned at the mothership, plus the name and value labels that float over
 * them. Fighters are keyed by an id that starts at 1 and rises by one per AddFighter. The same id
 * indexes four maps: the fighter object, its name label, its value label and its FighterInfo. Init
 * must run first to find the UI root and both cameras. ShowValueUI swaps a fighter's name label
 * for its value label, and RemoveFighter or Clear destroy the objects and drop the entries.
 */
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;

public class FighterManager : MonoBehaviourX {
	
	public static string FIGHTER_PREFAB = "MotherShip/MotherShip_Fighter_G";
	public static string UI_NAME_PREFAB = "UILayout/V1/OperationActivity/V2/MotherShip3D/MotherShipFighterName";
	public static string UI_VALUE_PREFAB = "UILayout/V1/OperationActivity/V2/MotherShip3D/MotherShipBloodUp";
	public static Vector3 DEFAULT_UI_POS = new Vector3(-9000.0f, -9000.0f, 0.0f);
	
	public static string UI_ROOT_MANAGER = "_ROOT/_UI_ROOT/_FIGHTER_UI_MANAGER";
	public static string NGUI_CAMERA = "_ROOT/_UI_ROOT/_NGUI_CAMERA";
	public static string SCENE_CAMERA = "PanelMotherShip(Clone)/PanelMotherShip_Camera";
	public static string MOTHERSHIP_OBJECT = "PanelMotherShip(Clone)/renleimujian_G";
	public static string PLANE_PREFIX = "hx_k_wurenji_00";
	public static string UI_LABEL_NAME = "LabelName";
	public static string UI_LABEL_VALUE = "LabelValue";
	
	public static string UI_NAME_POSITION = "wurenji_G";
	public static float NAME_OFFSET_Y = 25.0f;
	
	protected GameObject uiRoot = null;
	protected Camera sceneCamera = null;
	protected Camera uiCamera = null;
	
	protected bool mainLobbyDragEnabled = true;
	protected string mainLobbyCenter = string.Empty;
	/// <summary>
	/// Next id to hand out, not the number of live fighters. Count returns this value.
	/// </summary>
	protected int counter = 1;
	protected Dictionary<int, GameObject> fighters = new Dictionary<int, GameObject>();
	protected Dictionary<int, GameObject> uiNames = new Dictionary<int, GameObject>();
	protected Dictionary<int, GameObject> uiNumbers = new Dictionary<int, GameObject>();
	protected Dictionary<int, FighterInfo> infoPool = new Dictionary<int, FighterInfo>();
	
	/// <summary>
	/// Set in the constructor, so Ins returns the most recently constructed manager.
	/// </summary>
	protected static FighterManager instance = null;
	public static FighterManager Ins {
		get { return instance; }
	}
	
	///Callback
	public bool MainLobbyDragEnabled {
		get { return mainLobbyDragEnabled; }
	}
	public string MainLobbyCenter {
		get { return mainLobbyCenter; }
	}
	public int Count {
		get { return counter; }
	}
	
	private FighterManager() {
		instance = this;
		// Keeps local copies of the lobby drag flag and centre name from scope events so callers
		// can read them through the properties.
		scope.Listen ("DragEnable", delegate(object[] args) {
			mainLobbyDragEnabled = (bool)args[0];
		});
		scope.Listen ("MainLobbyMoveTo", delegate(object[] args) {
			mainLobbyCenter = (string) args[0];
		});
	}
	
	protected void clearMap(Dictionary<int, GameObject> dict) {
		foreach (KeyValuePair< int, GameObject > pair in dict) {
			if (pair.Value != null) {
				Destroy(pair.Value);
			}
		}
		dict.Clear();
	}
	
	/// <summary>
	/// Resetting counter to 1 lets ids be reused after a clear. Each map is emptied at the same
	/// time, so a reused id does not collide in Dictionary.Add.
	/// </summary>
	public void Clear() {
		counter = 1;
		infoPool.Clear();
		clearMap(fighters);
		clearMap(uiNames);
		clearMap(uiNumbers);
	}
	
	private void Update() {
		
	}
	
	protected Camera initCamera(string path, string name) {
		GameObject obj = GameObjectHelper.Find(path);
		if (obj != null) {
			Camera camera = obj.GetComponent<Camera>();
			if (camera == null) {
				Debug.LogError("FIGHTER_MANAGER " + name + " No Camera!!!");
			}
			return camera;
		} else {
			Debug.LogError("FIGHTER_MANAGER " + name + " Node Not Found!!!");
			return null;
		}
	}
	
	public void Init() {
		uiRoot = GameObjectHelper.Find(UI_ROOT_MANAGER);
		uiCamera = initCamera(NGUI_CAMERA, "NGUI_CAMERA");
		sceneCamera = initCamera(SCENE_CAMERA, "SCENE_CAMERA");
		Clear();
	}
	
	/// <summary>
	/// Projects a scene point to screen pixels with the scene camera, raises it by height pixels,
	/// then maps it back into the UI camera's world. z is flattened to 0. Returns Vector3.zero when
	/// either camera is missing.
	/// </summary>
	public Vector3 WorldToUI(Vector3 pos, float height) {
		if (uiCamera == null || sceneCamera == null) {
			Debug.LogError("FIGHTER_MANAGER NoCamera WorldToUI Failed!!!");
			return Vector3.zero;
		}
		Vector3 screen = sceneCamera.WorldToScreenPoint(pos);
		screen.y += height;
		Vector3 result = uiCamera.ScreenToWorldPoint(screen);
		result.z = 0.0f;
		return result;
	}
	
	public GameObject GetFighter(int id) {
		if (fighters.ContainsKey(id)) {
			return fighters[id];
		} else {
			return null;
		}
	}
	
	public GameObject GetUIName(int id) {
		if (uiNames.ContainsKey(id)) {
			return uiNames[id];
		} else {
			return null;
		}
	}	
	
	public GameObject GetUINumber(int id) {
		if (uiNumbers.ContainsKey(id)) {
			return uiNumbers[id];
		} else {
			return null;
		}
	}
	
	/// <summary>
	/// Instantiates a label prefab under uiRoot, so it expects Init to have found uiRoot. The label
	/// is parked at DEFAULT_UI_POS, far off screen, until a caller moves it. The text is set only
	/// if the child named key has a UILabel.
	/// </summary>
	protected GameObject generateUIObj(string prefab, string key, string value) {
		GameObject obj = GameObjectHelper.InstancePrefab(prefab, LayersDefine.Ngui3D);
		if (obj == null) {
			Debug.LogError("FIGHTER_MANAGER generateUIObj InstancePrefab failed:" + prefab);
			return null;
		}
		obj.transform.parent = uiRoot.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.position = DEFAULT_UI_POS;
		GameObject target = GameObjectHelper.FindChildByName(obj, key);
		if (target != null) {
			UILabel label = target.GetComponent<UILabel>();
			if (label != null) {
				label.text = value;
			}
		}
		return obj;
	}
	
	/// <summary>
	/// Returns the new id, or -1 if the prefab fails to load; in that case counter does not
	/// advance. A missing model child, FighterControl or FighterName is only logged, and the
	/// fighter is still registered.
	/// </summary>
	public int AddFighter(int type, string name, LuaTable args) {
		
		GameObject fighter = GameObjectHelper.InstancePrefab(FIGHTER_PREFAB, LayersDefine.Default);
		if (fighter == null) {
			Debug.LogError("FIGHTER_MANAGER AddFighter InstancePrefab failed:" + FIGHTER_PREFAB);
			return -1;
		}
		fighter.transform.parent = gameObject.transform;
		// Prefabs hold one model per type. For type 3 the child named "hx_k_wurenji_003" is
		// activated.
		GameObject model = GameObjectHelper.FindChildByName(fighter, PLANE_PREFIX + type);
		if (model == null) {
			Debug.LogError("FIGHTER_MANAGER FindChildByName not found:" + PLANE_PREFIX + type);
		} else {
			model.SetActive(true);
		}
		fighters.Add(counter, fighter);
		
		// Info is stored before the control reads fighter_animation from it.
		FighterInfo info = PushInfo(counter, args);
		
		FighterControl control = fighter.GetComponent<FighterControl>();
		if (control != null) {
			control.id = counter;
			if (!string.IsNullOrEmpty(info.fighter_animation)) {
				control.PlayState(info.fighter_animation);
			}
		} else {
			Debug.LogError("FIGHTER_MANAGER id:" + counter + " FighterControl is null!!!");
		}
		
		if (uiRoot != null) {
			GameObject ui_name = generateUIObj(UI_NAME_PREFAB, UI_LABEL_NAME, name);
			if (ui_name != null) {
				FighterName fighterName = ui_name.GetComponent<FighterName>();
				if (fighterName != null) {
					// Linking the label to the control lets FighterName follow this fighter every
					// frame.
					fighterName.fighterControl = control;
				} else {
					Debug.LogError("FIGHTER_MANAGER id:" + counter + " FighterName is null!!!");
				}
				uiNames.Add(counter, ui_name);
			}
		} else {
			Debug.LogError("FIGHTER_MANAGER_UIROOT is null!!!");
		}
		
		counter += 1;
		return counter - 1;
	}
	
	/// <summary>
	/// Builds a FighterInfo from only the keys present in args and stores it under id, replacing
	/// any earlier entry for that id.
	/// </summary>
	public FighterInfo PushInfo(int id, LuaTable args) {
		FighterInfo info = new FighterInfo();
		if (args["value"] != null) {
			// A value that does not parse as int leaves info.value at 0, which later stops
			// ShowValueUI from showing a label.
			int.TryParse(System.Convert.ToString(args["value"]), out info.value);
		}
		if (args["value_animation"] != null) {
			info.value_animation = System.Convert.ToString(args["value_animation"]);
		}
		if (args["fighter_animation"] != null) {
			info.fighter_animation = System.Convert.ToString(args["fighter_animation"]);
		}
		if (args["color"] != null) {
			// Unboxing cast: a non-Color entry throws InvalidCastException.
			info.color = (Color)args["color"];
		}
		if (args["gradientBottom"] != null) {
			info.gradientBottom = (Color)args["gradientBottom"];
		}
		if (args["gradientTop"] != null) {
			info.gradientTop = (Color)args["gradientTop"];
		}
		infoPool[id] = info;
		return info;
	}
	
	/// <summary>
	/// The name label is removed first, so it disappears even when a guard below returns early. A
	/// second call for the same id, a missing info or a value of 0 shows no number.
	/// </summary>
	public void ShowValueUI(int id, Vector3 scenePos) {
		
		removeMap(uiNames, id);
		
		if (uiNumbers.ContainsKey(id)) {
			Debug.LogWarning("FIGHTER_MANAGER duplicate ShowValueUI id:" + id);
			return;
		}
		if (!infoPool.ContainsKey(id)) {
			Debug.LogWarning("FIGHTER_MANAGER no pool info ShowValueUI id:" + id);
			return;
		}
		FighterInfo info = infoPool[id];
		if (info.value == 0) {
			return;
		}
		
		GameObject ui_value = generateUIObj(UI_VALUE_PREFAB, UI_LABEL_VALUE, info.value.ToString());
		if (ui_value == null) {
			return;
		}
		GameObject target = GameObjectHelper.FindChildByName(ui_value, UI_LABEL_VALUE);
		if (target != null) {
			UILabel label = target.GetComponent<UILabel>();
			if (label != null) {
				label.applyGradient = true;
				label.color = info.color;
				label.gradientTop = info.gradientTop;
				label.gradientBottom = info.gradientBottom;
			}
		}
		
		// Unlike name labels, a value label is placed once at scenePos and does not follow the
		// fighter afterwards.
		Vector3 ui_pos = WorldToUI(scenePos, 0.0f);
		ui_value.transform.position = ui_pos;
		uiNumbers.Add(id, ui_value);
		
		Animation animation = ui_value.GetComponent<Animation>();
		// An empty value_animation also reaches the error branch, even when the Animation
		// component exists.
		if (animation != null && !string.IsNullOrEmpty(info.value_animation)) {
			animation.Play(info.value_animation);
		} else {
			Debug.LogError("FIGHTER_MANAGER id:" + id + " Animation is null!!!");
		}
	}
	
	/// <summary>
	/// Destroys the mapped object if it still exists and removes the key. Returns whether the key
	/// was present.
	/// </summary>
	protected bool removeMap(Dictionary<int, GameObject> dict, int key) {
		if (dict.ContainsKey(key)) {
			if (dict[key] != null) {
				Destroy(dict[key]);
			}
			dict.Remove(key);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true even when id is unknown.
	/// </summary>
	public bool RemoveFighter(int id) {
		removeMap(fighters, id);
		removeMap(uiNames, id);
		removeMap(uiNumbers, id);
		if (infoPool.ContainsKey(id)) {
			infoPool.Remove(id);
		}
		return true;
	}
}

using UnityEngine;

/// <summary>
/// GameObject查找与层级操作的帮助函数
/// </summary>
public static class GameObjectHelper
{
	private const string UI_ROOT_PATH = "_ROOT/_UI_ROOT";

	/// <summary>
	/// As GameObject.Find; a trailing slash names the object itself.
	/// </summary>
	public static GameObject Find(string path)
	{
		return GameObject.Find(path.TrimEnd('/'));
	}

	/// <summary>
	/// Depth-first search below obj, inactive children included; null when none.
	/// </summary>
	public static GameObject FindChildByName(GameObject obj, string name)
	{
		// Each child's whole subtree is searched before its next sibling, so the first match in
		// that order wins, not the shallowest one.
		if (obj == null)
		{
			return null;
		}
		foreach (Transform child in obj.transform)
		{
			if (child.name == name)
			{
				return child.gameObject;
			}
			GameObject found = FindChildByName(child.gameObject, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static GameObject FindDirectChildByName(GameObject obj, string name)
	{
		if (obj == null)
		{
			return null;
		}
		foreach (Transform child in obj.transform)
		{
			if (child.name == name)
			{
				return child.gameObject;
			}
		}
		return null;
	}

	public static GameObject AddProefabToUIRoot(string path)
	{
		return AddChildPrefab(Find(UI_ROOT_PATH), path);
	}

	public static GameObject AddChildPrefab(GameObject parent, string path)
	{
		GameObject prefab = ResourceMgr.Load(path) as GameObject;
		// The prefab is loaded before the check, and both a missing parent and a missing prefab
		// log the same message with the path.
		if (parent == null || prefab == null)
		{
			Debug.LogError("AddChildPrefab Fail: " + path);
			return null;
		}
		return NGUITools.AddChild(parent, prefab);
	}

	public static GameObject AddChild(GameObject parent, string name)
	{
		GameObject go = NGUITools.AddChild(parent);
		go.name = name;
		return go;
	}

	public static GameObject InstancePrefab(string path, int layer)
	{
		GameObject prefab = ResourceMgr.Load(path) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("InstancePrefab Fail: " + path);
			return null;
		}
		GameObject go = Object.Instantiate(prefab) as GameObject;
		// The layer is set on the whole instantiated hierarchy, not only on its root.
		ChangeLayer(go, layer);
		return go;
	}

	public static void ChangeLayer(GameObject obj, int layer)
	{
		if (obj == null)
		{
			return;
		}
		obj.layer = layer;
		foreach (Transform child in obj.transform)
		{
			ChangeLayer(child.gameObject, layer);
		}
	}

	/// <summary>
	/// Effects keep their own layer on the AdvancedFx layer.
	/// </summary>
	public static void ChangeFxLayer(GameObject obj, int layer)
	{
		if (obj == null)
		{
			return;
		}
		// Only the object's own layer is kept. Its children are still visited, and each one is
		// judged by its own layer.
		if (obj.layer != LayersDefine.AdvancedFx)
		{
			obj.layer = layer;
		}
		foreach (Transform child in obj.transform)
		{
			ChangeFxLayer(child.gameObject, layer);
		}
	}

	public static void DestroyAllChildGameObject(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}
		foreach (Transform child in obj.transform)
		{
			// Object.Destroy takes effect at the end of the frame, so the children stay in the
			// hierarchy until then and the loop sees them all.
			Object.Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// Whether child is parent or lies below it.
	/// </summary>
	public static bool IsContain(GameObject parent, GameObject child)
	{
		if (parent == null || child == null)
		{
			return false;
		}
		return child.transform.IsChildOf(parent.transform);
	}

	public static void SetParticleScale(GameObject obj, float scale)
	{
		if (obj == null)
		{
			return;
		}
		foreach (ParticleSystem ps in obj.GetComponentsInChildren<ParticleSystem>(true))
		{
			// This multiplies the current values, so repeated calls compound: two calls with 2
			// give four times the size and speed.
			ps.startSize *= scale;
			ps.startSpeed *= scale;
		}
	}

	public static void SetParticleSpeed(GameObject obj, float speed)
	{
		if (obj == null)
		{
			return;
		}
		foreach (ParticleSystem ps in obj.GetComponentsInChildren<ParticleSystem>(true))
		{
			// This sets the value rather than multiplying it, so repeated calls do not compound.
			ps.playbackSpeed = speed;
		}
	}
}

using UnityEngine;

/// <summary>
/// 地表的光照贴图设置
/// </summary>
public static class TerrainFloor
{
	public static void SetLightmappingIndex(GameObject obj, int index)
	{
		if (obj == null)
		{
			return;
		}
		// Inactive children are included; every renderer below gets the same lightmap index.
		foreach (Renderer r in obj.GetComponentsInChildren<Renderer>(true))
		{
			r.lightmapIndex = index;
		}
	}
}

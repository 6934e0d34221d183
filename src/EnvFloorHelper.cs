/*
 * Tiles copies of this object around its position under _DECORATION/_ENVFLOOR, first clearing that
 * container. ApplyChange does nothing if _DECORATION is missing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EnvFloorHelper : MonoBehaviour
{
	public int xp;
	public int xm;
	public int zp;
	public int zm;
	
	public int width;
	public int height;
	
	public EnvFloorHelper()
	{
		xp = xm = zp = zm = 0;
		width = height = 40;
	}
	
	public void ApplyChange()
	{
		GameObject root = GameObjectHelper.Find("_DECORATION/_ENVFLOOR");
		if (root == null)
		{
			GameObject parent = GameObjectHelper.Find("_DECORATION/");
			if (parent == null)
				return;
			
			root = GameObjectHelper.AddChild(parent, "_ENVFLOOR");
		}
		
		int count = root.transform.childCount;
		// Destroys from the last index down, so removals don't shift children still to visit.
		for (int i = count - 1; i >= 0; --i)
			Object.DestroyImmediate(root.transform.GetChild(i).gameObject);

		Vector3 pos = gameObject.transform.position;
		// The grid spans -xm..xp by -zm..zp, so all zeros give one copy at the original spot. xm=1
		// and xp=1 give three columns spaced width apart.
		for (int xi = -xm;  xi <= xp; ++xi)
		{
			for (int zi = -zm; zi <= zp; ++zi)
			{
				float xx = pos.x + xi * width;
				float zz = pos.z + zi * height;
				Vector3 tilePos = new Vector3(xx, pos.y, zz);
				GameObject tile = Object.Instantiate(gameObject, tilePos, gameObject.transform.rotation) as GameObject;
				EnvFloorHelper helper = tile.GetComponent<EnvFloorHelper>();
				Object.DestroyImmediate(helper);

				tile.transform.parent = root.transform;	
			}
		}
	}	
}

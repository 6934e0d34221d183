using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts front actors on the SpellFrontObject layer while the scene is shaded; calls nest.
/// </summary>
public class ShadeManager
{
	private List<GameObject> frontActors = new List<GameObject>();
	private int shadeCount;

	public void BeginShade(GameObject front, ShadeControl ctrl)
	{
		BringFront(front);
		++shadeCount;
		if (shadeCount == 1 && ctrl != null)
		{
			ctrl.Show();
		}
	}

	public void BringFront(GameObject actor)
	{
		if (actor == null)
		{
			return;
		}
		GameObjectHelper.ChangeLayer(actor, LayersDefine.SpellFrontObject);
		if (!frontActors.Contains(actor))
		{
			frontActors.Add(actor);
		}
		if (EntityEffectManager.Ins != null) EntityEffectManager.Ins.SyncEffectsLayerWithCaster(actor);
	}

	public void ShadeActor(GameObject actor)
	{
		if (actor == null)
		{
			return;
		}
		GameObjectHelper.ChangeLayer(actor, LayersDefine.Default);
		frontActors.Remove(actor);
	}

	public void EndShade(ShadeControl ctrl)
	{
		if (shadeCount <= 0)
		{
			return;
		}
		--shadeCount;
		if (shadeCount == 0)
		{
			Reset(ctrl);
		}
	}

	/// <summary>
	/// Every remembered live actor goes back to the default layer and the shade hides.
	/// </summary>
	public void Reset(ShadeControl ctrl)
	{
		shadeCount = 0;
		foreach (GameObject actor in frontActors.ToArray())
		{
			if (actor != null)
			{
				ShadeActor(actor);
			}
		}
		frontActors.Clear();
		if (ctrl != null)
		{
			ctrl.Hide();
		}
	}
}

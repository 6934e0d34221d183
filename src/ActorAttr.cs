using UnityEngine;

/// <summary>
/// 角色属性: 阵营, 编号, 体型与存活状态
/// </summary>
public class ActorAttr : MonoBehaviour
{
	/// <summary>
	/// Each slot holds one factor and scale multiplies them all; every slot starts at 1, so scale
	/// starts equal to bodyScale.
	/// </summary>
	private const int SCALE_SLOT_COUNT = 8;

	public int camp;
	public int actorTypeId;
	public int actorId;
	public int sequence;
	public float hpBarHeight;
	public float bodyRadius;
	public float bodyScale = 1.0f;
	public bool alive = true;
	public bool aiAwake;

	private float[] scaleSlots = NewSlots(SCALE_SLOT_COUNT);
	private float currentScale = 1.0f;

	/// <summary>
	/// bodyScale times every slot's factor.
	/// </summary>
	public float scale
	{
		get { return bodyScale * currentScale; }
	}

	/// <summary>
	/// An index outside the slots is ignored. A factor of 0 in any slot makes scale 0 until that
	/// slot is set again.
	/// </summary>
	public void ChangeScale(int index, float factor)
	{
		if (index < 0 || index >= scaleSlots.Length)
		{
			return;
		}
		scaleSlots[index] = factor;
		RecomputeScale();
	}

	/// <summary>
	/// Resizes the slots; new slots start at 1.
	/// </summary>
	public void ChangeScaleNum(int count)
	{
		// Shrinking drops the upper slots' factors: slots 2, 0.5, 3 cut to two give a product of
		// 1.
		float[] slots = NewSlots(count);
		for (int i = 0; i < count && i < scaleSlots.Length; ++i)
		{
			slots[i] = scaleSlots[i];
		}
		scaleSlots = slots;
		RecomputeScale();
	}

	private void RecomputeScale()
	{
		currentScale = 1.0f;
		for (int i = 0; i < scaleSlots.Length; ++i)
		{
			currentScale *= scaleSlots[i];
		}
	}

	private static float[] NewSlots(int count)
	{
		float[] slots = new float[count];
		for (int i = 0; i < count; ++i)
		{
			slots[i] = 1.0f;
		}
		return slots;
	}
}

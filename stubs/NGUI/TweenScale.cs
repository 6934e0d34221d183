// Stand-in for NGUI (the UI library): TweenScale, scales its object from one local scale to another.
using UnityEngine;

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}

	/// <summary>
	/// Tweens the object's scale from its current scale to the given one over duration, adding a
	/// TweenScale when it has none; the tween plays forward from its start at once (a duration of
	/// 0 or less sets the scale and finishes now).
	/// </summary>
	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = go.GetComponent<TweenScale>();
		if (comp == null) comp = go.AddComponent<TweenScale>();
		comp.from = comp.value;
		comp.to = scale;
		comp.duration = duration;
		comp.style = Style.Once;
		comp.Restart();
		return comp;
	}
}

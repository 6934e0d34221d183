using UnityEngine;

/// <summary>
/// 插值UITexture的uvRect, 从from移动到to
/// </summary>
[RequireComponent(typeof(UITexture))]
public class InterpolatorUVRect : UITweener
{
	public Rect from;
	public Rect to;

	private UITexture texture;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (texture == null)
		{
			texture = GetComponent<UITexture>();
		}
		// Mathf.Lerp clamps factor to 0..1, so tween curves that overshoot stop at from or to.
		texture.uvRect = new Rect(
			Mathf.Lerp(from.x, to.x, factor),
			Mathf.Lerp(from.y, to.y, factor),
			Mathf.Lerp(from.width, to.width, factor),
			Mathf.Lerp(from.height, to.height, factor));
	}
}

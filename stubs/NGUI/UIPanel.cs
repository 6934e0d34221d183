// Stand-in for NGUI (the UI library): UIPanel, the container of widgets; it keeps alpha, depth and
// its clipping region, which gives the size of its view.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	/// <summary>Centre (x, y) and size (z, w) of the clipped area.</summary>
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public UIDrawCall.Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}


	/// <summary>The clipped area's size, or for an unclipped panel the screen in UI units.</summary>
	public Vector2 GetViewSize()
	{
		if (mClipping != UIDrawCall.Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
		UIRoot root = GetComponentInParent<UIRoot>();
		float adjust = root != null ? root.pixelSizeAdjustment : 1f;
		return new Vector2(Screen.width * adjust, Screen.height * adjust);
	}
}

// Stand-in for NGUI (the UI library): UISlider, a progress bar or slider whose value (0 to 1) is
// kept; a change runs onChange with current set to the slider.
using System.Collections.Generic;
using UnityEngine;

public class UISlider : UIWidgetContainer
{
	/// <summary>The slider whose onChange is running; null otherwise.</summary>
	public static UISlider current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			UISlider previous = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = previous; }
		}
	}
}

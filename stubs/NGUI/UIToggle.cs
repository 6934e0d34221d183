// Stand-in for NGUI (the UI library): UIToggle, a checkbox or (with a group) a radio button. A
// click flips it (a checked radio button stays checked); checking one unchecks the other active
// toggles of its group; every change runs onChange with current set to the toggle.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
	public static List<UIToggle> list = new List<UIToggle>();
	/// <summary>The toggle whose onChange is running; null otherwise.</summary>
	public static UIToggle current;

	public int group = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] bool mIsActive = false;

	public bool value
	{
		get { return mIsActive; }
		set { Set(value); }
	}

	void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	void OnDisable() { list.Remove(this); }

	void OnClick()
	{
		if (!enabled || (group != 0 && mIsActive)) return;
		value = !mIsActive;
	}

	void Set(bool state)
	{
		if (mIsActive == state) return;
		if (state && group != 0 && isActiveAndEnabled)
		{
			foreach (UIToggle other in list.ToArray())
				if (other != this && other.group == group) other.Set(false);
		}
		mIsActive = state;
		UIToggle previous = current;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = previous; }
	}
}

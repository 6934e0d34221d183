// Stand-in for NGUI (the UI library): UIButton. A click (OnClick message) runs onClick while the
// button is enabled; press and disable swap the sprite of the target's UISprite to the state's
// sprite. The button is enabled while the component is and its collider (if any) is.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIWidgetContainer
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	/// <summary>The button whose onClick is running; null otherwise.</summary>
	public static UIButton current;

	public GameObject tweenTarget;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] string mNormalSprite;
	UISprite mSprite;
	bool mInitDone;
	State mState = State.Normal;

	public string normalSprite
	{
		get { Init(); return mNormalSprite; }
		set
		{
			Init();
			mNormalSprite = value;
			if (mState == State.Normal) SetSprite(value);
		}
	}

	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = collider;
			return col == null || col.enabled;
		}
		set
		{
			if (isEnabled == value) return;
			Collider col = collider;
			if (col != null) col.enabled = value;
			else enabled = value;
			SetState(value ? State.Normal : State.Disabled);
		}
	}

	public State state
	{
		get { return mState; }
		set { SetState(value); }
	}

	void Init()
	{
		if (mInitDone) return;
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		mSprite = tweenTarget.GetComponent<UISprite>();
		if (string.IsNullOrEmpty(mNormalSprite) && mSprite != null) mNormalSprite = mSprite.spriteName;
	}

	void OnEnable()
	{
		SetState(isEnabled ? State.Normal : State.Disabled);
	}

	void OnPress(bool isPressed)
	{
		if (isEnabled) SetState(isPressed ? State.Pressed : State.Normal);
	}

	void OnClick()
	{
		if (!isEnabled) return;
		UIButton previous = current;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = previous; }
	}

	public void SetState(State state)
	{
		Init();
		mState = state;
		switch (state)
		{
			case State.Hover: SetSprite(hoverSprite); break;
			case State.Pressed: SetSprite(pressedSprite); break;
			case State.Disabled: SetSprite(disabledSprite); break;
			default: SetSprite(mNormalSprite); break;
		}
	}

	void SetSprite(string sp)
	{
		if (mSprite != null && !string.IsNullOrEmpty(sp)) mSprite.spriteName = sp;
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;
using StringComparer = System.StringComparer;


/// <summary>
/// This script should be attached to each tab button that you have.
/// </summary>

[AddComponentMenu("NGUI/Interaction/TabSelectButton")]
public class UITabSelectButton : UIWidgetContainer
{
	
	public enum State
	{
		Normal,
		Pressed,
		Disabled,
		
	}

	/// <summary>
	/// Current instance, available during OnClick notifications.
	/// </summary>
	
	static public UITabSelectButton current;

	/// <summary>
	/// Holds every enabled tab button. Instances add themselves in OnEnable and remove themselves
	/// in OnDisable.
	/// </summary>
	public static BetterList<UITabSelectButton> list = new BetterList<UITabSelectButton>();

	/// <summary>
	/// Whether the button is selected.
	/// </summary>
	
	public bool isSelected
	{
		get { return mSelected; }
		set
		{
			// Selecting a button deselects the others in the same nonzero group. Group 0 never
			// deselects anything. If the list size changes during the loop, the scan restarts from
			// the beginning.
			if (isSelected != value)
			{
				if (!mInitDone)
				{
					OnInit();
				}
				mSelected = value;
				SetState((isSelected) ? State.Pressed : State.Normal, false);

				if (group != 0 && isSelected)
				{

					for (int i = 0, imax = list.size; i < imax; ++i)
					{
						UITabSelectButton cb = list[i];
						if (cb != this && cb.group == group)
							cb.isSelected = false;
						if (list.size != imax)
						{
							imax = list.size;
							i = -1;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Whether the button should be enabled.
	/// </summary>

	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = collider;
			if (col && col.enabled) return true;
			Collider2D b = GetComponent<Collider2D>();
			return (b != null && b.enabled);
		}
		set
		{
			// Toggles whichever 3D or 2D collider is present. Only with neither does it disable
			// the component, and then the visual state is left unchanged.
			if (isEnabled != value)
			{
				Collider col = collider;

				if (col != null)
				{
					col.enabled = value;
					SetState(value ? State.Normal : State.Disabled, false);
				}
				else
				{
					Collider2D b = GetComponent<Collider2D>();

					if (b != null)
					{
						b.enabled = value;
						SetState(value ? State.Normal : State.Disabled, false);
					}
					else
					{
						enabled = value;
					}
				}
			}
		}
	}

	/// <summary>
	/// Current button sprite.
	/// </summary>

	public string normalSprite
	{
		get
		{
			if (!mInitDone) OnInit();
			return mNormalSprite;
		}
		set
		{
			// If the sprite currently shows the normal sprite, it is updated and marked dirty.
			// Otherwise it only shows the new sprite while in the Normal state.
			if (mSprite != null && !string.IsNullOrEmpty(mNormalSprite) && mNormalSprite == mSprite.spriteName)
			{
				mNormalSprite = value;
				SetSprite(value);
				NGUITools.SetDirty(mSprite);
			}
			else
			{
				mNormalSprite = value;

				if (mState == State.Normal)
				{
					SetSprite(value);
				}
			}
		}
	}

	/// <summary>
	/// Captures the sprite name and label colour as they are at first use, so these become the
	/// "normal" look that later states go back to.
	/// </summary>
	protected void OnInit()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		mWidget = tweenTarget.GetComponent<UIWidget>();
		mSprite = mWidget as UISprite;

		if (mSprite != null)
		{
			mNormalSprite = mSprite.spriteName;
		}

		if (label != null)
		{
			mLabel = label.GetComponent<UILabel>();
			if (mLabel != null) mNormalColor = mLabel.color;
		}
	}

	/// <summary>
	/// Returns the selected button with the specified group id.
	/// </summary>
	/// <param name="group"> The group ID.</param>

	static public UITabSelectButton GetActiveTabSelectButton(int group)
	{
		for (int i = 0; i < list.size; ++i)
		{
			UITabSelectButton rb = list[i];
			if (rb != null && rb.group == group && rb.isSelected) return rb;
		}
		return null;
	}
	private void OnDisable()
	{
		list.Remove(this);
	}

	protected void OnEnable()
	{
		list.Add(this);
		if (isEnabled)
		{
			if (mInitDone)
			{
				SetState((isSelected) ? State.Pressed : State.Normal, false);
			}
		}
		else
		{
			SetState(State.Disabled, true);
		}
	}

	/// <summary>
	/// Handle the press event.
	/// </summary>

	protected virtual void OnPress(bool isPressed)
	{
	}

	/// <summary>
	/// Handle the on-click event.
	/// </summary>

	protected virtual void OnClick()
	{
		if (isEnabled && UICamera.currentTouch != null)
		{
			if (!mInitDone)
				OnInit();
			// Without canCancel, a click toggles the selection. With canCancel, a click can only
			// select, never deselect.
			if ((!canCancel) || (canCancel && (!isSelected)))
				isSelected = !isSelected;
		}


		// current is set only while the onClick delegates run. A nested click during that time
		// skips them.
		if (current == null && isEnabled)
		{
			current = this;
			EventDelegate.Execute(onClick);
			current = null;
		}
	}

	/// <summary>
	/// Update the visuals.
	/// </summary>

	public void SetState(State state, bool immediate)
	{
		// Without a UISprite target, nothing changes, including the label colour.
		mState = state;
		if (mSprite != null)
		{
			switch (state)
			{
				case State.Normal:
                    {
                        SetSprite(mNormalSprite);
                        SetLabelColor(mNormalColor);
                        break;
                    }
				case State.Pressed:
                    {
                        SetSprite(pressedSprite);
                        SetLabelColor(pressedColor);
                        break;
                    }
                case State.Disabled:
                    {
                        SetSprite(disabledSprite);
                        SetLabelColor(disabledColor);
                        break;
                    }
			}
		}
	}

	#region 自定义属性，方便自定义

    public int group;

    public bool canCancel;

    /// <summary>
    /// Target that will be color-tweened as the button state changes.
    /// </summary>

	public GameObject tweenTarget ;
	/// <summary>
	/// Label that will have its text changed to the button's name (if specified).
	/// </summary>
	public GameObject label;

	public UILabel mLabel;

	public bool dragHighlight ;

	/// <summary>
	/// Optional sprite to swap out on press.
	/// </summary>
	public string pressedSprite;

	/// <summary>
	/// Optional sprite to swap out on disabled state.
	/// </summary>
	public string disabledSprite;

	/// <summary>
	/// Whether the sprite will be snapped to pixels on start.
	/// </summary>
	public bool pixelSnap ;

	/// <summary>
	/// 按键的颜色,默认为黑色,当state设置为press的状态，文本采用该颜色。
	/// </summary>
	public Color pressedColor = Color.black;

	/// <summary>
	/// 按键的颜色,默认为黑色,当state设置为disable的状态，文本采用该颜色
	/// </summary>
	public Color disabledColor = Color.black;

	/// <summary>
	/// Event delegates triggered when the button gets clicked.
	/// </summary>

	public List<EventDelegate> onClick = new List<EventDelegate>();
	/// <summary>
	/// 是否已经初始化
	/// </summary>
	[NonSerialized] protected bool mInitDone = false;
	/// <summary>
	/// 按键的状态类型，有三种，normal press　disabled
	/// </summary>
	[NonSerialized] protected State mState = State.Normal;
	/// <summary>
	/// 责任控制这些颜色的按键，值为label不为空时，该值才有效
	/// </summary>
	[NonSerialized] private Color mNormalColor = Color.black;

	[NonSerialized] protected UIWidget mWidget;
	[NonSerialized] private UISprite mSprite;
	[NonSerialized] private string mNormalSprite;
	[SerializeField]
	public bool mSelected = false;

	#endregion

	protected void SetSprite(string sp)
	{
		if (mSprite != null && !string.IsNullOrEmpty(sp) && mSprite.spriteName != sp)
		{
			mSprite.spriteName = sp;
			if (pixelSnap) mSprite.MakePixelPerfect();
		}
	}
	protected void SetLabelColor(Color col)
	{
		if (mLabel != null) mLabel.color = col;
	}
	/// <summary>
	/// A button serialized as selected shows as pressed from the start, but it does not deselect
	/// others in its group.
	/// </summary>
	protected void Start()
	{
		if (mSelected)
		{
			if (!mInitDone)
			{
				OnInit();
			}
			SetState(State.Pressed, false);
		}
	}
}

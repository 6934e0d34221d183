/*
 * Makes sibling buttons with the same groupId act as one choice: the checked one shows its pressed
 * layer, the rest their normal layer. Group members are found by scanning the parent's direct
 * children on every call, so nothing is cached.
 */
using UnityEngine;
using System.Collections.Generic;

public class RadioButton : MultiLayerButton
{
    [SerializeField]
    public int groupId;

    [SerializeField]
	public bool check;

	public override void Start()
    {
        base.Start();

        // If several buttons in a group start with check set, the one whose Start runs last stays
        // checked, since Check clears the rest.
        if (check)
        {
            Check();
        }
    }

	private List<RadioButton> FindRadioButtons()
	{
		List<RadioButton> RadioButtons = new List<RadioButton>();

		if (transform.parent == null )
		{
			return RadioButtons;
		}

		var parent = transform.parent.gameObject;
		if (parent == null)
		{
			return RadioButtons;
		}

		int childCount = parent.transform.childCount;
		for (int i = 0; i < childCount; ++i)
		{
			var obj = parent.transform.GetChild(i).gameObject;
			if (obj == null)
			{
				continue;
			}

			var radioButton = obj.GetComponent<RadioButton>();
			if (radioButton != null && radioButton.groupId == groupId)
			{
				RadioButtons.Add(radioButton);
			}
		}

		return RadioButtons;
	}

	/// <summary>
	/// The group list includes this button, so it is unchecked too before its pressed layer is
	/// shown; without a parent only this button changes.
	/// </summary>
	public void Check()
	{
		var RadioButtons = FindRadioButtons();
		foreach (var rb in RadioButtons)
		{
			rb._Uncheck();
		}

		HideAllState();
		NGUITools.SetActive(pressLayer, true);

		check = true;
	}

	private void _Uncheck()
	{
		HideAllState();
        NGUITools.SetActive(normalLayer, true);
		check = false;
	}

    public override void OnPress()
    {
        var RadioButtons = FindRadioButtons();
        foreach (var rb in RadioButtons)
        {
            rb._Uncheck();
        }

        Check();
    }

    /// <summary>
    /// Release also calls Check, so the button stays on its pressed layer rather than returning to
    /// normal as in the base class.
    /// </summary>
    public override void OnRelease()
    {
        var RadioButtons = FindRadioButtons();
        foreach (var rb in RadioButtons)
        {
            rb._Uncheck();
        }

        Check();
    }
}

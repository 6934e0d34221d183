// Stand-in for NGUI (the UI library): UIInput, a text field. Nothing is typed on this host: the
// value is set (by the code or a typed Lua command) and shown in its label.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;

	[SerializeField] string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = "";
			if (mValue == value) return;
			mValue = value;
			if (label != null) label.text = value;
		}
	}
}

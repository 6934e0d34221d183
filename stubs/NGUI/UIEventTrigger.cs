// Stand-in for NGUI (the UI library): UIEventTrigger, a component that runs lists of
// EventDelegates when its object gets UICamera's messages: OnPress(true) runs onPress,
// OnPress(false) onRelease, OnClick onClick, OnDragOver onDragOver and OnDragOut onDragOut.
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
	/// <summary>The trigger whose delegates are running; null otherwise.</summary>
	public static UIEventTrigger current;

	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onDragOver = new List<EventDelegate>();
	public List<EventDelegate> onDragOut = new List<EventDelegate>();

	void OnPress(bool pressed) { Fire(pressed ? onPress : onRelease); }
	void OnClick() { Fire(onClick); }
	void OnDragOver(GameObject dragged) { Fire(onDragOver); }
	void OnDragOut(GameObject dragged) { Fire(onDragOut); }

	void Fire(List<EventDelegate> delegates)
	{
		UIEventTrigger previous = current;
		current = this;
		try { EventDelegate.Execute(delegates); }
		finally { current = previous; }
	}
}

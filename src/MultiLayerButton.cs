/*
 * Shows one of three child layers, normal, pressed or disabled, to draw a button's state. Start
 * hooks press and release through a UIEventTrigger, adding one if absent, and shows the normal
 * layer. Each state change first hides all three layers, then shows one. The state methods are
 * virtual so subclasses can change how presses are shown.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(UIButton))]
public class MultiLayerButton : MonoBehaviour
{
	[SerializeField]
	public GameObject normalLayer;

	[SerializeField]
	public GameObject pressLayer;

	[SerializeField]
	public GameObject disableLayer;

    public virtual void Start()
    {
        UIButton button = gameObject.GetComponent<UIButton>();
        if (button == null)
        {
            return;
        }

        UIEventTrigger trigger = gameObject.GetComponent<UIEventTrigger>();
        if (trigger == null)
        {
            trigger = gameObject.AddComponent<UIEventTrigger>();
        }

        // Clearing first drops any delegates already on the trigger, so only these handlers remain
        // and a repeated Start adds no duplicates.
        trigger.onPress.Clear();
        trigger.onPress.Add(new EventDelegate(() => { OnPress(); }));

        trigger.onRelease.Clear();
        trigger.onRelease.Add(new EventDelegate(() => { OnRelease(); }));


        HideAllState();
        NGUITools.SetActive(normalLayer, true);
    }

    public void HideAllState()
    {
        NGUITools.SetActive(normalLayer, false);
        NGUITools.SetActive(pressLayer, false);
        NGUITools.SetActive(disableLayer, false);
    }

    public virtual void OnRelease()
    {
        HideAllState();
        NGUITools.SetActive(normalLayer, true);
    }

    public virtual void OnPress()
    {
        HideAllState();
        NGUITools.SetActive(pressLayer, true);
    }

	/// <summary>
	/// Only the layers change; the collider and UIButton stay as they were.
	/// </summary>
	public virtual void SetDisableState()
	{
		HideAllState();
		NGUITools.SetActive(disableLayer, true);
	}
}

// Stand-in for NGUI (the UI library): UIWidgetContainer, the common base of NGUI's interactive
// scripts (buttons, toggles); it adds nothing of its own.
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}

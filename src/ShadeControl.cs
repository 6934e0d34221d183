using UnityEngine;

/// <summary>
/// 特写时压暗场景的遮罩
/// </summary>
public class ShadeControl : MonoBehaviour
{
	public GameObject shade;

	/// <summary>
	/// Without an assigned shade, Show and Hide do nothing.
	/// </summary>
	public void Show()
	{
		if (shade != null)
		{
			shade.SetActive(true);
		}
	}

	public void Hide()
	{
		if (shade != null)
		{
			shade.SetActive(false);
		}
	}
}

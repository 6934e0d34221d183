/*
 * Whenever the screen size changes, scales this object's x and y to the screen aspect divided by
 * ten and keeps z; a 1920 by 1080 screen gives about 0.178.
 */
using UnityEngine;

public class LotteryPostAspectKeeper : MonoBehaviour {
	private const float designAspect = 16f / 9f;
	private int lastScreenWidth = -1;
	private int lastScreenHeight = -1;

	void Start()
	{
		Update();
	}

	void Update()
	{
		if (lastScreenWidth != Screen.width || lastScreenHeight != Screen.height)
		{
			float width = Screen.width;
			float height = Screen.height;
			float screenAspect = width / height;
			float scaleX = screenAspect / 10f;
			Vector3 localScale = gameObject.transform.localScale;
			gameObject.transform.localScale = new Vector3(scaleX, scaleX, localScale.z);
			lastScreenWidth = Screen.width;
			lastScreenHeight = Screen.height;
		}
	}
}

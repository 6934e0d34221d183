/*
 * Keeps this UI object over a target in the 3D scene. PointObject stores the target and offsets,
 * finds the NGUI camera, activates the object and places it at once; Update then re-projects every
 * frame and destroys this object once the target is gone.
 */
using UnityEngine;

public class GameObjectPointer : MonoBehaviour
{
	GameObject target;
	float xOffsetValue = 0;
	float yOffsetValue = 0;
	Camera uicamera;
    float screenScale = 1f;

	public GameObjectPointer() { }

	private Vector3 worldToUI(Vector3 v3, float x_off, float y_off)
	{
		if (Camera.main != null)
		{
			Vector3 pos = Camera.main.WorldToScreenPoint(v3);
            // Offsets are in 1280-wide reference pixels: an offset of 20 moves 10 pixels on a
            // 640-wide screen.
            pos = new Vector3(pos.x + x_off * screenScale, pos.y + y_off * screenScale, pos.z);
			pos = uicamera.ScreenToWorldPoint(pos);
			pos.z = 0;
			return pos;
		}
        return Vector3.zero;
	}

	public bool PointObject(GameObject targetObject, float offsetX, float offsetY)
	{
		target = targetObject;
		xOffsetValue = offsetX;
		yOffsetValue = offsetY;

		if (null == target)
		{
			return false;
		}
        uicamera = NGUITools.FindCameraForLayer(LayersDefine.Ngui);
        gameObject.SetActive(true);
        screenScale = Screen.width / 1280.0f;
        
		Update();

		return true;
	}
	
	void Update()
	{
		if (null != target)
		{
			transform.position = worldToUI(target.transform.position, xOffsetValue, yOffsetValue);
		}
        else
        {
            // A destroyed target compares equal to null in Unity, so removing the target also
            // removes this pointer.
            Destroy(gameObject);
        }
	}
}

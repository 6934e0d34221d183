/*
 * Pans the camera horizontally by mouse drag. Update records the press point and the tracker's
 * camera position, then turns drag distance into a world offset. Camera code polls
 * GetDragerOffset, which returns the drag position while held and, for RELEASETIME seconds after
 * release, a blend back toward the tracker's current position.
 */
using UnityEngine;

//模拟手机触摸事件
public class CameraDrager : MonoBehaviour
{
    private const float RELEASETIME = 1.0f;
    private bool draging;
    private float releaseTime;
    private Vector3 pressPosition;
    private Vector3 cameraHoldPos;

    private float speed = 0.1f;
    private Vector3 dragPosition;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // A press over an NGUI widget never starts a drag.
            if (UICamera.hoveredObject != null)
                return;


            releaseTime = 0;
            draging = true;
            pressPosition = Input.mousePosition;
            cameraHoldPos = CameraTracker.GetCameraPos();
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (!draging)
                return;

            draging = false;

            //开始回复的时间
            releaseTime = RELEASETIME;
        }

        if (draging && Camera.main != null)
        {
            Vector3 mousePos = Input.mousePosition;
            float dis = Vector3.Distance(mousePos, pressPosition);

            Vector3 dir = (pressPosition - mousePos).normalized;

            Vector3 target = Camera.main.transform.rotation * dir;

            // The screen-space direction is rotated into world space; 100 pixels of drag moves 100
            // * 0.1 = 10 units, and y is pinned so the pan stays level.
            dragPosition = cameraHoldPos + target * dis * speed;
            dragPosition.y = cameraHoldPos.y;
        }
    }

    public bool GetDragerOffset(ref Vector3 pos)
    {
        if (draging)
        {
            pos = dragPosition;
            return true;
        }
        else if (releaseTime > 0)
        {
            Vector3 cur = CameraTracker.GetCurrentPos();

            Vector3 target = (cur - dragPosition).normalized;
            float dis = Vector3.Distance(cur, dragPosition);

            // This equals dragPosition + (cur - dragPosition) * (1 - releaseTime): at releaseTime
            // 1 it returns dragPosition and nears cur as the timer runs down, decremented once per
            // call.
            pos = dragPosition + target * dis * (1 - releaseTime);
            releaseTime -= Time.deltaTime;
            return true;
        }
        return false;
    }
}

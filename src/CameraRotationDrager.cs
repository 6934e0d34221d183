/*
 * Measures a horizontal mouse drag as a fraction of screen width and reports it through GetDelta
 * only while the button is held.
 */
using UnityEngine;

//模拟手机触摸事件
public class CameraRotationDrager : MonoBehaviour
{
    private bool draging;
    private Vector3 pressPosition;

    private float dragDelta;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Presses over NGUI widgets are ignored.
            if (UICamera.hoveredObject != null)
                return;

            draging = true;
            pressPosition = Input.mousePosition;

        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (!draging)
                return;

            draging = false;
        }

        if (draging && Camera.main != null)
        {
            Vector3 mousePos = Input.mousePosition;
            // Example: press at x 200, now at 600 on a 1600-wide screen gives 0.25; dragging left
            // gives negative values.
            dragDelta = (mousePos.x - pressPosition.x) / Screen.width;
        }
    }

    public bool GetDelta(out float delta)
    {
        if (draging)
        {
            delta = dragDelta;
            return true;
        }
        else
        {
            delta = 0;
            return false;
        }
    }
}

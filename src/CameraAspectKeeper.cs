/*
 * Letterboxes or pillarboxes the attached camera to a 16:9 viewport, recomputing its normalized
 * rect only when the screen size changes.
 */
using UnityEngine;

public class CameraAspectKeeper : MonoBehaviour 
{
    private const float designAspect = 16.0f / 9;

    void Start()
    {
        Update();
    }

    /// <summary>
    /// Starting at -1 guarantees the first check sees a change and sets the rect.
    /// </summary>
    private int lastScreenWidth = -1;
    private int lastScreenHeight = -1;

    void Update()
    {
        if (this.lastScreenWidth != Screen.width || this.lastScreenHeight != Screen.height)
        {
            Camera camera = this.gameObject.camera;
            float fAspect = Screen.width / (float)Screen.height;
            if (fAspect < designAspect)
            {
                // Example: a 4:3 screen gives fAspect 1.333 and f = 1 - 1.333/1.778 = 0.25, so the
                // rect is 0.75 tall with 0.125 bars above and below.
                float f = 1 - fAspect / designAspect;
                camera.rect = new Rect(0, 0.5f * f, 1, 1 - f);
            }
            else if (fAspect > designAspect)
            {
                float f = 1 - designAspect / fAspect;
                camera.rect = new Rect(0.5f * f, 0, 1 - f, 1);
            }
            else
            {
                camera.rect = new Rect(0, 0, 1, 1);
            }
            this.lastScreenWidth = Screen.width;
            this.lastScreenHeight = Screen.height;
        }
    }
}

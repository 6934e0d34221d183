/*
 * Turns single taps or left-mouse presses on the 3D scene into Lua events. Each frame, Update
 * reads a down or up action, drops it when NGUI's UICamera reports a hit at that point, and
 * raycasts through this object's camera. A down fires SceneTouchBegin and stores the hit object
 * and position in lastObj and lastPos, which the up compares to report whether the release was a
 * click.
 */
using UnityEngine;

public class TouchListener : MonoBehaviour
{
    public enum ActionType
    {
        None = 0,

        Down = 1,
        Up = 2,
    }

    Vector2 lastPos;
    GameObject lastObj;
    private int clickPrecision = 1;

    void Start()
    {
        // Tolerance is 0.3 of the dpi, so dpi 326 gives 97 pixels; an unknown dpi of 0 or a result
        // outside 10 to 500 falls back to ceil(shorter side / 100) + 5, so 1080 by 1920 gives 16.
        int x = 0;
        if (Screen.dpi != 0)
        {
            x = (int)(Screen.dpi * 0.3f);
        }
        if (x < 10 || x > 500)
        {
            int len = Mathf.Min(Screen.height, Screen.width);
            x = (int)Mathf.Ceil(len / 100.0f) + 5;
        }
        clickPrecision = x;
    }

    bool IsClick(Vector2 a, Vector2 b)
    {
        return Mathf.Abs(a.x - b.x) <= clickPrecision && Mathf.Abs(a.y - b.y) <= clickPrecision;
    }

    void CheckButtonDown(Vector2 pos)
    {
        object[] args = null;
        lastObj = null;

        Ray ray = camera.ScreenPointToRay(pos);
        RaycastHit hit;        
        if (Physics.Raycast(ray, out hit))
        {
            lastObj = hit.transform.gameObject;
            args = new object[] { lastObj.name, lastObj };        
        }
        // On a miss, args stays null and the event still fires.
        LuaFunSet.FireEvent("SceneTouchBegin", args);
    }

    void CheckButtonUp(Vector2 pos)
    {
        object[] args = null;
        Ray ray = camera.ScreenPointToRay(pos);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            GameObject go = hit.transform.gameObject;
            bool isClick = lastObj == go && IsClick(lastPos, pos);
            args = new object[] { go.name, go, isClick };            
        }
        lastObj = null;
        LuaFunSet.FireEvent("SceneTouchEnd", args);
    }

    public static ActionType GetTouchInfo(ref Vector2 pos)
    {
        ActionType action = ActionType.None;
        // A single touch takes priority, and one that is only moving returns None without checking
        // the mouse; two or more touches fall through to the mouse checks.
        if (Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                action = ActionType.Down;
                pos = touch.position;
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                action = ActionType.Up;
                pos = touch.position;
            }
        }
        else if (Input.GetMouseButtonDown(0))
        {
            action = ActionType.Down;
            pos = Input.mousePosition;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            action = ActionType.Up;
            pos = Input.mousePosition;
        }
        return action;
    }

    void Update()
    {
        if (null == camera)
        {
            return;
        }
        Vector2 pos = Vector2.zero;
        ActionType action = GetTouchInfo(ref pos);
        if (ActionType.None == action || UICamera.Raycast(pos))
        {
            return;
        }

        if (action == ActionType.Down)
        {
            CheckButtonDown(pos);
            lastPos = pos;
        }
        else if (action == ActionType.Up)
        {
            CheckButtonUp(pos);
        }
    }
}

/*
 * Moves one parallax layer of the main lobby sideways with mouse or touch drags, scaled by its
 * speedFactor, and lets it coast after release with speed decaying by the manager's damp. Each
 * frame Update recomputes this layer's borders from the base layer. It then routes input to
 * _inputBegin, _inputMove and _inputEnd unless the pointer is over UI, and finally runs MoveScene.
 * Dragging past a border sets springFlag, which allows an overshoot of springOffset and later
 * eases the layer back toward the border. All shared tuning values come from the MainLobbyManager
 * singleton.
 */
using UnityEngine;
using System.Collections;

public class MainLobbyLayer: MonoBehaviourX {

    public float speedFactor;
    public float XLeftBorder;
    public float XRightBorder;
    private float speed;
    private float damp;
    private float direction;
    private bool buffMoving;
    private bool springFlag;
    private float startTime;
    private float startX;
    private Vector3 preInputPos = Vector3.zero;

    public void Start() {

    }

    public void Update()
    {
        if (!MainLobbyManager.Ins.IsEnabled) { return; }

        // Borders are recomputed every frame, so border values set on a non-base layer are
        // overwritten.
        _setBorder();

        // Only Input.mousePosition is tested against the UI, even when the input is a touch.
        if (!UICamera.Raycast(Input.mousePosition))
        {
            if (Input.touchCount == 1)
            {
                Touch touch = Input.GetTouch(0);
                // A stationary touch counts as a new press, which clears coasting and resets
                // startX and startTime.
                if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Stationary)
                {
                    _inputBegin(touch.position);
                    startTime = Time.time;
                }
                else if (touch.phase == TouchPhase.Moved)
                {
                    _inputMove(touch.position);
                }
                else if (touch.phase == TouchPhase.Ended)
                {
                    _inputEnd(touch.position);
                }
            }
            else if (Input.GetMouseButtonDown(0))
            {
                _inputBegin(Input.mousePosition);
                // While the mouse button is held, drags are polled by this coroutine every 0.01 s
                // rather than in Update.
                StartCoroutine(WaitForTime());
            }
            else if (Input.GetMouseButtonUp(0))
            {
                _inputEnd(Input.mousePosition);
            }
        }

        MoveScene();
    }

    IEnumerator WaitForTime()
    {
        while (Input.GetMouseButton(0))
        {
            // Vector3.zero means "no previous position".
            if (preInputPos == Vector3.zero) {
                preInputPos = Input.mousePosition;
            } else {
                _inputMove(Input.mousePosition);
            }
            yield return new WaitForSeconds(0.01f);
        }
    }

    private void MoveScene()
    {
        if (buffMoving && speed >= 0)
        {
            float targetX = transform.position.x;

            damp = MainLobbyManager.Ins.damp;
            // Speed loses damp*dt of itself each frame: speed 10, damp 2 and dt 0.02 give 9.6. If
            // this drives speed negative, the next frame ends coasting.
            speed -= damp * Time.deltaTime * speed;
            if (!springFlag)
            {
                // direction keeps the sign of the last drag step; when it is zero, the position is
                // only clamped.
                if (direction > 0)
                {
                    targetX += speed * speedFactor * Time.deltaTime;
                }
                else if (direction < 0)
                {
                    targetX -= speed * speedFactor * Time.deltaTime;
                }
                transform.position = new Vector3(Mathf.Clamp(targetX, XLeftBorder, XRightBorder), transform.position.y, transform.position.z);
            }
            else
            {                
                // In spring mode, the layer eases from its overshoot toward the crossed border by
                // Lerp with factor dt*springSpeed. If it is already inside the borders, both
                // points are its current x and it stays put.
                float springOffset = MainLobbyManager.Ins.springOffset;
                float springToX = transform.position.x;
                float targetBorderX = transform.position.x;
                if (targetX > XRightBorder)
                {
                    targetBorderX = XRightBorder;
                    springToX = Mathf.Clamp(targetX, XRightBorder, XRightBorder + springOffset * speedFactor);
                }
                else if (targetX < XLeftBorder)
                {
                    targetBorderX = XLeftBorder;
                    springToX = Mathf.Clamp(targetX, XLeftBorder - springOffset * speedFactor, XLeftBorder);
                }
                Vector3 currentVec = new Vector3(springToX, transform.position.y, transform.position.z);
                Vector3 targetVec = new Vector3(targetBorderX, transform.position.y, transform.position.z);
                float springSpeed = MainLobbyManager.Ins.springSpeed;
                transform.position = Vector3.Lerp(currentVec, targetVec, Time.deltaTime * springSpeed);
            }
            // Spring mode ends only once the x read at the start of this frame lies inside the
            // borders.
            if (targetX >= XLeftBorder && targetX <= XRightBorder) {
                springFlag = false;
            }
        }
        else
        {
            buffMoving = false;
        }
    }

    private void _setBorder()
    {
        GameObject baseLayer = MainLobbyManager.Ins.baseLayer;
        MainLobbyLayer baseLayerScript = baseLayer.GetComponent<MainLobbyLayer>();
        if (baseLayerScript != null)
        {
            float baseLayerSpeedFactor = baseLayerScript.speedFactor;
            float baseLayerXLeftBorder = baseLayerScript.XLeftBorder;
            float baseLayerXRightBorder = baseLayerScript.XRightBorder;
            // Borders scale with the ratio of speed factors: base borders -10..10 with base factor
            // 1 and this factor 0.5 give -5..5.
            XLeftBorder = baseLayerXLeftBorder * (speedFactor / baseLayerSpeedFactor);
            XRightBorder = baseLayerXRightBorder * (speedFactor / baseLayerSpeedFactor);
        }
        else
        {
            Debug.LogError("MainLobbyLayer:SetBorder Failed! GameObject is " + gameObject.name);
        }
    }

    private void _inputBegin(Vector3 pos)
    {
        buffMoving = false;
        speed = 0;
        preInputPos = pos;
        // The reference point and time for the release speed computed in _inputEnd.
        startX = MainLobbyManager.Ins.myCamera.ScreenToWorldPoint(pos).x;
        startTime = Time.time;
    }

    private void _inputMove(Vector3 pos)
    {
        Vector3 prepos = MainLobbyManager.Ins.myCamera.ScreenToWorldPoint(preInputPos);
        Vector3 curpos = MainLobbyManager.Ins.myCamera.ScreenToWorldPoint(pos);
        // The world-x distance of this drag step; its sign also steers the later coasting.
        direction = curpos.x - prepos.x;
        preInputPos = pos;
        float targetmov = transform.position.x;
        targetmov += direction * speedFactor;
        float springOffset = MainLobbyManager.Ins.springOffset;
        // Once springFlag is set, drags may go springOffset*speedFactor past each border. The
        // first overshooting step is still clamped to the plain border.
        float XLeftTempBorder = (springFlag) ? (XLeftBorder - springOffset * speedFactor) : XLeftBorder;
        float XRightTempBorder = (springFlag) ? (XRightBorder + springOffset * speedFactor) : XRightBorder;
        transform.position = new Vector3(Mathf.Clamp(targetmov, XLeftTempBorder, XRightTempBorder), transform.position.y, transform.position.z);
        if (targetmov < XLeftBorder || targetmov > XRightBorder) {
            springFlag = true;
        }
    }

    private void _inputEnd(Vector3 pos)
    {
        if (!buffMoving)
        {
            // Release speed is the unsigned average world-x speed since the press, scaled by
            // buffSpeedFactor. For example, 3 units in 0.5 s with factor 2 gives 12. The sign
            // comes from direction instead.
            speed = (MainLobbyManager.Ins.myCamera.ScreenToWorldPoint(pos).x - startX) / (Time.time - startTime);
            speed = Mathf.Abs(speed);
            speed *= MainLobbyManager.Ins.buffSpeedFactor;
            buffMoving = true;
        }
    }
}

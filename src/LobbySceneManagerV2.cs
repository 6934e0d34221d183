/*
 * Scrolls the lobby camera along its local x axis from one-finger or mouse drags, lets it coast
 * with decaying speed after release, and pushes it back whenever it ends up outside MIN_X..MAX_X.
 * Update reads touch or mouse input each frame. Start and the MainLobbyMoveTo event jump straight
 * to a named building. The tuning values are public statics shared by every instance.
 */
using UnityEngine;

public class LobbySceneManagerV2 : MonoBehaviourX
{
    public static float MIN_X = -11f;
    public static float MAX_X = 23f;
    public static float MOVE_TIME_RATE = 120f;
    public static float ACCELERATION = -40f;
    public static float STRAIGHT_MOVE = 60f;
    public static float EPS = 0.00001f;
    public static float RESET_SPEED_MIN = 5f;
    public static float RESET_SPEED_MAX = 15f;
    public static float resolutionX = 1280;
    public static float NOT_MOVE_EPS = 0.01f;
    public static float NOT_MOVE_TIME = 0.05f;
    public static float ACCELERATION_RATE = 10f;
    public static float ACCELERATION_LIMIT = 0.05f;

    protected bool lastHitState = false;
    protected bool lastUIHit = false;
    /// <summary>
    /// Mirrors the camera's local x; every Translate along x must add the same amount here.
    /// </summary>
    protected float posX;
    protected float lastX;
    protected float totalX;
    protected float speed = 0;
    /// <summary>
    /// Drag velocity measured while the press lasts; on release it is added to speed so the camera
    /// coasts.
    /// </summary>
    protected float navigateSpeed = 0;
    protected float totalTime = 0;
    protected float notMoveTime = 0;

    public GameObject buildingRoot;

    protected GameObject findBuilding(string name)
    {
        if (buildingRoot == null)
        {
            Debug.LogError("BuildingRoot is null!");
            return null;
        }

        GameObject building = GameObjectHelper.FindDirectChildByName(buildingRoot, name);
        if (building == null)
        {
            Debug.LogError("building is null!:" + name);
            return null;
        }
        return building;
    }

    protected void targetBuilding(GameObject building)
    {
        // Lines up with the building in world x, then clamps the resulting local x into range. For
        // example, a building that would put posX at 30 leaves the camera at 23.
        transform.Translate(building.transform.position.x - transform.position.x, 0, 0, Space.World);
        posX = transform.localPosition.x;
        if (posX > MAX_X)
        {
            transform.Translate(MAX_X - posX, 0, 0, Space.Self);
            posX = MAX_X;
        }
        if (posX < MIN_X)
        {
            transform.Translate(MIN_X - posX, 0, 0, Space.Self);
            posX = MIN_X;
        }
    }

    void Start()
    {
        posX = transform.localPosition.x;
        if (FighterManager.Ins.MainLobbyCenter != string.Empty)
        {
            GameObject building = findBuilding(FighterManager.Ins.MainLobbyCenter);
            if (building != null)
            {
                targetBuilding(building);
            }
        }

        // Argument 0 is the building name; an unknown name logs an error and leaves the camera
        // where it is.
        scope.Listen("MainLobbyMoveTo", (object[] args) =>
        {
            string name = (string)args[0];
            GameObject building = findBuilding(name);
            if (building == null)
            {
                return;
            }
            targetBuilding(building);            
        });

    }
    void Update()
    {

        if (camera == null)
        {
            Debug.LogError("LobbySceneManagerV2 is not a component of a camera");
            return;
        }

        if (!FighterManager.Ins.MainLobbyDragEnabled)
        {
            return;
        }

        Vector3 hitPos = Vector3.zero;
        bool hitFlag = false;
        if (Input.touchCount == 1)
        {            
            hitPos = Input.GetTouch(0).position;
            hitFlag = true;
        }
        else if (Input.GetMouseButton(0))
        {
            hitPos = Input.mousePosition;
            hitFlag = true;
        }
        else
        {
            // On the first frame without a press, the measured drag velocity is handed over as
            // coasting speed.
            if (lastHitState)
            {
                speed += navigateSpeed;
            }
            lastHitState = false;
            lastX = 0;
        }

        if (posX < MIN_X || posX > MAX_X)
        {
            // Out of range, the speed points back toward the range at 5 to 15 units per second.
            // While still pressed, it is stored as navigateSpeed so that it applies on release.
            float sign = (posX < MIN_X ? 1 : -1);
            float targetSpeed = Mathf.Clamp(Mathf.Abs(speed), RESET_SPEED_MIN, RESET_SPEED_MAX) * sign;
            if (lastHitState)
            {
                navigateSpeed = targetSpeed;
                speed = 0;
            }
            else
            {
                speed = targetSpeed;
            }
        }

        if (Mathf.Abs(speed) >= EPS)
        {
            float am = speed * Time.deltaTime;
            posX += am;
            transform.Translate(am, 0, 0, Space.Self);
            // Deceleration is 40 units/s² against the motion, scaled by rate. At speed 10 and dt
            // 0.02, despeed is -0.8 and rate 10/(0.8*10)=1.25 is capped to 1, so speed drops to
            // 9.2. Once rate falls below 0.05, it becomes speed/|despeed|, so the final step
            // removes exactly the remaining speed.
            float despeed = ACCELERATION * Time.deltaTime * Mathf.Sign(speed);
            float rate = Mathf.Abs(speed) / (Mathf.Abs(despeed) * ACCELERATION_RATE);
            if (rate > 1)
            {
                rate = 1;
            }
            else if (rate < ACCELERATION_LIMIT)
            {
                rate = Mathf.Abs(speed) / Mathf.Abs(despeed);
            }
            speed += despeed * rate;
        }

        if (!hitFlag)
        {
            return;
        }
        
        // Pointer positions are rescaled to a 1280-pixel-wide reference, so drag distances match
        // across screen widths.
        float scale = camera.pixelWidth / resolutionX;
        hitPos /= scale;

        // The first pressed frame resets all drag bookkeeping and stops any coasting.
        if (!lastHitState)
        {
            lastUIHit = UICamera.Raycast(hitPos);
            lastX = hitPos.x;
            lastHitState = true;
            navigateSpeed = 0;
            speed = 0;
            totalTime = 0;
            totalX = 0;
            notMoveTime = 0;
        }
        else
        {
            totalTime += Time.deltaTime;
            if (Mathf.Abs(lastX - hitPos.x) < NOT_MOVE_EPS)
            {
                notMoveTime += Time.deltaTime;
                if (notMoveTime > NOT_MOVE_TIME)
                    navigateSpeed = 0;
            }
            else
            {
                notMoveTime = 0;
                // Dragging right moves the camera left, one unit per 60 reference pixels, applied
                // only if it stays in range. The velocity estimate uses 120 pixels per unit,
                // averaged over the whole press including still time.
                float move = (lastX - hitPos.x) / MOVE_TIME_RATE;
                float sm = (lastX - hitPos.x) / STRAIGHT_MOVE;                
                if (posX + sm >= MIN_X && posX + sm <= MAX_X)
                {
                    posX += sm;
                    transform.Translate(sm, 0, 0, Space.Self);
                }

                totalX += move;
                navigateSpeed = totalX / totalTime;
                lastX = hitPos.x;
            }
        }
    }
}

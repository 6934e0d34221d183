using UnityEngine;

/// <summary>
/// Follows the averaged follow point from ActorManager and optionally yaws the camera by a drag;
/// most state is static so the getters work without an instance.
/// </summary>
public class CameraTracker : MonoBehaviourX
{
	//current view pos
	private static Vector3 currentPosition = Vector3.zero;
	
	//the original rotaion of camera, which will be multi transformed with some given y angle
	private static Quaternion originalCameraRotation;
	
	//camera pos
	private static Vector3 cameraPosition = Vector3.zero;
	
	//camera distance to the xz plane
	private static float sCameraDistance = 40f;

	//the player's position in last frame, used to clamp the next frame's tha camera position
	private static Vector3 lastFollowPoint = Vector3.zero;

	//whether the camera should track
	private static bool trackerEnable = true;
    public float cameraDistance;

	//calculate point
	private static Vector3 calcPosition = Vector3.zero;
	
	//calculated y-distance, from xz plane to camera
	private static float calcCameraDistance = 40f;

    //rotation dragger for the camera pose adjustment
    private static CameraRotationDrager rotationDrager = null;

    //the angle rotation the camera should adjust
    private static float stableRotationDelta = 0f;

    //current angle rotation of the camera
    private static float currentRotationDelta = 0f;

    //the reprecision of the view box, the larger the more steadily the camera will move
    //also means the more delay there will be
    public float trackerBoxSize;
    private RectPool pool = new RectPool();

    void Awake()
    {
        // Copy the inspector value into the static field so GetCameraDistance and the pose code
        // read one shared number.
        sCameraDistance = cameraDistance;

        // Starts inactive; only PrepareSceneCamera switches it on, so Update never runs before the
        // original rotation is captured.
        gameObject.SetActive(false);

        scope.Listen("BattleOver", delegate(object[] args)
        {
            // Clear the averaging pool so the next battle does not start from points left over
            // from this one.
            pool.Clear();
            gameObject.SetActive(false);
        });

        //listen to prepare scene camera event
        scope.Listen("PrepareSceneCamera", delegate(object[] args)
        {
            PrepareSceneCamera();
        });
    }

	
	public void PrepareSceneCamera()
	{
		if (Camera.main != null)
		{
			gameObject.SetActive(true);
			Transform cameraTransform = Camera.main.transform;
            // Captured before any yaw is applied and before the tracking step below turns the
            // camera; every later rotation is built from this base, so the drag angle does not
            // build up frame after frame.
            originalCameraRotation = cameraTransform.rotation;
            stableRotationDelta = 0f;
            currentRotationDelta = 0f;
			// Runs one tracking step at once so the camera is placed in this frame instead of
			// waiting for the next Update.
			Update();

            Camera.main.enabled = true; 
			currentPosition = Vector3.zero;

            // Drop any dragger left from an earlier scene; a new one is added below only when the
            // stage allows rotation.
            if (null != rotationDrager)
            {
                Destroy(rotationDrager);
            }
			
			//calc the calculated y-distance from xz plane to camera
            Plane plane = new Plane(Vector3.up, 0);
            Ray ray = new Ray(cameraTransform.position, cameraTransform.forward);
            // Where the view ray meets the ground plane y = 0 becomes the fixed pivot used while
            // tracking is stopped; if the ray misses the plane, the old pivot and distance stay.
            if (plane.Raycast(ray, out calcCameraDistance))
            {
                calcPosition = ray.GetPoint(calcCameraDistance);
            }

            if (StageLoader.Ins.IsCameraRotation())
            {
                rotationDrager = gameObject.AddComponent<CameraRotationDrager>();
            }
		}

		trackerEnable = true;
	}

	public static float GetCameraDistance()
	{
		return sCameraDistance;
	}
	
	public static Vector3 GetCurrentPos()
	{
		return currentPosition;
	}
	
	public static Vector3 GetCameraPos()
	{
		return cameraPosition;
	}

	public static Vector3 GetLastFollowPoint()
	{
		return lastFollowPoint;
	}

    private bool UpdateViewBox()
    {
        lastFollowPoint = ActorManager.Ins.GetFollowPoint(trackerBoxSize);
        // A zero vector is taken to mean there is no follow point, and the whole frame's update is
        // skipped.
        if (lastFollowPoint == Vector3.zero)
        {
            return false;
        }

        pool.Push(lastFollowPoint);
        // In the idle battle state the point is pushed three times, so it weighs more in the average and
        // the camera catches up faster.
        if (ActorManager.Ins.GetBattleState() == ActorManager.BS_IDLE)
        {
            pool.Push(lastFollowPoint);
            pool.Push(lastFollowPoint);
        }

        return true;
    }

    private void UpdateCameraPose(Vector3 pos, float rotation)
    {
        Transform cameraTransform = Camera.main.transform;

        //set the rotation according to the given rotation angle
        if (Mathf.Abs(rotation) < 0.01f)
        {
            cameraTransform.localRotation = originalCameraRotation;
        }
        else
        {
            cameraTransform.localRotation = Quaternion.Euler(0f, rotation, 0f) * originalCameraRotation;
        }

        //set the camera pos
        if (trackerEnable)	//set the pos of camera, this will calculate the angle rotation
        {
            // Steps back along the view direction by sCameraDistance, so the point pos stays at
            // the centre of the view.
            Vector3 cameraForward = -cameraTransform.forward * sCameraDistance;
            cameraPosition = pos;
            cameraTransform.localPosition = cameraPosition + cameraForward;
        }
        else				//this just calculate the angle rotation
        {
            // With tracking stopped, the camera orbits the pivot found in PrepareSceneCamera, so
            // only the drag rotation still moves it.
            Vector3 cameraForward = -cameraTransform.forward * calcCameraDistance;
            cameraTransform.localPosition = calcPosition + cameraForward;
        }
    }

	void Update()
	{
        if (!UpdateViewBox())
        {
            return;
        }

		if (trackerEnable)
		{
			//get the average pos of all the calc point
            Vector3 averagePos = new Vector3();
            if (pool.Average(ref averagePos))
            {
                currentPosition = averagePos;
            }
		}

        //calc self rotation if required
        if (null != rotationDrager)
        {
            //get rotation delta
            float dragDelta = 0f;
            // While the drag goes on, the angle is the stored base plus the drag; when it ends,
            // the current angle becomes the new base.
            bool dragging = rotationDrager.GetDelta(out dragDelta);
            if (!dragging)
            {
                stableRotationDelta = currentRotationDelta;
            }
            else
            {
                // The delta is scaled by 360 to give degrees; for example 0.25 adds 90 degrees.
                currentRotationDelta = stableRotationDelta + dragDelta * 360f; 
            }
        }

        //update camera pose
        UpdateCameraPose(currentPosition, currentRotationDelta);
	}
	
    void Start()
    {
    }
	
	/// <summary>
	/// The change is static and lasts until PrepareSceneCamera sets it back to true.
	/// </summary>
	public static void StopTrack()
	{
		trackerEnable = false;
	}
}

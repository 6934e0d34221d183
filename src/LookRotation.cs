/*
 * Turns its object to face alterCamera, or Camera.main when none is set, each frame and once in
 * Awake. An x above 0.5 in lockAxis keeps the target at the object's own height, and a y above 0.5
 * keeps it at the object's own x.
 */
using UnityEngine;

public class LookRotation : MonoBehaviour
{
    public Camera alterCamera;

    private bool lockX = false;
    private bool lockY = false;
    public Vector3 lockAxis = Vector3.zero;
    
    void Awake()
    {
        // The lock flags are read only in Awake, so later changes to lockAxis have no effect.
        lockX = lockAxis.x > 0.5f;
        lockY = lockAxis.y > 0.5f;
        Update();
    }

    // Update is called once per frame
    void Update()
    {
        Camera cam = null != alterCamera ? alterCamera : Camera.main;
        if (null != cam)
        {
            Vector3 targetSpot = cam.transform.position;
            Vector3 objSpot = transform.position;
            if (lockX)
            {
                targetSpot.y = objSpot.y;
            }
            if (lockY)
            {
                targetSpot.x = objSpot.x;
            }
            transform.LookAt(targetSpot);
        }
    }
}

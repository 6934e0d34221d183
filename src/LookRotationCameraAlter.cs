/*
 * Gives alterCamera to every LookRotation under this object, but only when the child count or the
 * first child changes, so the hierarchy search does not run every frame.
 */
using UnityEngine;

public class LookRotationCameraAlter : MonoBehaviour {
	public Camera alterCamera;
	private int lastChildCount;
	private Transform lastFirstChild;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(transform.childCount > 0)
		{
			if(transform.childCount != lastChildCount || transform.GetChild(0) != lastFirstChild)
			{
				lastChildCount = transform.childCount;
				lastFirstChild = transform.GetChild(0);
				
				LookRotation[] rotations = GetComponentsInChildren<LookRotation>();
				foreach(LookRotation rotation in rotations)
				{
					rotation.alterCamera = alterCamera;
				}
			}
		}
	}
}

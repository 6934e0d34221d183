/*
 * Runs in edit mode too, keeping the LineRenderer's first two vertices on point0 and point1 each
 * frame. An unset point leaves its vertex unchanged.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EditorLinePreview : MonoBehaviour
{
	private LineRenderer line;
	
	public GameObject point0;
	public GameObject point1;
	
	private void Start ()
	{
		line = gameObject.GetComponent(typeof(LineRenderer)) as LineRenderer;
	}

	void Update ()
	{
		if (line == null)
			return;
		
		if (point0 != null)
		{
			line.SetPosition(0, point0.transform.position);			
		}
		
		if (point1 != null)
		{
			line.SetPosition(1, point1.transform.position);
		}
	}
}

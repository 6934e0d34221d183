/*
 * Each frame places this label at the fighter's namePosObj, projected onto the UI and raised by
 * NAME_OFFSET_Y pixels.
 */
using UnityEngine;

public class FighterName : MonoBehaviour {

	public FighterControl fighterControl = null;
	
	private void Start () {
		
	}
	
	// Update is called once per frame
	private void Update () {
		if (fighterControl != null) {
			Vector3 ui_pos = FighterManager.Ins.WorldToUI(fighterControl.namePosObj.transform.position, FighterManager.NAME_OFFSET_Y);
			gameObject.transform.position = ui_pos;
		} 
	}
}

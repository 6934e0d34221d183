/*
 * Forwards the Escape key, which Android's back button produces, and application pause or resume
 * to Lua events.
 */
using UnityEngine;

public class SystemInput : MonoBehaviour {

	void Update () {
        if(Input.GetKeyDown(KeyCode.Escape)) {
			LuaFunSet.FireEvent( "SystemInput", "androidBackKey" );	
        }
	}

    void OnApplicationPause(bool bPaused)
    {
        if(bPaused) {
            LuaFunSet.FireEvent("AppPause", null);	
        } else {
            LuaFunSet.FireEvent("AppResume", null);	
        }
    }
}

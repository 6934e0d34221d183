/*
 * Raises the Lua event NGUI_TypeWritterEffectFinish, with no argument, whenever OnFinished is
 * called.
 */
using UnityEngine;

public class TypeWritterFinish : MonoBehaviour
{
	void Start()
    {
		
	}
	
	void Update()
    {
		
	}

    public void OnFinished()
    {
        LuaFunSet.FireEvent("NGUI_TypeWritterEffectFinish", null);
    }
}

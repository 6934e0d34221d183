/*
 * Fires the Lua BornCallback event with this actor's id once, at Start.
 */
using UnityEngine;


public class BornEvent:MonoBehaviour{

	public int actorId;

	void Start(){
		LuaFunSet.FireEvent("BornCallback", actorId);	
	}
}

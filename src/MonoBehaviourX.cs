/*
 * Gives each derived component its own child event scope and destroys it in OnDestroy.
 */
using UnityEngine;

public class MonoBehaviourX : MonoBehaviour
{
	protected EventScope scope;
	
	protected MonoBehaviourX()
	{
		this.scope = Eventer.Create();
	}
	
	protected void OnDestroy()
	{
		scope.Destroy();
		scope = null;
	}
}

/*
 * Keeps the first GameObject with this component alive across scene loads, and in Awake
 * immediately destroys any later copy.
 */
using UnityEngine;


//切换场景时稳定的单件类型，
//如果已经存在实例，那么新实例将自杀(DestroyImmediate)
public class SingletonStableProperty : MonoBehaviour
{
	private static GameObject ins = null;
	
	void Awake () 
	{
		if (ins == null)
		{
			DontDestroyOnLoad(gameObject);
			ins = gameObject;
		}
		else
		{
			Debug.Log("<color=red>SingletonStableProperty Recreate, Destroy it! name=" + name + "</color>");
			DestroyImmediate(gameObject);
		}
	}
}

/*
 * Records the first SpellManager to wake as the static Ins; later instances leave it unchanged.
 */
using UnityEngine;

class SpellManager : MonoBehaviour 
{
	private static SpellManager instance;
	public static SpellManager Ins
	{
		get
		{
			return instance;
		}
	}

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}
}

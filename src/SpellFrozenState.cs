/*
 * Holds animator and particle speed values; both default to 1.
 */
using UnityEngine;

public class SpellFrozenState : MonoBehaviour {
	public float animatorSpeed = 1;
	public float particleSpeed = 1;
}

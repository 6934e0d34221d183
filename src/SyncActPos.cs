/*
 * Pairs an integer id with a Unity Vector3 position.
 */
using UnityEngine;

public struct SyncActPos
{
	public int id;

	public Vector3 pos;
}

/*
 * Layer indices within Unity's 0–31 range. ActorFxHelper and BenchHelper move spawned effects to
 * Default.
 */
using UnityEngine;

public class LayersDefine
{
	public const int Default = 0;
	public const int Ngui = 8;
	public const int Ngui3D = 9;
	public const int SpellFrontObject = 10;
	public const int UI3DAvatar = 12;
	public const int HUDRoom = 13;
	public const int HUDEnv = 14;
	public const int HUDDealt = 15;
	public const int AdvancedFx = 31;
}

/*
 * Value type bundling an integer, two animation name strings and three Unity colors.
 */
using UnityEngine;

public struct FighterInfo
{
	public int value;

	public string value_animation;

	public string fighter_animation;

	public Color color;

	public Color gradientTop;

	public Color gradientBottom;
}

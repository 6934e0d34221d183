/// <summary>
/// Walkable layer bit flags, each a distinct power of two so they can be combined.
/// </summary>
public static class WalkableLayerDefine
{
	public const int Default = 1;

	public const int NoWalkable = 2;

	public const int Jump = 4;

	public const int CustomLayer1 = 8;

	public const int CustomLayer2 = 16;
}

/// <summary>
/// Integer codes for cast sides, kept as plain constants: 1 source, 2 target.
/// </summary>
public static class CastSide
{
	public const int CS_SOURCE = 1;

	public const int CS_TARGET = 2;
}

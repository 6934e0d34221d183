/// <summary>
/// Integer effect type codes, kept as constants: 1 fly, 2 line.
/// </summary>
public static class EntityEffectType
{
	public const int EFT_FLY = 1;

	public const int EFT_LINE = 2;
}

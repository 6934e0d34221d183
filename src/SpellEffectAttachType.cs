/// <summary>
/// Attach target codes for spell effects: 1 body, 2 scene.
/// </summary>
public static class SpellEffectAttachType
{
	public const int SEAT_BODY = 1;

	public const int SEAT_SCENE = 2;
}

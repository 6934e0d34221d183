// Stand-in for NGUI (the UI library): NGUIText, of which the game reads only the text alignment.
public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified,
	}
}

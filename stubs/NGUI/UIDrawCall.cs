// Stand-in for NGUI (the UI library): UIDrawCall, of which only the panel clipping modes are
// kept (nothing is drawn).
public class UIDrawCall
{
	public enum Clipping
	{
		None,
		TextureMask,
		SoftClip,
		ConstrainButDontClip,
	}
}

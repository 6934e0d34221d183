/// <summary>
/// Frame id and sub-frame id paired with a text info string.
/// </summary>
public struct SyncCheckerFrame
{
	public int frameId;

	public int subFrameId;

	public string info;
}

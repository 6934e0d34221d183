/// <summary>
/// Camp ids are plain ints. Only 0 and 1 are defined here.
/// </summary>
public class CampType 
{
	public const int CT_NONE = 0; //中立
	public const int CT_PLAYER = 1; //玩家
}

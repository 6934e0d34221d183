/// <summary>
/// 当前关卡的设置, 由Lua在载入关卡时填写
/// </summary>
public class StageLoader
{
	private static StageLoader instance = new StageLoader();
	public static StageLoader Ins
	{
		get { return instance; }
	}

	/// <summary>
	/// Whether the current stage lets the player turn the battle camera.
	/// </summary>
	public bool cameraRotation;

	public bool IsCameraRotation()
	{
		return cameraRotation;
	}
}

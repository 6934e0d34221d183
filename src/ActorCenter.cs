/// <summary>
/// Data-only records that share a start time and a length. The subclasses add a resource name
/// together with attach points and side or type codes, flight points and a parabola height, pose
/// flags, or a sound path.
/// </summary>
public class SpellNode
{
	public float startTime;
	public float timeLen;
}

public class SpellFxNode : SpellNode
{
	public string res;
	public string point;
	public int side = 1;//特效左右位置
	public int attachType = 1;
}

public class SpellFlyNode : SpellNode
{
	public string res;
	public string sPoint;
	public string tPoint;
	public UnityEngine.Vector3 rotate;
	public int flyType = 1;
	public float parabolaHeight;
}

public class SpellPoseNode : SpellNode
{
	public string res;
	public int side = 1;//特效左右位置
	public bool lookAtTarget = true; //动作时是否面向目标
	public bool crossFade = true; //切换时是否过度
}

public class SpellSoundNode : SpellNode
{
	public string path;
	public bool multiSound = true; //是否允许多音源
}

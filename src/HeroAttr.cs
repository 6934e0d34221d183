using UnityEngine;

/// <summary>
/// All ids stay 0 until assigned.
/// </summary>
public class HeroAttr : MonoBehaviour
{
	//该武将所在表格中的ID, 有可能与uniqueId相同
	public int id = 0;
	
	//该武将的唯一ID
	public int uniqueId = 0;
	
	//该武将所在的组
	public int groupId = 0;
}

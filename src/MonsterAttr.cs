/*
 * Plain monster identifiers held on a scene object, with no behaviour.
 */
using UnityEngine;

public class MonsterAttr : MonoBehaviour
{
    public int id;
    public int level;
    public int uniqueId;
    public int groupId;
}

using UnityEngine;

/*
 * 为了速度优化, 没有GetComponents<SkinMeshRender>,
 * 通过这个tag来标记需要高亮的资源
 */
public class ActorHighLightingTag : MonoBehaviour {

}

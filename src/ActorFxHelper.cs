/*
 * Attaches a named effect instance under a named child node of an actor, and later destroys it by
 * that name. Add returns false when the actor, the attach node, the resource or the instance is
 * missing. Del returns false when the actor or the named child is absent.
 */
using UnityEngine;

public static class ActorFxHelper
{
	public static bool Add(int actorId, string res, string attachPoint, string name, float mixedFxScale)
	{
		GameObject go = ActorManager.Ins.GetActor(actorId);
		if (go == null)
			return false;
		GameObject bindNode = GameObjectHelper.FindChildByName(go, attachPoint);
		if (bindNode == null)
			return false;
		GameObject prefab = ResourceMgr.Load (res) as GameObject;
		if (prefab == null)
			return false;
		
		GameObject fx = Object.Instantiate(prefab) as GameObject;
        if (fx == null)
			return false;
        
        
		// fx is using scene layout
		// change it to default(spell effect)
		GameObjectHelper.ChangeLayer(fx, LayersDefine.Default);
				
		fx.transform.parent = bindNode.transform;
		
		//trick:处理mix fx尺寸问题
		//unity的特性是
		//1.当父节点scale为1的时候，对子节点的scale加乘关系
		//2.当父节点scale不为1的时候，对节点的position加乘关系
		//如果是模型相关资源，1使用更好一些，如果是特效相关，则用2比较好
		//这里用2会使绑点类型fx失去缩放性
		float fxScale = mixedFxScale / bindNode.transform.lossyScale.x;
		// Dividing by the node's world x scale keeps the effect's world size near mixedFxScale.
		// For example, mixedFxScale 1 and lossyScale.x 2 give a local scale of 0.5.
		fx.transform.localScale = new Vector3(fxScale, fxScale, fxScale);
		
		fx.transform.localRotation = Quaternion.identity;
		fx.transform.localPosition = Vector3.zero;
		fx.SetActive(true);		

		// Del finds the effect under the actor by this name.
		fx.name = name;
		return true;
	}

	public static bool Del(int actorId, string name)
	{
		GameObject go = ActorManager.Ins.GetActor(actorId);
		if (go)
		{
			GameObject fx =  GameObjectHelper.FindChildByName(go, name);
			if (fx)
			{
				Object.Destroy(fx);	
				return true;
			}
		}		
		return false;
	}
}

/*
 * Keeps at most one bench-area effect in shared static state. ShowBenchFx creates it under a fixed
 * scene path. UpdatePosition sets up a glide toward a new target, and each Update call moves it
 * one step along that glide. Positions snap to the navigation mesh, or off the mesh take a height
 * from nearby actors.
 */
using UnityEngine;

// 战斗的时候根据策划需要显示出一个出发地，这是美术那边解决的方式...
public static class BenchHelper
{
	
	// 当前的物体
	public static GameObject obj = null;
	
	// 上一帧的位置
	public static Vector3 last = Vector3.zero;
	
	// 移动的方向
	public static Vector3 direction = Vector3.zero;	
	
	// 会移动的插值次数
	public static int InterTimes = 15;
	// 还剩下多少次
	public static int leftTimes = 0;
	
	public static bool ShowBenchFx(Vector3 pos, string res)
	{
		// 防止鬼畜...
		if (obj != null)
			return false;
		
		GameObject prefab = ResourceMgr.Load (res) as GameObject;
		if (prefab == null)
		{
			return false;
		}
		
		GameObject fx = Object.Instantiate(prefab) as GameObject;
        if (fx == null)
			return false;
		
		GameObjectHelper.ChangeLayer(fx, LayersDefine.Default);
		GameObject parent = GameObject.Find("_ROOT/_MANAGER/_SCENE_MANAGER/_BENCH_OBJECT");
		if (parent == null)
		{
			Object.Destroy(fx);
			return false;
		}
	
		fx.transform.parent = parent.transform;
		
		obj = fx;
		fx.transform.localScale = new Vector3(1f,1f,1f);
		fx.transform.localRotation = Quaternion.Euler(new Vector3(90f,0f,0f));
		pos = GetSamplePosition(pos);
		fx.transform.position = last = pos;			
		fx.SetActive(true);		
		fx.name = "bench area fx";
		
		leftTimes = 0;
		
		return true;
	}
	
	public static bool HideBenchFx()
	{
		if (obj == null)
			return false;
		
		Object.Destroy(obj);
		obj = null;
		leftTimes = 0;
		return true;
	}	
	
	public static Vector3 GetSamplePosition(Vector3 pos)
	{
		// 这儿直接获取导航面上的坐标...
		NavMeshHit hitInfo;
		// Searches within 5 units across all areas, since mask ~0 sets every bit.
		if (NavMesh.SamplePosition(pos, out hitInfo, 5f, ~0))
			pos = hitInfo.position;
		else
		{
			// 针对非导航面的新手战斗，需要获取actor之间的高度作为基线
			// 由于新手引导关卡只有怪物，采用的方式是由关卡设计传入现有怪物的y,即以目标点和
			// 所有现有怪物的y轴的距离加权作为目标y轴值	
			pos.y = ActorManager.Ins.GetNearestActorPositionY(pos);
		}
		
		return pos;
	}
	
	public static bool UpdatePosition(Vector3 pos)
	{
		if (obj == null)
			return false;
		
		pos = GetSamplePosition(pos);
		last = obj.transform.position;
		// The move is split into InterTimes equal steps. With InterTimes 15 and a 3-unit offset,
		// each Update call moves 0.2 units, and the glide ends after 15 calls.
		direction = (pos - last) / InterTimes;
		leftTimes = InterTimes;
		
		return true;
	}
	
	public static bool Update()
	{
		if (leftTimes <= 0)
			return false;
		
		leftTimes--;
		obj.transform.position += direction;
		return true;
	}

	public static bool SetFxVisible(bool value, Vector3 pos)
	{
		if (obj == null)
			return false;
		
		// Snapping here and clearing direction and leftTimes cancels any glide in progress.
		obj.transform.position = GetSamplePosition (pos);
		direction = Vector3.zero;
		leftTimes = 0;
		obj.SetActive(value);
		
		return true;
	}
}

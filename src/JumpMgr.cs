/*
 * Owns the list of actor movement tasks, gives each a sequential id and advances them every frame
 * until their Update reports them done. The shaded flag set here is passed to each task's Update,
 * and tasks also read it through IsShaded when they start. A jump on an actor already jumping is
 * merged into the running task. Hit-back and blink replace earlier hit-back or blink tasks on the
 * same actor. The battle-end and shutdown events empty the list and reset the ids.
 */
using UnityEngine;
using System.Collections.Generic;

public class JumpMgr : MonoBehaviourX
{
	private static JumpMgr instance;
	private bool shaded = false;
	/// <summary>
	/// Pre-increment makes the first id 1, leaving 0 to mean no task: PlayJump returns it for a
	/// merged call and RemoveTask rejects it.
	/// </summary>
	int taskUid = 0;
	List<HitEffectTask> tasks = new List<HitEffectTask>();
	
	private JumpMgr ()
	{
		instance = this;
	}
	
	public static JumpMgr Ins {
		get {
			return instance;
		}
	}

	// Use this for initialization
	void Start () {
		scope.Listen("BattleOver", delegate(object[] args) {
			tasks.Clear();
			shaded = false;
			taskUid = 0;
		});
		scope.Listen("GameShutdown", delegate(object[] args) {
			tasks.Clear();
			shaded = false;
			taskUid = 0;
		});
	}
	
	public void SetShaded(bool value)
	{
		shaded = value;
	}

	public bool IsShaded()
	{
		return shaded;
	}

	public int PlayDieFadeout(GameObject target, float timeLen, float height)
	{
		DieFadeoutTask t = new DieFadeoutTask();
		t.taskId = ++taskUid;
		t.Start(target, timeLen, height);
		tasks.Add(t);

		return t.taskId;
	}

	public int PlayJump(GameObject targetObj, float timeLen, float height)
	{
		// JumpTask.Start and Continue raise this further to at least 0.1.
		if(height < 0.01f){
			height = 0.01f;	
		}
		//连续短时间内的重复调用的处理操作 错开序
		for(int i = 0, cnt = tasks.Count; i < cnt; i++)
		{
			HitEffectTask task = tasks[i];
			if(task is JumpTask)
			{
				JumpTask jt = task as JumpTask;
				// The first jump task on the same target absorbs the call.
				if(jt.Continue(targetObj, timeLen, height))
				{
					//重复调用时不需要传出已经不要的task id
					return 0;
				}
			}
		}

		JumpTask jtTask = new JumpTask();
		jtTask.taskId = ++taskUid;
		jtTask.Start(targetObj, timeLen, height);
		tasks.Add(jtTask);

		return jtTask.taskId;
	}

	public int PlayHitback(GameObject target, GameObject source, float dir, float timeLen, float initspeed, float accSpeed)
	{
		HitBackTask t = new HitBackTask();
		t.taskId = ++taskUid;
		//remove old hitback task
		RemoveExistedTaskByActor(target);


		t.Start(target, source, dir, timeLen, initspeed, accSpeed);
		tasks.Add(t);

		return t.taskId;
	}

	public int PlayBlink (GameObject source, GameObject target, float timeLen, bool reverse)
	{
		BlinkTask t = new BlinkTask ();
		t.taskId = ++taskUid;
		//remove old hitback task
		RemoveExistedTaskByActor(source);

		t.Start (source, target, timeLen, reverse);
		tasks.Add (t);
		return t.taskId;
	}

	/// <summary>
	/// Removes every hit-back or blink task moving this object, scanning backward so removals don't
	/// shift entries not yet visited.
	/// </summary>
	bool RemoveExistedTaskByActor (GameObject objectToMove)
	{
		bool removed = false;
		for (int i=tasks.Count-1; i>=0; --i)
		{
			HitEffectTask task = tasks[i];
			if (task is HitBackTask || task is BlinkTask)
			{
				if (task.IsSameMoveActor(objectToMove))
				{
					tasks.RemoveAt(i);
					removed = true;
				}
			}
		}

		return removed;
	}

	/// <summary>
	/// Removes only the first task with this id.
	/// </summary>
	public bool RemoveTask(int taskId)
	{
		if (0 == taskId)
		{
			return false;
		}

		for (int i=0; i<tasks.Count; ++i)
		{
			if (tasks[i].taskId == taskId)
			{
				tasks.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	// Update is called once per frame
	public void Update () {
		float delta = Time.deltaTime;
		// Backward iteration lets finished tasks be removed in place without skipping the next
		// one.
		for(int i = tasks.Count - 1; i >= 0; i--)
		{
			HitEffectTask task = tasks[i];
			if(!task.Update(delta, shaded))
			{
				tasks.RemoveAt(i);
			}
		}
	}
}

/*
 * Plays move, scale and alpha tweens on cloned copies of a given GameObject and reports completion
 * to Lua. Each Play call either adds a tween to a live task with the same seqId or builds a new
 * Task, which is entered at once or kept in waitList until its absolute start time. Entering
 * instantiates a clone under this manager and asks AddTween for an NGUI tweener whose onFinished
 * clears the task's running flag. Update then calls Leave, which destroys the clone and fires the
 * task's Lua callback. A GameShutdown event empties both lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectTweenManager : MonoBehaviourX
{
	/// <summary>
	/// Live tasks, each owning its clone until Leave destroys it.
	/// </summary>
	public List<Task> task = new List<Task>();
	private List<Task> waitList = new List<Task>();
	
	public class Task
	{
		/// <summary>
		/// Source object that Enter clones; the tweens go on the clone, not on this object.
		/// </summary>
		public GameObject go;
		/// <summary>
		/// Absolute start time: Time.time at the call plus the requested delay.
		/// </summary>
		public float delay;
		public float duration;
		/// <summary>
		/// Handle passed to LuaFunSet.FireUIEvent when the task leaves; 0 means no callback.
		/// </summary>
		public double luaCallBack;
		/// <summary>
		/// Grouping key; -1 means the task is never matched by later calls.
		/// </summary>
		public int seqId = -1;

		public virtual void Enter()
		{
		}

		public virtual void Leave()
		{
		}
		
		/// <summary>
		/// Adds one more tween to this task's clone; the base version does nothing.
		/// </summary>
		public virtual void AddAction(TweenType type, TweenArgs tArgs)
		{
		}
		
		public virtual bool Update()
		{
			return false;
		}
	}
	
	public enum TweenType{
		MoveTo = 1,
		ScaleTo,
		AlphaTo,
	}
	
	/// <summary>
	/// Vector fields feed MoveTo and ScaleTo, float fields feed AlphaTo. callback, when set, runs
	/// when the tween finishes; template, used for MoveTo only, overrides the curve and duration.
	/// </summary>
	public struct TweenArgs{
		public delegate void CallDelegate();
		
		public Vector3 vFrom;
		public Vector3 vTo;
		public float fFrom;
		public float fTo;
		public float duration;
		public bool worldSpace;
		public CallDelegate callback;
		public UITweener template;
	}

	public class FlyTask : Task
	{
		/// <summary>
		/// Private copy of go that carries the tweens and is destroyed in Leave.
		/// </summary>
		private GameObject clone;
		public Vector3 from = Vector3.zero;
		public Vector3 to = Vector3.zero;
		public bool isEnableScale;
		public bool isEnableAlpha;
		public List<UITweener> actionList = new List<UITweener>();
		public UITweener template;
		private bool running = true;

		/// <summary>
		/// If no manager exists, Enter returns before cloning, leaving clone null, so later
		/// AddAction calls get nothing back from AddTween.
		/// </summary>
		public override void Enter ()
		{
            if (!ObjectTweenManager.Ins) return;

            clone = Object.Instantiate(go) as GameObject;
			clone.transform.parent = ObjectTweenManager.Ins.transform;
			clone.transform.localScale = Vector3.one;
			TweenArgs arg = new TweenArgs();
			arg.vFrom = from;
			arg.vTo = to;
			arg.duration = duration;
			// Only this first tween carries the finish callback, so the task ends when the initial
			// move ends; tweens added later through AddAction have no callback.
			arg.callback = OnFinishedDestroyTheTween;
			arg.template = template;
			AddAction(TweenType.MoveTo, arg);
		}
		
		/// <summary>
		/// Destroying the clone also removes its tweeners; the Lua callback fires afterwards, once
		/// per task.
		/// </summary>
		public override void Leave ()
		{
			if(clone!=null){
				Object.Destroy(clone);
			}
			
			actionList.Clear();
			
			if(luaCallBack!=0)
				LuaFunSet.FireUIEvent(new object[]{luaCallBack});
		}

		public override void AddAction (TweenType type, TweenArgs tArgs)
		{
			// AddTween returns null for a null clone, so nothing is recorded then.
			var action = ObjectTweenManager.instance.AddTween(clone, type, tArgs);
			if(action!=null)
				actionList.Add(action);
		}

		public override bool Update()
		{
			return running;
		}

		public void OnFinishedDestroyTheTween()  
		{   
			running = false;
		}
	}

	/// <summary>
	/// Same lifecycle as FlyTask, but the first tween scales the clone and no template is applied.
	/// </summary>
	public class ScaleTask : Task
	{
		private GameObject clone;
		public Vector3 from = Vector3.zero;
		public Vector3 to = Vector3.zero;
		public bool isEnableScale;
		public bool isEnableAlpha;
		public List<UITweener> actionList = new List<UITweener>();
		private bool running = true;
		
		public override void Enter ()
		{
            if (!ObjectTweenManager.Ins) return;

			clone = Object.Instantiate(go) as GameObject;
			clone.transform.parent = ObjectTweenManager.Ins.transform;
			clone.transform.localScale = Vector3.one;
			TweenArgs arg = new TweenArgs();
			arg.vFrom = from;
			arg.vTo = to;
			arg.duration = duration;
			arg.callback = OnFinishedDestroyTheTween;
			AddAction(TweenType.ScaleTo, arg);
		}
		
		public override void Leave ()
		{
			if(clone!=null){
				Object.Destroy(clone);
			}
			
			actionList.Clear();
			
			if(luaCallBack!=0)
				LuaFunSet.FireUIEvent(new object[]{luaCallBack});
		}
		
		public override void AddAction (TweenType type, TweenArgs tArgs)
		{
			var action = ObjectTweenManager.instance.AddTween(clone, type, tArgs);
			if(action!=null)
				actionList.Add(action);
		}
		
		public override bool Update()
		{
			return running;
		}
		
		public void OnFinishedDestroyTheTween()  
		{   
			running = false;
		}
	}

	/// <summary>
	/// Same lifecycle as FlyTask, fading the clone's alpha from from to to; both default to 1.
	/// </summary>
	public class AlphaTask : Task
	{
		private GameObject clone;
		public float from = 1.0f;
		public float to = 1.0f;
		public bool isEnableScale;
		public bool isEnableAlpha;
		public List<UITweener> actionList = new List<UITweener>();
		private bool running = true;
		
		public override void Enter ()
		{
            if (!ObjectTweenManager.Ins) return;

			clone = Object.Instantiate(go) as GameObject;
			clone.transform.parent = ObjectTweenManager.Ins.transform;
			clone.transform.localScale = Vector3.one;
			TweenArgs arg = new TweenArgs();
			arg.fFrom = from;
			arg.fTo = to;
			arg.duration = duration;
			arg.callback = OnFinishedDestroyTheTween;
			AddAction(TweenType.AlphaTo, arg);
		}
		
		public override void Leave ()
		{
			if(clone!=null){
				Object.Destroy(clone);
			}
			
			actionList.Clear();
			
			if(luaCallBack!=0)
				LuaFunSet.FireUIEvent(new object[]{luaCallBack});
		}
		
		public override void AddAction (TweenType type, TweenArgs tArgs)
		{
			var action = ObjectTweenManager.instance.AddTween(clone, type, tArgs);
			if(action!=null)
				actionList.Add(action);
		}
		
		public override bool Update()
		{
			return running;
		}
		
		public void OnFinishedDestroyTheTween()  
		{   
			running = false;
		}
	}
	
	
	/// <summary>
	/// Set whenever an object of this class is constructed; Ins and the static Play methods rely on
	/// it.
	/// </summary>
	public static ObjectTweenManager instance = null;
	public static ObjectTweenManager Ins
	{
		get
		{
			return instance;
		}
	}
	
	private ObjectTweenManager()
	{
		instance = this;
	}
	
	/// <summary>
	/// Requires a constructed manager, since instance is used without a check. template supplies a
	/// UITweener whose curve and duration replace the given duration.
	/// </summary>
	public static void PlayFly(GameObject go, Vector3 from, Vector3 to, float duration, double lua, int seqId, float delay, GameObject template)
	{
		instance.AddPlayFlyAction(go, from, to, duration, lua, seqId, delay, template);
	}
	public static void PlayFly(GameObject go, Vector3 from, Vector3 to, float duration, double lua, int seqId, float delay)
	{
		PlayFly(go, from, to, duration, lua, seqId, delay, null);
	}
	
	/// <summary>
	/// Converts from, a point seen by the main camera, into the NGUI camera's world space by way of
	/// screen coordinates, then sets z to 0; to is used as given. Returns without playing when
	/// either camera is missing.
	/// </summary>
	public static void PlaySceneFlyToUI(GameObject go, Vector3 from, Vector3 to, float duration, double lua, int seqId, float delay, GameObject template)
	{
		if(Camera.main == null)	return;
		var cam = NGUITools.FindCameraForLayer(LayersDefine.Ngui);
		if(cam == null) return;
		
		Vector3 pos = Camera.main.WorldToScreenPoint(from);
		Vector3 screenPos = cam.ScreenToWorldPoint(pos);
		screenPos.z = 0;
		PlayFly(go, screenPos, to, duration, lua, seqId, delay, template);
	}
	public static void PlaySceneFlyToUI(GameObject go, Vector3 from, Vector3 to, float duration, double lua, int seqId, float delay)
	{
		PlaySceneFlyToUI(go, from, to, duration, lua, seqId, delay, null);
	}
	
	/// <summary>
	/// Like PlaySceneFlyToUI, but also converts to, so both ends are scene points mapped onto the
	/// UI plane.
	/// </summary>
	public static void PlaySceneFlyToUI2(GameObject go, Vector3 from, Vector3 to, float duration, double lua, int seqId, float delay, GameObject template)
	{
		if(Camera.main == null)	return;
		var cam = NGUITools.FindCameraForLayer(LayersDefine.Ngui);
		if(cam == null) return;
		
		Vector3 pos = Camera.main.WorldToScreenPoint(from);
		Vector3 screenPos = cam.ScreenToWorldPoint(pos);
		screenPos.z = 0;
		pos = Camera.main.WorldToScreenPoint(to);
		Vector3 screenPos2 = cam.ScreenToWorldPoint(pos);
		screenPos2.z = 0;
		PlayFly(go, screenPos, screenPos2, duration, lua, seqId, delay, template);
	}
	
	public static void PlaySceneFlyToUI2(GameObject go, Vector3 from, Vector3 to, float duration, double lua, int seqId, float delay)
	{
		PlaySceneFlyToUI2(go,from,to,duration,lua,seqId,delay,null);
	}	
	
	public static void PlayScale(GameObject go, Vector3 from, Vector3 to, float duration, double lua, int seqId, float delay)
	{
		instance.AddPlayScaleAction(go, from, to, duration, lua, seqId,delay);
	}
	
	public static void PlayAlpha(GameObject go, float from, float to, float duration, double lua, int seqId, float delay)
	{
		instance.AddPlayAlphaAction(go, from, to, duration, lua, seqId, delay);
	}
	
	/// <summary>
	/// uit's UITweener, if any, becomes the template for the move.
	/// </summary>
	private void AddPlayFlyAction(GameObject go, Vector3 from, Vector3 to, float duration, double lua, int seqId, float delay, GameObject uit)
	{
		UITweener tm = null;

        if (uit != null)
        {
            tm = uit.GetComponent<UITweener>();
        }

        var count = task.Count;
		for(int i = count - 1; i >= 0; --i)
		{
			Task tempTask = task[i];
			// The first live task with the same seqId, searching newest first, gets an extra
			// MoveTo on its clone instead of a new task; go, delay and lua of this call are then
			// ignored. waitList is not searched, so a matching delayed task still leads to a
			// second task.
			if(seqId!=-1 && tempTask.seqId == seqId)
			{
				TweenArgs args = new TweenArgs();
				args.vFrom = from;
				args.vTo = to;
				args.duration = duration;
				args.template = tm;
				tempTask.AddAction(TweenType.MoveTo, args);
				return;
			}
		}
		
		FlyTask tTask = new FlyTask();
		tTask.go = go;
		tTask.from = from;
		tTask.to = to;
		tTask.duration = duration;
		tTask.luaCallBack = lua;
		tTask.delay = Time.time + delay;
		tTask.seqId = seqId;
		tTask.template = tm;
		
		// Zero or negative delay enters at once; otherwise Update enters it once Time.time reaches
		// delay.
		if(delay>0){
			waitList.Add(tTask);
		}else{
			tTask.Enter();
			task.Add(tTask);
		}
	}
	
	private void AddPlayScaleAction(GameObject go, Vector3 from, Vector3 to, float duration, double lua, int seqId, float delay)
	{
		var count = task.Count;
		for(int i = count - 1; i >= 0; --i)
		{
			Task tempTask = task[i];
			// Same seqId merge as AddPlayFlyAction, adding a ScaleTo whatever the matched task's
			// type.
			if(seqId!=-1 && tempTask.seqId == seqId)
			{
				TweenArgs args = new TweenArgs();
				args.vFrom = from;
				args.vTo = to;
				args.duration = duration;
				tempTask.AddAction(TweenType.ScaleTo, args);
				return;
			}
		}
		
		ScaleTask sTask = new ScaleTask();
		sTask.go = go;
		sTask.from = from;
		sTask.to = to;
		sTask.duration = duration;
		sTask.luaCallBack = lua;
		sTask.delay = Time.time + delay;
		sTask.seqId = seqId;
		
		if(delay>0){
			waitList.Add(sTask);
		}else{
			sTask.Enter();
			task.Add(sTask);
		}
	}

	private void AddPlayAlphaAction(GameObject go, float from, float to, float duration, double lua, int seqId, float delay)
	{
		var count = task.Count;
		for(int i = count - 1; i >= 0; --i)
		{
			Task tempTask = task[i];
			// Same merge rule, adding an AlphaTo to the matched task's clone.
			if(seqId!=-1 && tempTask.seqId == seqId)
			{
				TweenArgs args = new TweenArgs();
				args.fFrom = from;
				args.fTo = to;
				args.duration = duration;
				tempTask.AddAction(TweenType.AlphaTo, args);
				return;
			}
		}
		
		AlphaTask alTask = new AlphaTask();
		alTask.go = go;
		alTask.from = from;
		alTask.to = to;
		alTask.duration = duration;
		alTask.luaCallBack = lua;
		alTask.delay = Time.time + delay;
		alTask.seqId = seqId;
		
		if(delay>0){
			waitList.Add(alTask);
		}else{
			alTask.Enter();
			task.Add(alTask);
		}
	}
	
	//停止所有Task
	void Start()
	{
		// Clears both lists without calling Leave, so live clones are not destroyed here and no
		// Lua callbacks fire.
		scope.Listen("GameShutdown", delegate(object[] args) {
			waitList.Clear();
			task.Clear();
		});
	}
	
	// Update is called once per frame
	void Update () 
	{
		float time = Time.time;
		
		{
			// Loops run backwards so RemoveAt does not shift unvisited items; a task promoted here
			// is polled in the same frame.
			int t_waitList = waitList.Count;
			
			for(int i = t_waitList - 1; i >= 0; --i)
			{
				Task tempTask = waitList[i];
				if(time >= tempTask.delay)
				{
					tempTask.Enter();
					task.Add(tempTask);
					waitList.RemoveAt(i);
				}
			}
		}
		
		{
			int t_task = task.Count;	
			for(int i = t_task - 1; i >= 0; --i)
			{
				Task tempTask = task[i];
				if (!tempTask.Update())
				{
					tempTask.Leave();
					task.RemoveAt(i);
				}
			}
		}
	}

	/// <summary>
	/// When the object already has a tweener of the requested kind, including one copied from go by
	/// Instantiate, it is returned as is and args are not applied, callback included. Otherwise a
	/// new tweener is added and configured. A second MoveTo on the same clone therefore returns the
	/// first TweenPosition unchanged. Returns null for a null object or an unknown type.
	/// </summary>
	public UITweener AddTween(GameObject go, TweenType type, TweenArgs args)
	{
		if(go != null)
		{
			if(type == TweenType.MoveTo)
			{
				var tween = go.GetComponent<TweenPosition>();
				if(tween == null)
				{
					tween = go.AddComponent<TweenPosition>();
					tween.worldSpace = true;
					tween.from = args.vFrom;
					tween.to = args.vTo;
					tween.duration = args.duration;
					if(args.template != null)
					{
						// Template curve and duration override args.duration; e.g. a template
						// lasting 0.8 s makes a 2 s request run for 0.8 s.
						tween.animationCurve = args.template.animationCurve;
						tween.duration = args.template.duration;
					}
					
					if(args.callback !=null){
						// The lambda captures args, a struct copy, so the callback stays bound to
						// the task that supplied it.
						EventDelegate del = new EventDelegate(()=>{
							args.callback();
						});
						EventDelegate.Add(tween.onFinished, del);
					}
				}
				
				return tween;
			}
			
			if(type == TweenType.ScaleTo)
			{
				var tween =  go.GetComponent<TweenScale>();
				if(tween == null)
				{
					tween = go.AddComponent<TweenScale>();
					tween.from = args.vFrom;
					tween.to = args.vTo;
					tween.duration = args.duration;
					
					if(args.callback !=null){
						EventDelegate del = new EventDelegate(()=>{
							args.callback();
						});
						EventDelegate.Add(tween.onFinished, del);
					}
				}
				
				return tween;
			}
			
			if(type == TweenType.AlphaTo)
			{
				var tween =  go.GetComponent<TweenAlpha>();
				if(tween == null)
				{
					tween = go.AddComponent<TweenAlpha>();
					tween.from = args.fFrom;
					tween.to = args.fTo;
					tween.duration = args.duration;
					
					if(args.callback !=null){
						EventDelegate del = new EventDelegate(()=>{
							args.callback();
						});
						EventDelegate.Add(tween.onFinished, del);
					}
				}
				
				return tween;
			}
			
			Debug.LogWarning("clone Object is null");
		}
		
		return null;
	}
}

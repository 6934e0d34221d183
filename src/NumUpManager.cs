/*
 * Shows floating NGUI text popups: rising labels through PlayUpNum and fading, in-place labels
 * through PlayFadeNum. Each call becomes a Task that is either entered at once or kept in waitList
 * until its absolute start time. Update promotes due tasks into task, then polls every live task
 * and calls Leave, which destroys the popup, once the task's Update returns false. Popups are
 * clones of one lazily loaded prefab from getPrefab, parented under this manager, and a tween's
 * onFinished callback is what ends each task.
 */
using UnityEngine;
using System.Collections.Generic;

public class NumUpManager :  MonoBehaviour
{
	/// <summary>
	/// Cached popup prefab; getPrefab fills it on first use and never clears it.
	/// </summary>
	private GameObject template = null;

	/// <summary>
	/// Assigns the static instance whenever an object of this class is constructed, so Ins returns
	/// the most recently constructed one.
	/// </summary>
	private NumUpManager()
	{
		instance = this;
	}

	private static NumUpManager instance = null;
	public static NumUpManager Ins
	{
		get
		{
			return instance;
		}
	}

	//飘技能升级
	public List<Task> task = new List<Task>();
	/// <summary>
	/// Tasks whose start time has not yet come; Enter has not been called on them, so they own no
	/// GameObject yet.
	/// </summary>
	private List<Task> waitList = new List<Task>();

	public class Task
	{
		/// <summary>
		/// Absolute start time in Time.time seconds, set as the current time plus the requested
		/// delay, e.g. 3.0 + 0.5 = 3.5.
		/// </summary>
		public float delay;
		/// <summary>
		/// Duration in seconds given to the popup's tweens.
		/// </summary>
		public float timeLen;
		public string text = string.Empty;
		public Vector3 start = Vector3.zero;
		public Color color = Color.black;
		public int fontSize;

		/// <summary>
		/// Called once when the task becomes live; subclasses create and configure the popup here.
		/// </summary>
		public virtual void Enter()
		{
		}

		public virtual void Leave()
		{
		}

		/// <summary>
		/// Polled each frame while live; returning false makes the manager call Leave and drop the
		/// task.
		/// </summary>
		public virtual bool Update()
		{
			return false;
		}
	}

	public class SkillTask : Task
	{
		public float length;

		private GameObject go;
		private bool running = true;
		
		public override void Enter ()
		{
			var prefab = NumUpManager.Ins.getPrefab();
			if(prefab==null){
				return ;
			}
			go = Object.Instantiate(prefab) as GameObject;
			
			TweenPosition tween = go.GetComponent<TweenPosition>();
			if(tween != null)
			{
				tween.worldSpace = true;
				tween.from = start;
				// Rises straight up by length with z forced to 0; e.g. start (1, 2, 0) and length
				// 0.5 give a target of (1, 2.5, 0).
				Vector3 to = new Vector3(start.x, start.y + length, 0);
				tween.to = to;
				tween.duration = timeLen;
			}
			
			TweenAlpha talpha = go.GetComponent<TweenAlpha>();
			if(talpha != null)
			{
				talpha.duration = timeLen;
			}
			
			go.transform.parent = NumUpManager.Ins.gameObject.transform;
			go.transform.localScale = Vector3.one;

			UILabel lab = go.GetComponent<UILabel>();
			if(lab!=null){
				lab.text = text;
				lab.color = color;
				lab.fontSize = fontSize;
			}

			// Finishing is driven by the position tween, so the popup stays until that tween ends;
			// without one it goes at once.
			if(tween != null)
			{
				EventDelegate.Add(tween.onFinished, OnFinishedDestroyTheTween);
			}
			else
			{
				// With the empty fallback object from getPrefab there is no tween, so the task
				// ends on the next manager Update.
				running = false;
			}
		}

		public override void Leave ()
		{
			if(go!=null){
				Object.Destroy(go);
			}
		}
		
		public override bool Update ()
		{
			return running;
		}

		public void OnFinishedDestroyTheTween()  
		{   
			running = false;
		}
	}

	public class EquipTask : Task
	{
		public int seqId;
		
		private GameObject go;
		private bool running = true;

		/// <summary>
		/// Matches only a live task with the same seqId, so once its fade has finished a new popup
		/// is created instead of reusing it.
		/// </summary>
		public bool SameTask(int sid){
			return seqId==sid && running;
		}

		public override void Enter ()
		{
			var prefab = NumUpManager.Ins.getPrefab();
			if(prefab==null){
				return ;
			}
			go = Object.Instantiate(prefab) as GameObject;
			
			TweenPosition tween = go.GetComponent<TweenPosition>();
			if(tween != null)
			{
				// The position tween is disabled so the label stays where it is placed; this
				// task's lifetime follows the alpha tween instead.
				tween.enabled = false;
			}
			
			go.transform.parent = NumUpManager.Ins.gameObject.transform;
			go.transform.localScale = Vector3.one;
			go.transform.position = start;

			UILabel lab = go.GetComponent<UILabel>();
			if(lab!=null){
				lab.text = text;
				lab.color = color;
				lab.fontSize = fontSize;
				// Uses the font loaded by UIRes.LoadResource, which must have run beforehand for
				// this to be non-null.
				lab.trueTypeFont = Singleton<UIRes>.Ins.zongyiFont;
			}
			
			TweenAlpha talpha = go.GetComponent<TweenAlpha>();
			if(talpha != null)
			{
				talpha.duration = timeLen;
				EventDelegate.Add(talpha.onFinished, OnFinishedDestroyTheTween);
			}
		}

		public override void Leave ()
		{
			if(go!=null){
				Object.Destroy(go);
			}
		}

		/// <summary>
		/// Restarts the fade on the existing popup with the current text; requires that Enter has
		/// created go.
		/// </summary>
		public void replay(){
			UILabel lab = go.GetComponent<UILabel>();
			if(lab!=null){
				lab.text = text;
			}
			TweenAlpha talpha = go.GetComponent<TweenAlpha>();
			if(talpha != null)
			{
				talpha.ResetToBeginning();
				talpha.PlayForward();
			}
		}
		
		public override bool Update ()
		{
			return running;
		}
		
		public void OnFinishedDestroyTheTween()  
		{   
			running = false;
		}
	}

	/// <summary>
	/// Does nothing when no manager exists. The colour is opaque, since Color(r, g, b) sets alpha
	/// to 1.
	/// </summary>
	public static void PlayUpNum(float x, float y, float length, string text, float delay, float duration, int fontSize, float r, float g, float b)
	{
		if(instance)
		{
			Color col = new Color(r, g, b);
			
			instance.AddSkillLvUp( x,  y,  length,  text,  delay,  duration,  fontSize,  col);
		}
	}

	/// <summary>
	/// Same entry pattern as PlayUpNum; seqId lets repeated calls refresh one live popup rather
	/// than stacking new ones.
	/// </summary>
	public static void PlayFadeNum(float x, float y, string text, int seqId, float delay, float duration, int fontSize, float r, float g, float b)
	{
		if(instance)
		{
			Color col = new Color(r, g, b);
			
			instance.AddEquipUse( x,  y,  text, seqId,  delay,  duration,  fontSize,  col);
		}
	}
	
	private void AddSkillLvUp(float x, float y, float length, string text, float delay, float duration, int fontSize, Color color)
	{
		SkillTask st = new SkillTask();
		st.start = new Vector3(x,y,0);
		st.text = text;
		st.delay = Time.time + delay;
		st.length = length;
		st.color = color;
		st.timeLen = duration;
		st.fontSize = fontSize;

		// A delay of zero or less starts the popup immediately; a positive one defers Enter to
		// Update.
		if(delay>0){
			waitList.Add(st);
		}else{
			st.Enter();
			task.Add(st);
		}
	}

	private void AddEquipUse(float x, float y, string text, int seqId, float delay, float duration, int fontSize, Color color)
	{
		// Searches live tasks newest first; on a match only the text changes and the fade
		// restarts, while the new position, colour, size, duration and delay are ignored.
		var count = task.Count;
		for(var i=count-1;i>=0;--i){
			var tmp = task[i];
			if(tmp is EquipTask){
				var ts = tmp as EquipTask;
				if(ts.SameTask(seqId)){
					ts.text = text;
					ts.replay();
					return;
				}
			}
		}
		EquipTask st = new EquipTask();
		st.text = text;
		st.start = new Vector3(x,y,0);
		st.delay = Time.time + delay;
		st.seqId = seqId;
		st.color = color;
		st.timeLen = duration;
		st.fontSize = fontSize;
		
		if(delay>0){
			waitList.Add(st);
		}else{
			st.Enter();
			task.Add(st);
		}
	}

	void Update()
	{
		float time = Time.time;
		
		{
			// Both loops run backwards so RemoveAt does not skip the element that shifts into the
			// removed slot. Tasks promoted here are polled in the second loop of the same frame.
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
	/// Loads the prefab once; on failure it logs an error and caches an empty GameObject, so later
	/// calls neither retry nor return null.
	/// </summary>
	public GameObject getPrefab(){
		const string path = UIDefine.NUM_UP_PREFABE;
		if(template == null){
			template = ResourceMgr.Load(path) as GameObject;
			if(template == null){
				Debug.LogError(string.Format("Load Internal Prefab: {0} Fail!",path));
				template = new GameObject();
			}
		}
		return template;
	}
}

/*
 * Timed movement tasks on actors, which JumpMgr ticks with the frame delta and its shaded flag.
 * Update returns false once a task is done, so the caller can drop it. The base Init looks up the
 * actor's ActorControl. A task started while JumpMgr is shaded brings its actor to the front and
 * ignores shading from then on. DieFadeoutTask slides the body and ground pieces along y, JumpTask
 * bounces the body, and HitBackTask pushes the actor along the line from a source, snapped onto
 * the NavMesh.
 */
using UnityEngine;

public class HitEffectTask
{
	protected ActorControl moveActorCtrl;
	protected bool ignoreShaded = false;

	protected int _taskId;
	public int taskId
	{
		get { return _taskId; }
		set { _taskId = value; }
	}

	/// <summary>
	/// Fails for a null object or one without ActorControl; the Start methods here go on regardless
	/// of the result.
	/// </summary>
	protected bool Init(GameObject actorObject)
	{
		if (null == actorObject)
		{
			return false;
		}
		moveActorCtrl = actorObject.GetComponent<ActorControl>();
		if (null == moveActorCtrl)
		{
			return false;
		}

		if (JumpMgr.Ins.IsShaded())
		{
			ignoreShaded = true;
			ActorAttr attr = actorObject.GetComponent<ActorAttr>();
			if (null != attr)
			{
				SceneManager.Ins.BringFrontActor(attr.actorId);
			}
		}
		return true;
	}

	/// <summary>
	/// Matches only tasks whose Init found an ActorControl; DieFadeoutTask never calls Init, so it
	/// never matches.
	/// </summary>
	public bool IsSameMoveActor(GameObject actorObj)
	{
		if (null == actorObj || null == moveActorCtrl)
		{
			return false;
		}
		return actorObj == moveActorCtrl.gameObject;
	}

	public virtual bool Update(float dt, bool shaded)
	{
		return false;
	}
}

public class DieFadeoutTask : HitEffectTask
{
	GameObject body;
	GameObject ground;

	float timeLen;
	float timeCounter;

	float height;
	
	public void Start(GameObject go, float len, float h)
	{
		// Expects go to have a BODYROOT/BODY child; GROUND may be missing, in which case SetPos
		// skips it.
		body = go.transform.Find("BODYROOT/BODY").gameObject;
		ground = GameObjectHelper.FindDirectChildByName(go, "GROUND");
		
		timeLen = len;
		timeCounter = 0;
		
		height = h;
	}

	void SetPos(GameObject go)
	{
		if(go)
		{
			Vector3 pos = go.transform.localPosition;
			// y rises linearly from 0 to height; e.g. height 2, timeLen 1 and 0.25 s elapsed give
			// y = 0.5.
			pos.y = height * timeCounter / timeLen;
			go.transform.localPosition = pos;
		}
	}

	/// <summary>
	/// Ignores shading and ends once the time is used up.
	/// </summary>
	public override bool Update(float dt, bool shaded)
	{
		timeCounter += dt;
		if(timeCounter >= timeLen)
		{
			return false;
		}
		
		SetPos(body);
		SetPos(ground);
		
		return true;
	}
}

public class JumpTask : HitEffectTask
{
	GameObject target;
	GameObject jumpObject;

	float timeCounter;
	float timeLen = 1.0f;
	float height = 1.0f;

	public override bool Update(float dt, bool shaded)
	{
		// While shaded, an actor that was not brought to the front pauses: the clock stops while
		// its control is missing or frozen by show time.
		if(shaded && !ignoreShaded)
		{
			if(moveActorCtrl == null || moveActorCtrl.IsFrozenByShowTime())
			{
				return true;
			}
		}
		timeCounter += dt;
		if(timeCounter >= timeLen)
		{
			End ();
			return false;
		}
		
		if(jumpObject != null)
		{
			Vector3 pos = jumpObject.transform.localPosition;
			// The fourth root of sin flattens the arc near its top: t/T = 0.1 already gives about
			// 0.75·height, and t/T = 0.5 gives the full height.
			pos.y = Mathf.Pow(Mathf.Sin(timeCounter / timeLen * Mathf.PI), 0.25f) * height;
			jumpObject.transform.localPosition = pos;
		}
		
		return true;
		
	}

	public void Start(GameObject targetObj, float len, float h)
	{
		target = targetObj;
		Init(targetObj);

		jumpObject = targetObj.transform.Find("BODYROOT/BODY").gameObject;
		
		timeLen = len;
		timeCounter = 0;
		
		height = h;
		if(height < 0.1f){
			height = 0.1f;
		}

		if(timeLen < 0.001f){
			timeLen = 0.001f;	
		}
	}

	/// <summary>
	/// Retimes a running jump on the same target. If the body is already at or above h nothing
	/// changes. Otherwise the clock is moved to the rising-phase time at which the new curve
	/// reaches the current height, by inverting y = sin(πt/T)^0.25·h. Example: y 0.5 and h 1 give
	/// sin = 0.0625, so the clock becomes about 0.02·T.
	/// </summary>
	public bool Continue(GameObject targetObj, float len, float h)
	{
		if (target != targetObj)
			return false;
			
		float curY = jumpObject.transform.localPosition.y;
		if(curY >= h)
		{
			return true;
		}

		height = h;
		if(height < 0.1f){
			height = 0.1f;
		}
		timeLen = len;
		if(timeLen < 0.001f){
			timeLen = 0.001f;	
		}
	
		float sinValue = Mathf.Pow(curY/height, 4.0f);
		if(sinValue > 1f){
			sinValue = 1f;
		}else if(sinValue < -1f){
			sinValue = -1f;	
		}
		timeCounter = Mathf.Asin(sinValue) / Mathf.PI * timeLen;

		return true;
	}

	/// <summary>
	/// Returns the body to y = 0 when the jump ends.
	/// </summary>
	public void End()
	{
		if(jumpObject != null)
		{
			Vector3 pos = jumpObject.transform.localPosition;
			pos.y = 0;
			jumpObject.transform.localPosition = pos;
		}
	}
}

public class HitBackTask : HitEffectTask
{
	GameObject source;
	GameObject target;
	float timeLen;
	float initSpeed;
	float accelarateSpeed;

	float timeCounter;
	Vector3 startPosition;
	Vector3 direction;
	
	public void Start(GameObject _target, GameObject _source, float dir, 
		float _timeLen, float _initspeed, float _accSpeed)
	{
		Init(_target);
		source = _source;
		target = _target;
		timeLen = _timeLen;
		initSpeed = _initspeed;
		accelarateSpeed = _accSpeed;

		startPosition = target.transform.position;
		// Unit direction from source to target, scaled by dir, so a negative dir pulls toward the
		// source and its size multiplies the distance.
		direction = target.transform.position - source.transform.position;
		direction.Normalize();
		direction *= dir;
		timeCounter = 0f;
	}

	public override bool Update(float dt, bool shaded)
	{
		if (shaded && !ignoreShaded)
		{
			if (moveActorCtrl == null || moveActorCtrl.IsFrozenByShowTime())
			{
				return true;
			}
		}

		timeCounter += dt;
		if (target == null)
			return false;
		
		// Distance from the start is initSpeed·t + acc·t²/2; e.g. initSpeed 4, acc -4 and t 0.5
		// give 1.5.
		float offset = initSpeed * timeCounter + accelarateSpeed * timeCounter * timeCounter / 2;
		Vector3 pos = startPosition + direction * offset;

		NavMeshHit hit;
		// If no NavMesh point lies within 5 units, the actor stays where it is this frame.
		if(NavMesh.SamplePosition(pos, out hit, 5.0f, ~0))
		{
			target.transform.position = hit.position;
		}

		// The time check comes after the move, so the last frame's position is still applied.
		if(timeCounter >= timeLen)
		{
			return false;
		}

		return true;
	}
}

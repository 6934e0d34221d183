/*
 * Moves the source object toward a target over a fixed time. Each frame it covers the share of the
 * remaining gap that the remaining time calls for, then snaps onto the navigation mesh. It stops
 * short of the target by both agents' radii, or beyond the target when reversed. Start must run
 * before Update, which returns false once the move has finished or cannot run.
 */
using UnityEngine;

public class BlinkTask: HitEffectTask
{
	GameObject source;
	GameObject target;
	float timeLen;
	float timeCount;
	float radius;
	bool running;
	Vector3 forward;
	Vector3 position;

	public BlinkTask()
	{

	}
	public void Start(GameObject _source,GameObject _target,float _timeLen,bool reverse)
	{
		Init(_source);
		source = _source;
		target = _target;
		timeLen = _timeLen;
		timeCount = 0;
		running = true;
		if(source == null || target == null)
		{
			running = false;
			return;
		}
		
		// The stop distance is the sum of both agents' radii; a side without an ActorControl adds
		// nothing.
		radius = 0;
		if( moveActorCtrl != null )
		{
			radius += moveActorCtrl.agentRadius;
		}
		ActorControl targetCtrl = target.GetComponent<ActorControl>();
		if( targetCtrl != null )
		{
			radius += targetCtrl.agentRadius;
		}
		// Cached so that GetTargetPosition still has a point to aim at if the target is destroyed
		// mid-move.
		position = target.transform.position;

		// Fixed at start: the final placement uses this direction even if the target has moved
		// since.
		forward = (target.transform.position - source.transform.position).normalized;
		// A negated radius puts the stop point past the target along forward instead of in front
		// of it.
		if( reverse )
			radius = -radius;
	}
	
	protected Vector3 GetTargetPosition()
	{
		if( target == null )
			return position;
		return target.transform.position;
	}
	public override bool Update(float dt, bool shaded)
	{
		if (!running)
			return false;
		
		if (source == null)
			return false;
		
		// While shaded, the move makes no progress but the task stays alive by returning true.
		if (shaded && !ignoreShaded)
		{
			if (null == moveActorCtrl || moveActorCtrl.IsFrozenByShowTime())
				return true;
		}
		timeCount += dt;
		if( timeCount >= timeLen )
		{
			source.transform.position = GetTargetPosition() - forward * radius;
			return false;
		}
		Vector3 dir = ( GetTargetPosition() - source.transform.position).normalized;
		float dist = Vector3.Distance(GetTargetPosition(),source.transform.position) - radius;
		float timeLeft = timeLen - timeCount;
		// On the last frame before time runs out, the object jumps to the stop point instead of
		// taking a proportional step.
		if( timeLeft <= dt )
		{
			Vector3 stopPoint = GetTargetPosition() - forward * radius;
			NavMeshHit navhit; // NavMesh sample info
			if(NavMesh.SamplePosition(stopPoint, out navhit, 5, NavMesh.AllAreas))
			{
				source.transform.position = navhit.position;
			}
			return true;
		}
		// Covers dist in the remaining time: e.g. dist 4, dt 0.1, timeLeft 0.4 moves 1 unit this frame.
		// A failed sample leaves the position unchanged.
		Vector3 step = dir * dist * dt / timeLeft;		
		Vector3 newpos = source.transform.position + step;
		
		NavMeshHit hit; // NavMesh sample info
		if(NavMesh.SamplePosition(newpos, out hit, 5, NavMesh.AllAreas))
		{
			source.transform.position = hit.position;			
		}
		
		return true;
	}
}

/*
 * Per-effect motion tasks that the effect manager drives once per frame. The base class stores
 * caster, source, target, effect and an elapsed time. The fly task moves the effect from the
 * source toward a fixed or followed target. The fly-path task moves it through FlyPathNode points,
 * whose progress slices are sized by section length, and the line task keeps a LineRenderer's two
 * ends on source and target. The effect field must be assigned before Init, and each subclass Init
 * calls Update once so the effect is placed on the frame it is created.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityEffectTaskBase
{
	public GameObject effCaster;
	public GameObject source;
	protected GameObject target;
	public GameObject effect;

	protected float time;

	public EntityEffectTaskBase ()
	{
	}
	
	/// <summary>
	/// Base Init always succeeds and restarts the clock; subclasses call it before their own setup.
	/// </summary>
	public virtual bool Init (GameObject _caster, GameObject _source, GameObject _target)
	{
		effCaster = _caster;
		source = _source;
		target = _target;
		time = 0f;

		return true;
	}
	
	public virtual void Update ()
	{
	
	}

}

public class EntityFlyEffectTask : EntityEffectTaskBase
{
	Vector3 startPos;
	Vector3 targetPos;
	Transform transTarget;

	bool staticTarget;
	float timeLen;
	float parabolaHeight;
	bool keepLookForward;

	float v0, acc;

	public EntityFlyEffectTask () : base()
	{

	}
	
	public bool Init (GameObject caster, GameObject source, GameObject target, Vector3 targetPosition, bool _staticTarget,
	                  float _timeLen, float _parabolHeight, bool _keepLookForward, float _acc)
	{
		base.Init (caster, source, target);
		// Expects a non-null source; its position is captured once as the fixed start point.
		startPos = source.transform.position;
		if(null != target){
			transTarget = target.transform;
			targetPos = transTarget.position;
		}else{
			NavMeshHit hit;
			// Without a target object the requested point is snapped to the nearest NavMesh point
			// within 5 units, and the requested y is then added to that sampled height; if none is
			// found the point is used as given.
			if(NavMesh.SamplePosition(targetPosition, out hit, 5.0f, ~0)){
				targetPos = hit.position;
				targetPos.y += targetPosition.y;
			}else{
				targetPos = targetPosition;
			}
		}
		staticTarget = _staticTarget;
		effect.transform.LookAt (targetPos);

		timeLen = _timeLen;
		parabolaHeight = _parabolHeight;
		keepLookForward = _keepLookForward;

		// 4/π·atan maps any acceleration into the open range (-2, 2), and v0 = 1 - acc/2 makes
		// 0.5·acc + v0 equal 1, so progress reaches exactly 1 at t = 1. Example: _acc = 1 gives
		// acc = 1 and v0 = 0.5, so t = 0.5 gives progress 0.375; _acc = 0 gives linear motion.
		acc = 2 * Mathf.Atan(_acc) * 2 / Mathf.PI;
		v0 = 1 - 0.5f * acc;

		Update ();
		return true;
	}

	public override void Update ()
	{
		time += Time.deltaTime;
		// A followed target is re-read every frame, so the path bends toward a moving actor.
		if (!staticTarget && null != transTarget) {
			targetPos = transTarget.position;
		}
		// Clamping holds the effect at the target once timeLen has passed; nothing here ends the
		// task, which stays until removed.
		float t = Mathf.Clamp01 (time / timeLen);
		float lerpFact = 0.5f * acc * t * t + v0 * t ;
		Vector3 cur = Vector3.Lerp (startPos, targetPos, lerpFact);
		if (parabolaHeight > 0) {
			// pf runs from -1 to 1 over the flight, so the lift parabolaHeight·(1 - pf²) is zero
			// at both ends and full halfway; progress 0.25 gives pf = -0.5 and a lift of
			// 0.75·parabolaHeight.
			float pf = Mathf.Lerp(-1, 1, lerpFact);
			cur.y += parabolaHeight * (1-pf*pf);
		}
		if(keepLookForward){
			effect.transform.LookAt(cur);
		}
	    effect.transform.position = cur;
	}

}

/// <summary>
/// One point of a fly path, fixed or following an object, plus the slice [offset, offset +
/// duration] of overall progress in which the path runs from this node to the next.
/// </summary>
public class FlyPathNode
{
	GameObject targetObject;
	Vector3 targetPosition;

	float duration;
	float offset;
	float sectionLength;

	private FlyPathNode ()
	{
	}

	public static FlyPathNode CreateByActor (GameObject actor, string jointPointName)
	{
		if (null != actor) {
			FlyPathNode node = new FlyPathNode ();

			GameObject landingObj = actor;
			// Falls back to the actor itself when the joint name is empty or not found.
			if (jointPointName.Length > 0) {
				GameObject endObj = GameObjectHelper.FindChildByName (actor, jointPointName);
				if (endObj != null) {
					landingObj = endObj;
				}else{
				}
			}
			node.targetObject = landingObj;
			node.targetPosition = landingObj.transform.position;

			return node;
		}
		return null;
	}

	public float SectionLength{
		get{
			return sectionLength;
		}
		set{
			sectionLength = value;
		}
	}

	public static FlyPathNode CreateByPosition (Vector3 pos)
	{
		FlyPathNode node = new FlyPathNode ();
		node.targetPosition = pos;

		return node;
	}

	public void SetTimeline(float _offset, float _duration)
	{
		offset = _offset;
		duration = _duration;
	}

	public Vector3 GetPosition ()
	{
		// Object-backed nodes re-read and cache the object's position on each call, so paths
		// follow moving actors; once the object is destroyed the last cached position stays.
		if (null != targetObject) {
			targetPosition = targetObject.transform.position;
		}
		return targetPosition;
	}

	/// <summary>
	/// Converts overall progress into progress along this node's section: 0 before its offset,
	/// above 1 past its end. Example: offset 0.75, duration 0.25 and step 0.9 give 0.6.
	/// </summary>
	public float GetFactor(float step)
	{
		float e = step - offset;
		if(e <= 0){
			return 0f;
		}
		return (e / duration);
	}
}

public class EntityFlyPathEffectTask : EntityEffectTaskBase
{
	float timeLen;
	float parabolaHeight;
	bool keepLookForward;

	float v0, acc;

	List<FlyPathNode> pathNodes;

	FlyPathNode currentPathNode;
	FlyPathNode nextPathNode;
	int nextPathNodeId;

	Vector3 currentPosition = Vector3.zero;

	bool finished;

	public EntityFlyPathEffectTask () : base()
	{
	}

	public bool Init (GameObject caster, List<FlyPathNode> nodes,
	                  float _timeLen, float _parabolHeight, bool _keepLookForward, float _acc)
	{
		// At least two nodes are needed to form one section.
		if (null == nodes || nodes.Count < 2) {
			return false;
		}
		this.pathNodes = nodes;

		base.Init (caster, null, null);

		timeLen = _timeLen;
		parabolaHeight = _parabolHeight;
		keepLookForward = _keepLookForward;
		
		acc = 2 * Mathf.Atan(_acc) * 2 / Mathf.PI;
		v0 = 1 - 0.5f * acc;

		// Each node but the last gets the length to its successor, and its duration is that
		// length's share of the total. Example: sections of 3 and 1 give node 0 offset 0 and
		// duration 0.75, and node 1 offset 0.75 and duration 0.25; the last node gets no timeline.
		float totalLength = 0;
		for (int i = 0; i < nodes.Count - 1; ++i) {
			FlyPathNode fpn = pathNodes[i];
			FlyPathNode fpn2 = pathNodes [i + 1];
			fpn.SectionLength = (fpn2.GetPosition () - fpn.GetPosition()).magnitude;
			totalLength += fpn.SectionLength;
		}
		float offset = 0f;
		for (int i = 0; i < nodes.Count - 1; ++i) {
			FlyPathNode fpn = pathNodes[i];
			float duration = fpn.SectionLength / totalLength;
			fpn.SetTimeline(offset, duration);
			offset += duration;
		}
		currentPathNode = pathNodes [0];
		nextPathNode = pathNodes [1];
		nextPathNodeId = 1;

		finished = false;
		Update ();
		return true;
	}

	/// <summary>
	/// Replaces the rest of the path with a straight glide from the effect's present position to
	/// the last node, timed from zero over _timeLen, with no easing or arc.
	/// </summary>
	public void Finish(float _timeLen)
	{
		this.finished = true;
		this.timeLen = _timeLen;
		this.time = 0f;
		this.currentPathNode = FlyPathNode.CreateByPosition(this.currentPosition);
		nextPathNode = pathNodes [pathNodes.Count - 1];
		Update ();
	}

	public override void Update ()
	{
		if(null == currentPathNode && null == nextPathNode){
			return;
		}

		time += Time.deltaTime;

		float t = Mathf.Clamp01 (time / timeLen);

		if (!finished) {
			float lerpFact = 0.5f * acc * t * t + v0 * t ;
			float stepLen = currentPathNode.GetFactor (lerpFact);
			// Skips every section progress has already passed, but never past the final section,
			// so one large frame step can cross several nodes.
			while (stepLen >= 1f && nextPathNodeId < pathNodes.Count - 1) {
				currentPathNode = nextPathNode;
				nextPathNodeId ++;
				nextPathNode = pathNodes [nextPathNodeId];
				stepLen = currentPathNode.GetFactor (lerpFact);
			}
			// Progress at or beyond the end of the final section leaves the effect where it was
			// last placed.
			if (stepLen >= 1) {
				return;
			}
			currentPosition = Vector3.Lerp (currentPathNode.GetPosition(), nextPathNode.GetPosition(), stepLen);
			if (parabolaHeight > 0) {
				float pf = Mathf.Lerp (-1, 1, lerpFact);
				currentPosition.y += parabolaHeight * (1 - pf * pf);
			}
		}else{
			// The finishing glide is linear in time.
			currentPosition = Vector3.Lerp (currentPathNode.GetPosition(), nextPathNode.GetPosition(), t);
		}

		if(keepLookForward){
			effect.transform.LookAt(currentPosition);
		}
		effect.transform.position = currentPosition;
	}
	
}

public class EntityLineEffectTask : EntityEffectTaskBase
{
	LineRenderer line;
	Transform transSource;
	Transform transTarget;

	public EntityLineEffectTask () : base()
	{
	}
	
	/// <summary>
	/// Fails when there is no target or the effect has no LineRenderer, and the manager then
	/// destroys the effect; a source is expected to be present.
	/// </summary>
	public override bool Init (GameObject caster, GameObject _source, GameObject _target)
	{
		base.Init (caster, _source, _target);
		line = effect.GetComponent<LineRenderer> ();
		if (null == target || null == line) {
			return false;
		}
		transSource = source.transform;
		transTarget = target.transform;

		Update ();
		return true;
	}
	
	public override void Update ()
	{
		// Endpoint 0 tracks the source and endpoint 1 the target every frame.
		if (line != null && null != transSource && null != transTarget) {
			line.SetPosition (0, transSource.position);
			line.SetPosition (1, transTarget.position);
		}
	}
}

/*
 * Runs moving spell effects (fly, fly-along-path and line effects) by spawning a prefab, wrapping
 * it in an effect task and ticking every stored task each frame. The Play methods share
 * _initEffect to resolve attach children and to load and place the prefab. They keep the task only
 * when its Init succeeds, and destroy the instance otherwise. The shaded flag set through
 * SetShaded limits which tasks advance in Update. The BattleOver and GameShutdown events destroy
 * all effects and reset that flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityEffectManager : MonoBehaviourX
{
	private static EntityEffectManager instance;

	private bool shaded = false;

	/// <summary>
	/// Live tasks; each one owns its effect GameObject, which Remove and Clear destroy along with
	/// the entry.
	/// </summary>
	List<EntityEffectTaskBase> entityEffectTasks = new List<EntityEffectTaskBase> ();

	/// <summary>
	/// Registers itself as the shared instance when constructed, so Ins returns whichever instance
	/// was built last, or null before any.
	/// </summary>
	private EntityEffectManager ()
	{
		instance = this;
	}

	public static EntityEffectManager Ins {
		get {
			return instance;
		}
	}
	
	void Start ()
	{
		scope.Listen ("BattleOver", Clear);
		scope.Listen ("GameShutdown", Clear);
	}
	
	public void SetShaded (bool value)
	{
		shaded = value;
		// Turning shading off moves every task's effect back to the Default layer; turning it on
		// changes no layers here and only changes which tasks Update advances.
		if (shaded == false) {
			for (int i = 0, cnt = entityEffectTasks.Count; i < cnt; ++i) {
				EntityEffectTaskBase te = entityEffectTasks [i];
				if (null != te.effect) {
					GameObjectHelper.ChangeFxLayer (te.effect, LayersDefine.Default);
				}
			}
		}
	}
	
	public void Update ()
	{
		for (int i = 0, cnt = entityEffectTasks.Count; i < cnt; ++i) {
			EntityEffectTaskBase te = entityEffectTasks [i];
			// While shaded, only tasks whose source sits on the SpellFrontObject layer advance;
			// the rest hold their last position until shading ends.
			if (shaded) {
				if (null == te.source || te.source.layer != LayersDefine.SpellFrontObject) {
					continue;
				}
			}
			te.Update();
		}
	}

	public void SyncEffectsLayerWithCaster (GameObject caster)
	{
		for (int i = 0, cnt = entityEffectTasks.Count; i < cnt; ++i) {
			EntityEffectTaskBase te = entityEffectTasks [i];
			// Effects for which GameObjectHelper.IsContain(caster, effCaster) holds are moved onto
			// the caster's current layer.
			if (GameObjectHelper.IsContain (caster, te.effCaster)) {
				GameObjectHelper.ChangeFxLayer (te.effect, caster.layer);
			}
		}
	}

	/// <summary>
	/// Switches the first fly-path task showing this effect into its finishing glide over timeLen
	/// seconds; returns false for null, or when no fly-path task shows it, even if a plain fly task
	/// does.
	/// </summary>
	public bool FinishFlyPathEffect (GameObject effect, float timeLen)
	{
		if (null == effect) {
			return false;
		}
		for (int i = 0, cnt = entityEffectTasks.Count; i < cnt; ++i) {
			if (entityEffectTasks [i] is EntityFlyPathEffectTask && effect == entityEffectTasks [i].effect) {
				var task = entityEffectTasks [i] as EntityFlyPathEffectTask;
				task.Finish (timeLen);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Destroys the effect and drops only the first task using it; returning at once keeps the
	/// cached count from running past the shortened list.
	/// </summary>
	public bool Remove (GameObject effect)
	{
		if (null == effect) {
			return false;
		}
		for (int i = 0, cnt = entityEffectTasks.Count; i < cnt; ++i) {
			if (effect == entityEffectTasks [i].effect) {
				GameObject.Destroy (effect);
				entityEffectTasks.RemoveAt (i);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// srcObject and targetObject default to source and target, and become the named child when the
	/// point name finds one. A null source or target short-circuits before its point string is
	/// read, which lets PlayFlyPathEffect pass null for all four. Returns null when the resource
	/// fails to load or instantiate.
	/// </summary>
	private GameObject _initEffect (GameObject source, GameObject target, string sourcePoint, string targetPoint, string resource, float scale, out GameObject srcObject, out GameObject targetObject)
	{
		srcObject = source;
		targetObject = target;
		if (null != source && sourcePoint.Length > 0) {
			GameObject srcObj = GameObjectHelper.FindChildByName (source, sourcePoint);
			if (srcObj != null) {
				srcObject = srcObj;
			}else{
			}
		}
		if (null != target && targetPoint.Length > 0) {
			GameObject destObj = GameObjectHelper.FindChildByName (target, targetPoint);
			if (destObj != null) {
				targetObject = destObj;
			}else{
			}
		}
		
		GameObject prefab = ResourceMgr.Load (resource) as GameObject;
		if (prefab == null) {
			return null;
		}
		
		GameObject effect = GameObject.Instantiate (prefab) as GameObject;
		if (effect == null) {
			return null;
		}
		effect.tag = "EffectObject";
		// Effects are parented under the SpellManager object, not under the source, so they keep
		// their world placement while the caster moves.
		effect.transform.parent = SpellManager.Ins.gameObject.transform;
		effect.transform.localScale = new Vector3 (scale, scale, scale);

		// With no source object the effect keeps the prefab's own position and layer until its
		// task moves it.
		if (null != srcObject) {
			effect.transform.position = srcObject.transform.position;
			GameObjectHelper.ChangeFxLayer (effect, srcObject.layer);
		}
		effect.SetActive (true);

		return effect;
	}

	public GameObject PlayFlyEffect (GameObject caster, 
	                                 GameObject source, GameObject target, Vector3 targetPosition, 
	                                 string resource, 
	                                 string sourcePoint, 
	                                 string targetPoint, 
	                                 float timeLen, float parabolaHeight, bool keepLookForward, float acceleration, float scale)
	{
		// Only a target carrying ActorControl is followed each frame; a null target or one without
		// it is treated as static, and its position is read once at Init.
		bool staticTarget = (null == target || null == target.GetComponent<ActorControl> ());
		GameObject srcObject, targetObject;
		GameObject effect = _initEffect (source, target, sourcePoint, targetPoint, resource, scale, out srcObject, out targetObject);
		if (null == effect) {
			return null;
		}

		EntityFlyEffectTask task = new EntityFlyEffectTask ();
		task.effect = effect;
		if (task.Init (caster, srcObject, targetObject, targetPosition, staticTarget, timeLen, parabolaHeight, keepLookForward, acceleration)) {
			entityEffectTasks.Add (task);
			return effect;
		}
		GameObject.Destroy (effect);
		return null;
	}

	public GameObject PlayFlyPathEffect (GameObject caster, 
	                                     List<FlyPathNode> nodes, 
	                                     string resource, 
	                                     float timeLen, float parabolaHeight, bool keepLookForward, float acceleration, float scale)
	{
		GameObject srcObject, targetObject;
		// With no source or target, the path nodes alone decide where the effect goes.
		GameObject effect = _initEffect (null, null, null, null, resource, scale, out srcObject, out targetObject);
		if (null == effect) {
			return null;
		}
		
		EntityFlyPathEffectTask task = new EntityFlyPathEffectTask ();
		task.effect = effect;
		if (task.Init (caster, nodes, timeLen, parabolaHeight, keepLookForward, acceleration)) {
			entityEffectTasks.Add (task);
			return effect;
		}
		GameObject.Destroy (effect);
		return null;
	}
	
	public GameObject PlayLineffect (GameObject caster, GameObject source, GameObject target, 
	                                 string resource,
	                                 string sourcePoint, string targetPoint,
	                                 float scale)
	{
		GameObject srcObject, targetObject;
		GameObject effect = _initEffect (source, target, sourcePoint, targetPoint, resource, scale, out srcObject, out targetObject);
		if (null == effect) {
			return null;
		}
		
		EntityEffectTaskBase task = new EntityLineEffectTask ();
		task.effect = effect;
		if (task.Init (caster, srcObject, targetObject)) {
			entityEffectTasks.Add (task);
			return effect;
		}
		GameObject.Destroy (effect);
		return null;
	}

	/// <summary>
	/// Handler for both battle end and shutdown; destroys each task's effect and resets shading so
	/// the next battle starts unshaded.
	/// </summary>
	void Clear (params object[] args)
	{
		for (int i = 0, cnt = entityEffectTasks.Count; i < cnt; ++i) {
			if(null != entityEffectTasks[i].effect){
				GameObject.Destroy (entityEffectTasks[i].effect);
			}
		}
		entityEffectTasks.Clear ();
		shaded = false;
	}
}

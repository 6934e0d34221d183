/*
 * Spawns one-shot effect prefabs on an actor or one of its named children. Every spawned instance
 * is kept in a list so Remove and the battle-end and shutdown events can destroy it. PlayFx loads
 * the prefab, may skip it under load, picks a layer, then parents and places it by attach type. It
 * then applies scale and playback speed before activating it. SetShaded(false) moves live effects
 * back to the Default layer.
 */
using UnityEngine;
using System.Collections.Generic;

public class FxManager : MonoBehaviourX
{
	/// <summary>
	/// Load-shedding thresholds read by PlayFx.
	/// </summary>
	public static int MaxFxSize = 50;
	public static int MiniFpsSize = 20;

	private static FxManager instance;

	List<GameObject> fxObjects = new List<GameObject> ();

	private FxManager ()
	{
		instance = this;
	}
	
	public static FxManager Ins {
		get {
			return instance;
		}
	}

	void Start ()
	{
		scope.Listen ("BattleOver", Clear);
		scope.Listen ("GameShutdown", Clear);
	}

	public void SetShaded (bool shaded)
	{
		if (shaded == false) {
			for (int i = fxObjects.Count - 1; i >= 0; --i) {
				GameObject go = fxObjects [i];
				// Entries already destroyed elsewhere are skipped by the null check.
				if (null != go) {
					GameObjectHelper.ChangeFxLayer (go, LayersDefine.Default);
				}
			}
		}
	}

	public bool Remove (GameObject effect)
	{
		if (null == effect) {
			return false;
		}
		for (int i = fxObjects.Count - 1; i >= 0; --i) {
			GameObject fxObj = fxObjects [i];
			if (effect == fxObj) {
				GameObject.Destroy (fxObj);
				fxObjects.RemoveAt (i);
				
				return true;
			}
		}
		return false;
	}

	public GameObject PlayFx (GameObject caster, GameObject targetObject, string resource,
                              string attachPoint, int attachType, float mixedFxScale, float bodyScale, bool useScale, float externalScale,
                              float spdFactor, GameObject lookAt = null)
	{	
		// Returns null without spawning for a missing target, an empty resource name or a resource
		// that fails to load.
		if (null == targetObject) {
			Debug.LogWarning ("null for PlayFx");
			return null;
		}
		if (resource.Length == 0) {
			Debug.LogError ("resource is empty for PlayFx");
			return null;
		}

		GameObject prefab = ResourceMgr.Load (resource) as GameObject;
		if (prefab == null) {
			Debug.LogWarning ("FX Resource:" + resource + " NOT EXIST! (to " + targetObject.name + ")");
			return null;
		}

		// Under load (fps below MiniFpsSize and more than MaxFxSize live effects), only prefabs
		// still tagged Untagged are dropped; tagged prefabs always play. Effects destroyed
		// elsewhere leave the list first.
		fxObjects.RemoveAll (fx => fx == null);
		if (GameManager.fps < (ulong)MiniFpsSize && 
		    fxObjects.Count > MaxFxSize && prefab.tag == "Untagged") {
			return null;
		}

		GameObject joint = targetObject;
		if (attachPoint.Length > 0) {
			GameObject attachObj = GameObjectHelper.FindChildByName (targetObject, attachPoint);
			if (attachObj != null) {
				joint = attachObj;
			}
		}

		GameObject fxRes = GameObject.Instantiate (prefab) as GameObject;

		fxRes.tag = "EffectObject";
		// A target on a non-Default layer passes its layer on; otherwise the caster's layer is
		// used when there is a caster, and with neither the prefab keeps its own layer.
		if (targetObject.layer != LayersDefine.Default) {
		
			GameObjectHelper.ChangeFxLayer (fxRes, targetObject.layer);
		} else if (null != caster) {
			GameObjectHelper.ChangeFxLayer (fxRes, caster.layer);
		}
	
		// parent 及坐标的构建
		if (attachType == SpellEffectAttachType.SEAT_BODY) {
			// SEAT_BODY effects ride on the joint at its exact pose; other types are placed once
			// at the joint's world pose under the SpellManager object and stay there.
			fxRes.transform.parent = joint.transform;
			fxRes.transform.localPosition = Vector3.zero;
			fxRes.transform.localRotation = Quaternion.identity;
		} else {
			fxRes.transform.parent = SpellManager.Ins.gameObject.transform;
			fxRes.transform.position = joint.transform.position;
			fxRes.transform.rotation = joint.transform.rotation;
		}

		if (lookAt != null) {
			fxRes.transform.LookAt (lookAt.transform);
		}

		// scale 的处理
		float scale = useScale ? (mixedFxScale * externalScale) : (bodyScale * externalScale);

		// Example: useScale true, mixedFxScale 1.5 and externalScale 2 give a scale of 3; with
		// useScale false bodyScale takes mixedFxScale's place.
		GameObjectHelper.SetParticleScale (fxRes, scale);

		// Types other than SEAT_BODY are not under the joint and use scale as local scale directly. SEAT_BODY
		// divides by the joint's x scale so the world size equals scale, e.g. scale 2 on a joint
		// scaled 4 gives 0.5.
		if (attachType != SpellEffectAttachType.SEAT_BODY) {
			fxRes.transform.localScale = new Vector3 (scale, scale, scale);
		} else {
			float joint_scale = joint.transform.lossyScale.x;
			float local_scale = scale / joint_scale;
			fxRes.transform.localScale = new Vector3 (local_scale, local_scale, local_scale);
		}
		
		// spdFactor 的处理
		if (spdFactor != 1f) {
			// A factor of exactly 1 leaves animators and particles at their default speed.
			SetAnimatorObjectSpd (fxRes, spdFactor);
			GameObjectHelper.SetParticleSpeed (fxRes, spdFactor);
		}

		fxRes.SetActive (true);

		fxObjects.Add (fxRes);


		return fxRes;
	}

	/// <summary>
	/// Destroys every tracked effect still alive and empties the list.
	/// </summary>
	void Clear (params object[] args)
	{
		for (int i = fxObjects.Count - 1; i >= 0; --i) {
			GameObject fxObj = fxObjects [i];
			if (null != fxObj) {
				GameObject.Destroy (fxObj);
			}
		}
		fxObjects.Clear ();
	}

	/// <summary>
	/// Sets the speed of the Animator on obj and, recursively, on every descendant.
	/// </summary>
	static void SetAnimatorObjectSpd (GameObject obj, float spdFactor)
	{
		Animator objAnimator = obj.GetComponent<Animator> ();
		if (objAnimator != null) {
			objAnimator.speed = 1f * spdFactor;
		}

		int childCount = obj.transform.childCount;
		for (int i = 0; i < childCount; i++) {
			SetAnimatorObjectSpd (obj.transform.GetChild (i).gameObject, spdFactor);
		}
	}
}

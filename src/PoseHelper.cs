/*
 * Static entry points that drive an actor's Animator by actor id, looked up through ActorManager.
 * Entering and leaving the dazed state changes a counter on ActorControl and sets the "dazed" bool
 * from it, and Idle resets speed. Play is the shared path that cross-fades to a state or plays it
 * from the start, sets the animator speed to spdFactor and bumps the actor's pose sequence. Hurt
 * requests are dropped while the actor walks or its current or next base-layer state has the
 * IgnoreHurt tag, unless forceHurt is set.
 */
using UnityEngine;

public class PoseHelper : MonoBehaviour {
    const string cHurtStateName = "hurt";
    /// <summary>
    /// Hashed once so it can be compared directly with a state's tagHash.
    /// </summary>
    static int sIgnoreHurtTag = Animator.StringToHash("IgnoreHurt");

    #region dazed
    /// <summary>
    /// 眩晕姿势
    /// </summary>
    /// <param name="actorId"></param>
    public static void EnterDazed(int actorId)
    {
		GameObject obj = ActorManager.Ins.GetActor (actorId);
        if (null == obj)
        {
			Debug.LogWarning ("null for EnterDazed");
            return;
        }

        ActorControl actorCtrl = obj.GetComponent<ActorControl>();
        Animator animator = actorCtrl.GetAnimator();
        if (null == animator)
        {
            return;
        }
        //增加眩晕状态
        int dazedCount = actorCtrl.AddDazedState();
        // The count lets stuns overlap: two enters and one leave leave a count of 1, so the actor
        // stays dazed.
        bool dazed = (dazedCount > 0);
        //设置动画状态
        animator.SetBool("dazed", dazedCount > 0);
        //设置姿势
        if (dazed)
		{
			Play(obj, "dazed", "EnterDazed");
        }
    }
    /// <summary>
    /// 取消眩晕姿势
    /// </summary>
    /// <param name="actorId"></param>
    public static void LeaveDazed(int actorId)
    {
		GameObject obj = ActorManager.Ins.GetActor (actorId);
        if (null == obj)
        {
			Debug.LogWarning ("null for LeaveDazed");
            return;
        }

        ActorControl actorCtrl = obj.GetComponent<ActorControl>();
        Animator animator = actorCtrl.GetAnimator();
        if (null == animator)
        {
            return;
        }
        //减弱眩晕状态
        int dazedCount = actorCtrl.DecDazedState();
        bool dazed = (dazedCount > 0);
        //设置动画状态
        animator.SetBool("dazed", dazedCount > 0);
        //设置姿势
        if (dazed)
        {
			Play(obj, "dazed", "LeaveDazed");
        }
    }
    #endregion
//	站立姿势
	public static void Idle(int actorId, string reason){

		GameObject go = ActorManager.Ins.GetActor (actorId);
		if (null == go) {
			Debug.LogWarning ("null for Idle");
			return;
		}

		Animator animator = GetAnimator(go);
		if (null == animator){
			return;  
		}

		// Undoes any spdFactor applied by Play and sets the "speed" parameter to 0.
		animator.speed = 1;
		animator.SetInteger("speed", 0);
	}

//	死亡姿势
	public static void Die(int actorId, string reason){
		GameObject go = ActorManager.Ins.GetActor (actorId);
		if (null == go) {
			Debug.LogWarning ("null for Die");
			return;
		}

		// Random.value picks die1 or die2 with roughly even odds, and the hurt filter in Play does
		// not apply to these names.
		Play(go, Random.value < 0.5f ? "die1" : "die2", reason);
	}
		
	private static bool NeedIgnoreHurtPose(Animator animator) {
		// 死亡或眩晕状态的角色不受受击动作影响
		if (animator.GetCurrentAnimatorStateInfo(0).tagHash == sIgnoreHurtTag) {
			return true;
		}

		// During a transition the next state is checked too, so a hurt that arrives as a tagged
		// state begins is still ignored.
		if (animator.IsInTransition(0)) {
			if (animator.GetNextAnimatorStateInfo(0).tagHash == sIgnoreHurtTag) {
				return true;
			}
		}

		return false;
	}
    
	//播放姿势
	public static bool Play(GameObject obj, string name, string reason, bool crossFade=true, float spdFactor=1.0f, bool forceHurt=false){
		if (null == obj) {
			Debug.LogWarning ("null for Play");
			return false;
		}

		ActorControl actor = obj.GetComponent<ActorControl>();
		if (actor == null) {
			return false;
		}

		Animator animator = actor.GetAnimator();
		if (null == animator) {
			return false;
		}

		// Only the exact name "hurt" is filtered.
		if (!forceHurt && cHurtStateName.Equals (name)) {
			if (actor.IsWalking () || NeedIgnoreHurtPose (animator)) {
				return false;
			}
		}

		animator.speed = spdFactor;
		if (crossFade) {
			// With layer -1 the state is looked up by name, and 0.1 is the normalized fade length;
			// the non-fade branch restarts the state at normalized time 0.
			animator.CrossFade (name, 0.1f, -1);
		} else {
			animator.Play (name, -1, 0);
		}
        // The sequence grows only when a pose is actually started.
        actor.IncreasePoseSequence();
		return true;
	}

    //获取Animator
    private static Animator GetAnimator(GameObject obj)
    {
        ActorControl actor = obj.GetComponent<ActorControl>();
        if (actor != null)
        {
            return actor.GetAnimator();
        }
        return null;
    }
}

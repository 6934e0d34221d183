/*
 * Gives static entry points that turn actor ids into GameObjects through ActorManager and forward
 * spell visuals, movement, poses and sounds to JumpMgr, EntityEffectManager, FxManager,
 * LootDropMgr, PoseHelper and AudioControl. When a required actor is missing, methods return a
 * sentinel (0, null, false or -1), most of them after logging a warning. PlayPose and ResetIdle
 * are linked by the pose sequence number that PlayPose returns.
 */
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;


public static class SpellAction
{
    /// <summary>
    /// Time.time of the last born sound played, shared by every caller to throttle PlayBornSound.
    /// </summary>
    static float sLastBornSoundTick = 0;

    /// <summary>
    /// Returns 0 when either actor is missing, otherwise whatever PlayBlink returns.
    /// </summary>
    public static int Blink(int sourceId, int targetId, float timeLen, bool reverse)
    {
        GameObject source = ActorManager.Ins.GetActor(sourceId);
        GameObject target = ActorManager.Ins.GetActor(targetId);
        if (null == source || null == target)
        {
            return 0;
        }

        return JumpMgr.Ins.PlayBlink(source, target, timeLen, reverse);
    }

    public static bool RemoveHitEffectTask(int taskId)
    {
        return JumpMgr.Ins.RemoveTask(taskId);
    }

    /// <summary>
    /// Only the source and target must exist; a missing caster is passed on as null. Vector3.zero
    /// fills the position slot because a target actor is given.
    /// </summary>
    public static GameObject PlayFly(int casterId, int sourceId, string sourcePoint, int targetId, string targetPoint, string resource, float timeLen, float parabolaHeight, bool keepLookForward, float acceleration, float scale)
    {
        GameObject source = ActorManager.Ins.GetActor(sourceId);
        GameObject target = ActorManager.Ins.GetActor(targetId);
        if (null == source || null == target)
        {
            Debug.LogWarning("null for PlayFly");
            return null;
        }

        GameObject caster = ActorManager.Ins.GetActor(casterId);
        return EntityEffectManager.Ins.PlayFlyEffect(caster, source, target, Vector3.zero, resource, sourcePoint, targetPoint, timeLen, parabolaHeight, keepLookForward, acceleration, scale);
    }

    /// <summary>
    /// Flies to a fixed world position: the target actor is null and the target point is empty.
    /// </summary>
    public static GameObject PlayFlyToPos(int casterId, int sourceId, string sourcePoint, float x, float y, float z, string resource, float timeLen, float parabolaHeight, bool keepLookForward, float acceleration, float scale)
    {
        GameObject source = ActorManager.Ins.GetActor(sourceId);
        if (null == source)
        {
            Debug.LogWarning("null for PlayFly");
            return null;
        }
        GameObject caster = ActorManager.Ins.GetActor(casterId);
        return EntityEffectManager.Ins.PlayFlyEffect(caster, source, null, new Vector3(x, y, z), resource, sourcePoint, string.Empty, timeLen, parabolaHeight, keepLookForward, acceleration, scale);
    }

    /// <summary>
    /// nodesConfig is a 1-based Lua array of node tables. A two-entry node {actorId, attachPoint}
    /// attaches to an actor and is dropped if the actor is missing; a three-entry node {x, y, z} is
    /// a fixed position; any other size is skipped. For example, {{12, "hit"}, {1, 2, 3}} yields
    /// one actor node and one position node.
    /// </summary>
    public static GameObject PlayFlyPath(int casterId, LuaTable nodesConfig, string resource, float timeLen, float parabolaHeight, bool keepLookForward, float acceleration, float scale)
    {
        GameObject caster = ActorManager.Ins.GetActor(casterId);
        List<FlyPathNode> nodes = new List<FlyPathNode>();

        for (int i = 1; i <= nodesConfig.Values.Count; i++)
        {
            LuaTable nodeConfig = nodesConfig[i] as LuaTable;
            int size = nodeConfig.Values.Count;
            if (size == 2)
            {
                // Lua numbers arrive as double, so they are unboxed as double before narrowing.
                int actorId = (int)(double)nodeConfig[1];
                GameObject actor = ActorManager.Ins.GetActor(actorId);
                if (null != actor)
                {
                    nodes.Add(FlyPathNode.CreateByActor(actor, nodeConfig[2] as string));
                }
            }
            else if (size == 3)
            {
                nodes.Add(FlyPathNode.CreateByPosition(new Vector3((float)(double)nodeConfig[1], (float)(double)nodeConfig[2], (float)(double)nodeConfig[3])));
            }
        }

        return EntityEffectManager.Ins.PlayFlyPathEffect(caster, nodes, resource, timeLen, parabolaHeight, keepLookForward, acceleration, scale);
    }

    public static GameObject PlayLine(int casterId, int sourceId, string sourcePoint, int targetId, string targetPoint, string resource, float scale)
    {
        GameObject source = ActorManager.Ins.GetActor(sourceId);
        GameObject target = ActorManager.Ins.GetActor(targetId);
        if (null == source || null == target)
        {
            Debug.LogWarning("null for PlayLine");
            return null;
        }
        GameObject caster = ActorManager.Ins.GetActor(casterId);
        return EntityEffectManager.Ins.PlayLineffect(caster, source, target, resource, sourcePoint, targetPoint, scale);
    }

    public static bool FinishFlyPath(GameObject effect, float timeLen)
    {
        if (null == effect)
        {
            Debug.LogWarning("null for FinishFlyPath");
            return false;
        }

        return EntityEffectManager.Ins.FinishFlyPathEffect(effect, timeLen);
    }

    public static bool RemoveEntityEffect(GameObject effect)
    {
        if (null == effect)
        {
            Debug.LogWarning("null for RemoveEntityEffect");
            return false;
        }

        return EntityEffectManager.Ins.Remove(effect);
    }

    /// <summary>
    /// Only the target is required; a lookAtId of 0 means no look-at object, and the caster may be
    /// null.
    /// </summary>
    public static GameObject PlayFx(int casterId, int targetObjectId, string resource, string attachPoint, int attachType, float mixedFxScale, float bodyScale, bool useScale, float externalScale, float spdFactor, int lookAtId)
    {
        GameObject target = ActorManager.Ins.GetActor(targetObjectId);
        GameObject caster = ActorManager.Ins.GetActor(casterId);
        GameObject lookAtObj = null;
        if(lookAtId != 0)
            lookAtObj = ActorManager.Ins.GetActor(lookAtId);

        if (null == target)
        {
            GameLog.Warning(string.Format("PlayFx: {0} targetObjId or dummy is invalid!", resource));
            return null;
        }

        return FxManager.Ins.PlayFx(caster, target, resource, attachPoint, attachType, mixedFxScale, bodyScale, useScale, externalScale, spdFactor, lookAtObj);
    }

    public static bool RemoveFx(GameObject effect)
    {
        if (null == effect)
        {
            return false;
        }

        return FxManager.Ins.Remove(effect);
    }

    public static int Jump(int sourceId, float timeLen, float height)
    {
        GameObject source = ActorManager.Ins.GetActor(sourceId);
        if (null == source)
        {
            Debug.LogWarning("null for Jump");
            return 0;
        }

        return JumpMgr.Ins.PlayJump(source, timeLen, height);
    }

    public static int DieFadeout(int sourceId, float timeLen, float height)
    {
        GameObject source = ActorManager.Ins.GetActor(sourceId);
        if (null == source)
        {
            Debug.LogWarning("null for DieFadeout");
            return 0;
        }

        return JumpMgr.Ins.PlayDieFadeout(source, timeLen, height);
    }


    /// <summary>
    /// Both actors must exist before JumpMgr receives the push direction and speed values.
    /// </summary>
    public static int HitBack(int targetId, int sourceId, float dir, float timeLen, float initSpeed, float accelarateSpeed)
    {
        GameObject target = ActorManager.Ins.GetActor(targetId);
        GameObject source = ActorManager.Ins.GetActor(sourceId);

        if (null == source || null == target)
        {
            Debug.LogWarning("null for HitBack");
            return 0;
        }

        return JumpMgr.Ins.PlayHitback(target, source, dir, timeLen, initSpeed, accelarateSpeed);
    }

    public static void LootDrop(string itemAtlas, string itemSpriteName, bool isDNA, string bgSpriteName, float stayPending, int killerId, int sourceId, string sourcePoint, string resource, string fx)
    {
        GameObject source = ActorManager.Ins.GetActor(sourceId);
        if (null == source)
        {
            Debug.LogWarning(string.Format("source[{0}] null for LootDrop", sourceId));
            return;
        }
        // A killerId of 0 or less means no killer object.
        GameObject killer = killerId > 0 ? ActorManager.Ins.GetActor(killerId) : null;
        LootDropMgr.Ins.DropLoot(itemAtlas, itemSpriteName, isDNA, bgSpriteName, stayPending, killer, source, sourcePoint, resource, fx);
    }

    /// <summary>
    /// Returns the actor's pose sequence read after the pose starts, or -1 when the actor or its
    /// ActorControl is missing; a positive rotateToTarget is an actor id to turn toward without
    /// forcing body rotation.
    /// </summary>
    public static int PlayPose(int sourceId, string aniName, bool crossFade, int rotateToTarget, float spdFactor, bool forceHurt)
    {
        var sourceObj = ActorManager.Ins.GetActor(sourceId);
        if (null == sourceObj)
        {
            Debug.LogWarning("null for PlayPose");
            return -1;
        }

        PoseHelper.Play(sourceObj, aniName, "PlayPose", crossFade, spdFactor, forceHurt);

        if (rotateToTarget > 0)
        {
            LookAt(sourceId, rotateToTarget, false);
        }

        var actorControl = sourceObj.GetComponent<ActorControl>();
        if (null != actorControl)
        {
            return actorControl.GetPoseSequence();
        }
        return -1;
    }

    public static void LookAt(int sourceId, int targetId, bool forceRotationBody)
    {
        GameObject source = ActorManager.Ins.GetActor(sourceId);
        GameObject target = ActorManager.Ins.GetActor(targetId);
        if (null == source)
        {
            Debug.LogWarning("null for LookAt source");
            return;
        }

        if (null == target)
        {
            Debug.LogWarning("null for LookAt target");
            return;
        }

        // Facing oneself is skipped before any rotation is requested.
        if (source == target)
        {
            return;
        }

        var actorControl = source.GetComponent<ActorControl>();
        if (actorControl)
        {
            actorControl.LookAtTarget(target, forceRotationBody);
        }
    }

    /// <summary>
    /// Plays the crossfaded "fidle" pose at speed 1 only when the actor's pose sequence is still no
    /// greater than the value the spell recorded from PlayPose; if PlayPose returned 5 and the
    /// sequence now reads 6, 6 &lt;= 5 fails and the current pose is left alone.
    /// </summary>
    public static bool ResetIdle(int actorId, int spellPoseSequence)
    {
        var actorObj = ActorManager.Ins.GetActor(actorId);
        if (null == actorObj)
        {
            Debug.LogWarning("null for ResetIdle");
            return false;
        }

        var actorControl = actorObj.GetComponent<ActorControl>();
        if (null != actorControl)
        {
            if (actorControl.GetPoseSequence() <= spellPoseSequence)
            {
                PoseHelper.Play(actorObj, "fidle", "Spell Reset", true, 1, false);
                return true;
            }
        }

        return false;
    }

    public static void PlaySound(string sound)
    {
        AudioControl.PlayOneShot(sound);
    }

    /// <summary>
    /// Drops born sounds that come within 0.03 seconds of the last one played: calls at 1.00 and
    /// 1.02 play only the first, and a call at 1.04 plays. Time.time follows timeScale, so the
    /// window scales with it.
    /// </summary>
    public static void PlayBornSound(string sound)
    {
        float now = Time.time;
        if (now - sLastBornSoundTick > 0.03f)
        {
            AudioControl.PlayOneShot(sound);
            sLastBornSoundTick = now;
        }
    }

    /// <summary>
    /// Without a caster, the sound falls back to a plain one-shot with no distance range.
    /// </summary>
    public static void PlayActorSound(int casterId, string sound, float minDis, float maxDis)
    {
        GameObject casterObj = ActorManager.Ins.GetActor(casterId);
        if (null == casterObj)
        {
            Debug.LogWarning("PlayActorSound from null actor: " + sound);
            PlaySound(sound);
        }
        else
        {
            AudioControl.PlayOneShotFromActor(casterObj, sound, minDis, maxDis);
        }
    }

    /// <summary>
    /// Changes global game speed, which also affects the Time.time values PlayBornSound compares.
    /// </summary>
    public static void SetTimeScale(float timeScale)
    {
        Time.timeScale = timeScale;
    }

    public static float GetTimeScale()
    {
        return Time.timeScale;
    }
}

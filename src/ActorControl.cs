/*
 * Drives one actor's movement, facing and look on top of a NavMeshAgent, an Animator and a legacy
 * Animation. Init must run first: it stores the components and finds the BODY child and the
 * optional p_main weapon, and later calls dereference these. Movement goes either through the
 * agent (SetWalkEnable, OpenNavMesh, GoTarget, StopWalk), which is briefly switched on for each
 * call that needs it, or through delegated positions that UpdateDelegatePosition pulls by time.
 * Each frame, Update follows the delegate, tilts the body to the navmesh slope and turns toward a
 * spell target. It also weights the aim layer, follows a bound trigger, and eases the weapon
 * rotation, the scale and the highlight back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class ActorControl : MonoBehaviour {
    /// <summary>
    /// Used as the agent's acceleration and angular speed by SetMaxAccelerations, and as its
    /// angular speed while holding and turning.
    /// </summary>
    protected const float MAX_VAL = 720.0f;
    protected const float DISTANCE_LIMIT = 0.5f;
    /// <summary>
    /// Number of equal steps that GoTargetByDelegateWithInterpolation splits a delegated move into.
    /// </summary>
    protected const float FRAMES = 20.0f;
    /// <summary>
    /// A weaponAngle at this value means the weapon's blend back to its original rotation is
    /// finished, so Update leaves the weapon alone.
    /// </summary>
    private const float DEFAULT_WEAPON_ANGLE = 1.0f;

    protected float leftFrames;
    bool walkDelegating;
    /// <summary>
    /// Set by SetDelegateWalkingState; any value above zero makes Update pull delegated positions,
    /// and only the value 1 lets small moves turn the body.
    /// </summary>
    int agentWalking;
    double targetAngle;
    double angleBaseTime;
    protected Vector3 velocity = new Vector3(0, 0, 0);
    Vector3 lastLookAtPosition = new Vector3(0, 0, 0);

    NavMeshAgent agent;
    Animator animatorCtl;
    Animation animationShow;

    bool walkEnable = false;
    bool frozenByShowTime = false;

    int dazedCount = 0;
    private ActorAttr attribute;

    private float lookAtEyeHeight;
    private Transform lookAtBodyTransform;
    private Transform lookAtTargetTransform;
    private Transform lookAtTargetBodyTransform;
    /// <summary>
    /// Squared horizontal offset between the target's aim point and its root; Update compares
    /// against it to choose which of the two to face.
    /// </summary>
    private float lookAtStableDist;

    private float aimOrgAngle;
    private float aimAddAngle;
    private ActorAttr targetAttribute;
    private int actorId;

    private Vector3 velocityBeforePause = Vector3.zero;

    private int poseSequence = 0;

    private float runAnimSpeed = 1.0f;

    private GameObject body;

    Transform delegateTransform;

    bool isPositionBinding = false;
    GameObject positionBindingObj;

    /// <summary>
    /// Last position either reported by SyncPosition or applied by PlayPosition; later movement is
    /// measured against it.
    /// </summary>
    public Vector3 lastPosition = Vector3.zero;
    public Vector3 destination = Vector3.zero;
    private bool leanBodyByTerrain = false;

    private bool holdAndTurn;

    private bool walking = false;
    protected bool pathingDetect = false;

    private Vector3 positionBindingLastPos = Vector3.zero;

    private float actorSpeed = 1.0f;

    private int aimAnimatorLayer = -1;

    //Current scale zoom
    public float scaleZoom = 1.0f;

    //All renderer in this actor.
    List<Renderer> bodyRenderer = new List<Renderer>();

    GameObject weaponObject;

    Quaternion weaponOriginal = Quaternion.identity;
    Quaternion weaponCurrent = Quaternion.identity;

    /// <summary>
    /// Blend factor from weaponCurrent (0) to weaponOriginal (1) that Update advances each frame.
    /// </summary>
    float weaponAngle = DEFAULT_WEAPON_ANGLE;

    ActorHighLighting actorLighting = null;

    private delegate float TFunCalcAngle(Vector3 vec);
    private delegate T TParser<T>(T val);

    public void DoLog(string prefix, string suffix = "") {
    }

    /// <summary>
    /// Every LookAt in this class goes through here, so DoLog receives each rotation with its
    /// target and whether BODY was the one turned.
    /// </summary>
    protected void LookAtWrapper(Transform transform, Vector3 target, string log = "")
    {
        DoLog("LookAtWrapper", "pos:" + transform.position + ",rot:" + transform.rotation.eulerAngles + ",target:" + target + ",log:" + log + ",isbody:" + (transform == body.transform));
        transform.LookAt(target);
    }

    /// <summary>
    /// Picks what to rotate: the weapon if there is one, otherwise BODY while walking is delegated,
    /// otherwise the root. forceRotationBody always turns the root.
    /// </summary>
    public void LookAtTarget(GameObject target, bool forceRotationBody)
    {
        GameObject src = gameObject;
        if (!forceRotationBody)
        {
            //If actor has a weapon, then do not use the body rotation but weapon.
            if (null != weaponObject) {
                src = weaponObject;
                //Restore default time.
                weaponAngle = DEFAULT_WEAPON_ANGLE;
            } else if (walkDelegating) {
                src = body;
            }
        } else if (null != weaponObject)
        {
            // A forced body turn first puts the weapon back to the local rotation that Init saved,
            // so the weapon does not stay twisted relative to the body.
            weaponObject.transform.localRotation = weaponOriginal;
        }

        Vector3 dst = target.transform.position;

        if (!leanBodyByTerrain)
        {
            // Levelling the target to the source's height keeps the turn to yaw only;
            // terrain-leaning actors keep the pitch.
            dst.y = src.transform.position.y;
        }

        LookAtWrapper(src.transform, dst, "fun(LookAtTarget)");
    }

    /// <summary>
    /// Captures the weapon's current local rotation and sets the blend to 0, so that Update lerps
    /// from this pose back to the original in 20 frames.
    /// </summary>
    void ResetWeaponRotation()
    {
        if (weaponObject) {
            weaponAngle = 0;
            weaponCurrent = weaponObject.transform.localRotation;
        }
    }

    public void LeaveBattleState() {
        ResetWeaponRotation();
    }

    public int AddDazedState() {
        dazedCount++;
        return dazedCount;
    }

    public int DecDazedState() {
        dazedCount--;
        return dazedCount;
    }

    public void SetRunAnimSpeed(float value) {
        runAnimSpeed = value;
    }

    public Animator GetAnimator()
    {        
        return animatorCtl;
    }

    /// <summary>
    /// Any actor without an ActorAttr, BODY child or NavMeshAgent will fail in the methods that use
    /// them, such as Update, SetVisible or SetWalkEnable.
    /// </summary>
    public void Init(int _actorId, NavMeshAgent _agent, Animator _ani, Animation _animationShow, bool _leanBodyByTerrain) {
        agent = _agent;
        actorId = _actorId;

        animatorCtl = _ani;

        animationShow = _animationShow;

        leanBodyByTerrain = _leanBodyByTerrain;

        attribute = gameObject.GetComponent<ActorAttr>();

        body = GameObjectHelper.FindChildByName(gameObject, "BODY");

        //Check weapon entry for npc.
        lookAtBodyTransform = transform;
        // With a weapon node, spell-target tracking rotates the weapon instead of the root, and
        // its starting local rotation becomes the pose that later blends return to.
        weaponObject = GameObjectHelper.FindChildByName(gameObject, "p_main");
        if (null != weaponObject)
        {
            lookAtBodyTransform = weaponObject.transform;
            weaponOriginal = weaponObject.transform.localRotation;
        }

        // Passing true includes inactive children, so SetRenderVisible also reaches renderers that
        // are currently hidden.
        Renderer[] renderer = gameObject.GetComponentsInChildren<Renderer>(true);
        if (null != renderer && renderer.Length > 0) {
            bodyRenderer.AddRange(renderer);
        }

        actorLighting = ActorHighLighting.Create(gameObject);
    }

    /// <summary>
    /// The agent may move only when walking is enabled and show time has not frozen it; both the
    /// sync and the speed setup check this.
    /// </summary>
    private bool _isNavAgentShouldEnable() {
        return walkEnable && !frozenByShowTime;
    }

    public bool GetNavWalkEnable() {
        if (agent != null) {
            return _isNavAgentShouldEnable();
        }

        return false;
    }

    public void StartWalk(Vector3 pos)
    {
        OpenNavMesh();
        GoTarget(pos);
    }

    /// <summary>
    /// Applies speed only when the agent is allowed to move. Holding and turning uses a fixed speed
    /// of 1 and a fast turn instead of the actor's run speed.
    /// </summary>
    public void OpenNavMesh() {
        if (agent != null && _isNavAgentShouldEnable()) {
            if (!holdAndTurn)
            {
                agent.speed = actorSpeed;
            } else
            {
                //Default speed when hold & turn
                agent.speed = 1.0f;
                agent.angularSpeed = MAX_VAL;
            }
        }
    }

    /// <summary>
    /// SetDestination and Resume act only on an enabled agent, so the agent is switched on for the
    /// call.
    /// </summary>
    public void GoTarget(Vector3 pos) {
        if (agent != null)
        {
            var prevEnable = agent.enabled;
            if (!prevEnable)
            {
                agent.enabled = true;
            }

            agent.SetDestination(pos);
            agent.Resume();

            // Puts back the caller's enabled state, so a disabled agent keeps its new destination
            // without starting to move.
            agent.enabled = prevEnable;
        }
    }

    public void TurnAnimatorOn()
    {
        if (animatorCtl != null)
        {
            walking = true;
            animatorCtl.SetInteger("speed", 1);
            if (!holdAndTurn)
            {
                // Playback scales with the ratio of move speed to the speed the run clip was made
                // for; for example, actorSpeed 6 with runAnimSpeed 4 plays at 1.5.
                animatorCtl.speed = actorSpeed / runAnimSpeed;
            } else
            {
                //Set the default motion speed when hold and turn.
                animatorCtl.speed = 1.0f;
            }            
        }
    }

    public void StopWalk()
    {
        if (agent != null)
        {
            pathingDetect = false;

            bool enabled = agent.enabled;

            // NavMeshAgent需要开启，Stop和Velocity才生效;
            if (!enabled)
            {
                agent.enabled = true;
            }

            agent.velocity = Vector3.zero;
            agent.Stop();
            // Clearing the saved velocity keeps a later unfreeze in _syncNavAgentStatus from
            // restarting the motion that was just stopped.
            velocityBeforePause = Vector3.zero;

            agent.enabled = enabled;
        }
    }

    public void TurnAnimatorOff()
    {
        if (animatorCtl != null)
        {
            animatorCtl.SetInteger("speed", 0);
            animatorCtl.speed = 1f;
            walking = false;
        }
    }

    public bool IsWalking()
    {
        return walking;
    }

    /// <summary>
    /// On pause, saves the velocity and zeroes both speed and velocity. On resume, restores the run
    /// speed and the saved velocity, so the actor continues where it stopped.
    /// </summary>
    private void _syncNavAgentStatus()
    {
        if (agent != null) {
            if (_isNavAgentShouldEnable()) {
                agent.speed = actorSpeed;
                agent.velocity = velocityBeforePause;
            } else {
                velocityBeforePause = agent.velocity;
                agent.speed = 0;
                agent.velocity = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// agent must be set; the sync runs with the agent on, so a disabling reads its velocity
    /// before it goes off and an enabling writes the saved velocity once it is on.
    /// </summary>
    public void SetWalkEnable(bool enable) {
        walkEnable = enable;
        if (enable) {
            agent.enabled = true;
        }
        _syncNavAgentStatus();
        agent.enabled = enable;
    }

    /// <summary>
    /// Unlike SetWalkEnable, this leaves agent.enabled unchanged and only pauses or restores speed
    /// and velocity.
    /// </summary>
    public void SetFrozenByShowTime(bool paused) {
        frozenByShowTime = paused;
        _syncNavAgentStatus();
    }

    public bool IsFrozenByShowTime()
    {
        return frozenByShowTime;
    }

    public void ChangeRadius(float radius)
    {
        agent.radius = radius;
    }

    public void SetRunSpeed(float speed) {
        actorSpeed = speed;
    }

    /// <summary>
    /// Stores the transforms that Update tracks: the target's root, its named aim point (or the
    /// root if that point is missing), and the squared distance between them.
    /// </summary>
    public void SetSpellTarget(int targetId, string sourcePointName, string targetPointName, int aimAimLayer, float orgAngle, float addAngle)
    {
        GameObject target = ActorManager.Ins.GetActor(targetId);
        if (null == target) {
            Debug.LogWarning("null for SetSpellTarget");
            return;
        }

        DoLog("SetSpellTarget", "targetId:" + targetId);

        lookAtTargetBodyTransform = target.transform;
        GameObject targetPoint = GameObjectHelper.FindChildByName(target, targetPointName);
        lookAtTargetTransform = (null != targetPoint ? targetPoint.transform : lookAtTargetBodyTransform);

        GameObject sourcePoint = GameObjectHelper.FindChildByName(gameObject, sourcePointName);
        // Eye height is the source point's height above the look-at transform, with 1 as the
        // default when the point is missing.
        lookAtEyeHeight = (null != sourcePoint ? sourcePoint.transform.position.y - lookAtBodyTransform.position.y : 1.0f);

        Vector3 lookAtDir = lookAtTargetTransform.position - lookAtTargetBodyTransform.position;
        lookAtDir.y = 0;
        // For example, an aim point 1 unit from the target's root gives 1; inside that radius
        // Update faces the root instead, so the facing does not flip around the point.
        lookAtStableDist = lookAtDir.sqrMagnitude;

        targetAttribute = target.gameObject.GetComponent<ActorAttr>();
        // A layer of 0 or below leaves the earlier aim layer and angles in place.
        if (aimAimLayer > 0)
        {
            aimAnimatorLayer = aimAimLayer;
            aimOrgAngle = orgAngle;
            aimAddAngle = addAngle;
        }
    }

    public void ClearSpellTarget()
    {
        DoLog("ClearSpellTarget", string.Empty);

        // With the target transform set to null, Update's tracking block no longer runs.
        lookAtEyeHeight = 1.0f;
        lookAtTargetTransform = null;
        lookAtTargetBodyTransform = null;
        lookAtStableDist = 0;

        aimAnimatorLayer = -1;
        aimOrgAngle = 0;
        aimAddAngle = 0;
    }

    public int GetPoseSequence() {
        return poseSequence;
    }

    public int IncreasePoseSequence() {
        return poseSequence += 1;
    }

    public void SetHoldAndTurn(bool val)
    {
        holdAndTurn = val;
    }

    // Update is called once per frame
    void Update() {
        if (walkDelegating) {
            if (agentWalking > 0) {
                UpdateDelegatePosition(false);
            }

            {
                if (targetAngle != 0)
                {
                    double now = DateTimeUtils.GetUnityTime();
                    double thisAngle = targetAngle;
                    double maxAngle = (now - angleBaseTime) * MAX_VAL / 30.0;
                    if (thisAngle > maxAngle) {
                        thisAngle = maxAngle;
                    }
                    if (thisAngle < -maxAngle) {
                        thisAngle = -maxAngle;
                    }

                    body.transform.Rotate(new Vector3(0, (float)thisAngle, 0));
                    targetAngle = targetAngle - thisAngle;
                }
            }
        }

        // 导航网格有高度变化时, npc通过身体倾斜调整到正确的地面;
        if (leanBodyByTerrain && null != agent && agent.velocity != Vector3.zero)
        {
            // Samples the navmesh one unit ahead of and behind the body. Facing the height
            // difference tilts BODY along the slope; if either sample fails, the tilt is left
            // unchanged.
            Vector3 dir = body.transform.forward;
            Vector3 pos = body.transform.position;
            NavMeshHit prevNavHit;
            NavMeshHit postNavHit;
            if (NavMesh.SamplePosition(pos + dir, out prevNavHit, 5.0f, NavMesh.AllAreas) &&
                NavMesh.SamplePosition(pos - dir, out postNavHit, 5.0f, NavMesh.AllAreas))
            {
                // For example, samples at (1, 0.3, 0) ahead and (-1, -0.1, 0) behind give (2, 0.4,
                // 0), a climb of 0.2 per unit, which is added to the body position to form a look
                // point.
                Vector3 deltaHeightVec = prevNavHit.position - postNavHit.position;
                deltaHeightVec = deltaHeightVec + pos;
                LookAtWrapper(body.transform, deltaHeightVec, "fun(Update/leanBodyByTerrain)");
            }
        }

        // Tracking runs only while both this actor and its target are alive and a spell target is
        // set.
        if (null != lookAtTargetTransform && null != lookAtBodyTransform && null != attribute && attribute.alive && null != targetAttribute && targetAttribute.alive)
        {
            //Look at target's current access position.
            Vector3 lookAtDir = lookAtBodyTransform.position - lookAtTargetBodyTransform.position;
            lookAtDir.y = 0;
            // Beyond the stable distance the actor aims at the target's aim point; closer in, it
            // aims at the target's root. The height is then dropped so only yaw changes.
            Vector3 newDir = (lookAtDir.sqrMagnitude > lookAtStableDist ? lookAtTargetTransform.position - lookAtBodyTransform.position : lookAtTargetBodyTransform.position - lookAtBodyTransform.position);
            newDir.y = 0;
            newDir.Normalize();
            DoLog("Update/lookAtTargetTransform", "type:" + (lookAtDir.sqrMagnitude > lookAtStableDist) + ",direction:" + newDir + ",lookAtBodyTransform:" + lookAtBodyTransform.position
                + ",lookAtTargetBodyTransform:" + lookAtTargetBodyTransform.position + ",lookAtTargetTransform:" + lookAtTargetTransform.position);
            // Only the direction matters here; the 4-unit offset just places the look point away
            // from the source.
            LookAtWrapper(lookAtBodyTransform, lookAtBodyTransform.position + newDir * 4.0f, "fun(Update/lookAtTargetTransform)");

            //Set the aim layer weight as the direction.
            if (null != animatorCtl && aimAnimatorLayer > 0 && animatorCtl.layerCount > aimAnimatorLayer)
            {
                Vector3 sourcePos = lookAtBodyTransform.position;
                sourcePos.y += lookAtEyeHeight;
                Vector3 targetPos = (lookAtTargetTransform.position - sourcePos);
                targetPos.Normalize();
                // Weight is the elevation mapped into the configured range; for example, org -30
                // and add 60 give 0.5 for a level target and 1 for 30 degrees up.
                float elevationAngle = Mathf.Asin(targetPos.y) * Mathf.Rad2Deg;
                animatorCtl.SetLayerWeight(aimAnimatorLayer, Mathf.Clamp01((elevationAngle - aimOrgAngle) / aimAddAngle));
            }
            // Keeps the weapon blend idle so that the weapon is not pulled back while it is
            // aiming.
            weaponAngle = DEFAULT_WEAPON_ANGLE;
        }

        if (isPositionBinding)
        {
            // Moves the actor by the trigger's movement since the last frame, so the offset
            // between them set in SetPositionBinding is kept.
            var delta = positionBindingObj.transform.position - positionBindingLastPos;
            gameObject.transform.Translate(delta, Space.World);
            positionBindingLastPos = positionBindingObj.transform.position;
        }

        //Update weapon rotation position.
        if (weaponObject && weaponAngle != DEFAULT_WEAPON_ANGLE) {
            // Blend steps of 0.05 take 20 frames to go from 0 to the original rotation; the clamp
            // to 1 stops it.
            weaponAngle += 0.05f;
            if (weaponAngle >= DEFAULT_WEAPON_ANGLE) {
                weaponAngle = DEFAULT_WEAPON_ANGLE;
            }

            weaponObject.transform.localRotation = Quaternion.Lerp(weaponCurrent, weaponOriginal, weaponAngle);
        }

        if (scaleZoom != 1.0f)
        {
            // Each frame closes a growing share of the remaining gap. For example, from 1 toward
            // 2, the first frame with 0.1 gives 1.1 and the next, with 0.2, gives 1.28; at 1 it
            // reaches the target exactly.
            scaleZoom += 0.1f;
            if (scaleZoom >= 1.0f)
            {
                scaleZoom = 1.0f;
            }
            float scale = (attribute.scale - gameObject.transform.localScale.x) * scaleZoom;
            scale += gameObject.transform.localScale.x;
            gameObject.transform.localScale = new Vector3(scale, scale, scale);
        }
        if (actorLighting != null)
        {
            actorLighting.Update();
        }
    }

    public bool NotEqual(Vector3 a, Vector3 b) {
        // Positions count as different only past a squared distance of 0.1, that is about 0.32
        // units.
        return (a - b).sqrMagnitude > 0.1f;
    }

    /// <summary>
    /// Reports the actor id and position only after enough movement since the last report, and then
    /// records that position as the new reference.
    /// </summary>
    public bool SyncPosition(out int id, out Vector3 pos) {
        if (NotEqual(transform.position, lastPosition)) {
            lastPosition = transform.position;
            id = actorId;
            pos = lastPosition;
            return true;
        } else {
            id = 0;
            pos = Vector3.zero;
            return false;
        }
    }

    public void PlayPosition(int id, Vector3 pos) {
        // Recording the applied position keeps SyncPosition from reporting this move back as the
        // actor's own.
        lastPosition = pos;
        transform.position = pos;
    }

    public void SetActive(bool val) {
        gameObject.SetActive(val);
    }

    public void SetRenderVisible(bool val)
    {
        foreach (var item in bodyRenderer) {
            item.enabled = val;
        }
    }

    public void SetPositionBinding(bool isBinding, string triggerName)
    {
        GameObject triggerObject = GameObjectHelper.Find(triggerName);
        if (triggerObject == null)
        {
            Debug.LogError("SetPositionBinding:  Can't find Trigger GameObject:" + triggerName);
            return;
        }

        isPositionBinding = isBinding;
        positionBindingObj = triggerObject;

        // The trigger's current position is the starting point for the per-frame deltas in Update.
        positionBindingLastPos = triggerObject.transform.position;
    }

    /// <summary>
    /// Selects the begin or end show clip by name and plays it; actors without an Animation
    /// component are skipped.
    /// </summary>
    public void ZoomInOut(bool zoomIn)
    {
        if (null == animationShow)
        {
            return;
        }

        if (zoomIn)
        {
            AnimationClip showClip = animationShow.GetClip("Actor_Show_Begin");
            animationShow.clip = showClip;            
        }
        else
        {
            AnimationClip showClip = animationShow.GetClip("Actor_Show_End");
            animationShow.clip = showClip;
        }

        animationShow.Play();
    }

    // 设置actor为可见状态;
    public void SetVisible(bool visible)
    {
        body.SetActive(visible);
        // Only a direct child named GROUND is toggled together with the body.
        GameObject go = GameObjectHelper.FindDirectChildByName(gameObject, "GROUND");
        if (go != null)
        {
            go.SetActive(visible);
        }
    }

    // 获取碰撞圆柱体半径
    public float agentRadius
    {
        get
        {
            // Radius in world units; for example, an agent radius of 0.5 on an actor with x scale
            // 2 gives 1.
            return agent.radius * gameObject.transform.localScale.x;
        }
    }

    public void ChangeScale(int index, float scale, bool fade)
    {
        // 缩放大小
        attribute.ChangeScale(index, scale);

        // 缩放动画
        if (fade)
        {
            // Starting at 0 makes Update ease toward the new attribute.scale over 10 frames;
            // without fade the scale is applied at once.
            scaleZoom = 0;
        } else
        {
            gameObject.transform.localScale = new Vector3(attribute.scale, attribute.scale, attribute.scale);
        }
    }

    public void ChangeScaleNum(int size)
    {
        attribute.ChangeScaleNum(size);
    }

    public void SetAIAwake(bool awake)
    {
        attribute.aiAwake = awake;
    }

    public void SetWalkableMask(int layer)
    {
        agent.walkableMask = layer;
    }

    public int GetWalkableMask()
    {
        return agent.walkableMask;
    }

    public Vector3 GetRotation()
    {
        return gameObject.transform.rotation.eulerAngles;
    }

    public void SetBodyRadius(float radius)
    {
        agent.radius = radius;
    }

    public void RestoreBodyRadius()
    {
        agent.radius = attribute.bodyRadius;
    }

    /// <summary>
    /// Acceleration and angular speed are set with the agent switched on, and the earlier enabled
    /// state is put back afterwards.
    /// </summary>
    public void SetMaxAccelerations()
    {
        if (agent != null)
        {
            bool enabled = agent.enabled;

            if (!enabled)
            {
                agent.enabled = true;
            }

            agent.acceleration = MAX_VAL;
            agent.angularSpeed = MAX_VAL;

            if (!enabled)
            {
                agent.enabled = false;
            }
        }
    }

    /// <summary>
    /// Places the actor at the position the delegate interpolates for the current time; a zero
    /// vector is taken to mean no position and is skipped.
    /// </summary>
    public void UpdateDelegatePosition(bool force) {
        double now = DateTimeUtils.GetUnityTime();
        Vector3 pos = LuaFunSet.GetPositionInterpolationByDelegate(actorId, now);
        if (pos != Vector3.zero) {
            Vector3 dir = pos - lastLookAtPosition;
            float sqDir = dir.sqrMagnitude;
            // Moves of at least 0.1 units (squared 0.01) advance the reference point, but only
            // moves of at least about 0.32 units turn BODY. force skips both limits.
            if((agentWalking == 1 && sqDir >= 0.01) || force) {
                if (sqDir >= 0.1 || force) {
                    // Looks along the movement since the reference point, four times as far ahead.
                    Vector3 dest = dir * 4.0f + lastLookAtPosition;
                    LookAtWrapper(body.transform, dest, "fun(UpdateDelegatePosition)");
                }
                lastLookAtPosition = pos;
            }
            gameObject.transform.position = pos;
        }
    }

    //This method will use the navmesh system to find path.
    public void GoTargetByDelegateWithNavMesh(Vector3 pos) {
        pathingDetect = true;
        GoTarget(pos);
        destination = pos;
    }

    //This method will use the interpolation to find path.
    public void GoTargetByDelegateWithInterpolation(Vector3 pos) {
        pathingDetect = true;
        destination = pos;
        Vector3 now = gameObject.transform.position;
        now.y = 0;
        destination.y = 0;

        Vector3 newVelocity = (destination - now);
        newVelocity.y = 0;

        leftFrames = FRAMES;
        // For example, a destination 10 units away horizontally gives a step of 0.5 units over the
        // 20 steps that leftFrames counts.
        velocity = newVelocity / FRAMES;
    }

    public void SetDelegateWalkingState(int state) {
        agentWalking = state;
        if (state > 0) {
            // The start position becomes the reference that later turns are measured against.
            lastLookAtPosition = gameObject.transform.position;
        } else {
            // When delegated walking stops, a forced update snaps the actor to its final position
            // and faces the last movement.
            UpdateDelegatePosition(true);
        };
    }

    public void SetWalkDelegating(bool value) {
        walkDelegating = value;
        //The weapon must be bound with a node under BODY node in NPC prefab.
        if (value && lookAtBodyTransform == transform) {            
            // With no weapon, look-at tracking switches from the root to BODY, the same transform
            // that delegated walking turns.
            lookAtBodyTransform = body.transform;
        }
    }

    public void ShowHighLighting(float f, float r, float g, float b)
    {
        if (actorLighting != null)
        {
            actorLighting.Show(f, r, g, b);
        }
    }

    public void HideHighLighting()
    {
        if (actorLighting != null)
        {
            actorLighting.Hide();
        }
    }
}

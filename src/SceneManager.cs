/*
 * Runs the battle scene: the scene camera and its audio listener, camera-group animations,
 * graphics quality, extra lightmaps, and the freeze used while a spell is shaded. BeginShade and
 * EndShade are counted. The first BeginShade freezes tagged actor logic, bodies and effects
 * outside the spell-front layer and switches the effect managers to shaded; the EndShade that
 * brings the count back to zero undoes this. Frozen effects get per-material copies, tracked in
 * two maps so they can be swapped back, and Leave destroys those copies.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneManager : MonoBehaviourX
{
    public ShadeControl shadeControl;
    public GameObject sceneCamera;
    public GameObject cameraGroup;

    private const float STOP_SPEED_RATE = 0.0001f;

    private static SceneManager instance;
    private ShadeManager shadeMgr = new ShadeManager();
    /// <summary>
    /// Number of BeginShade calls not yet matched by EndShade; the freeze starts when it goes from
    /// 0 to 1.
    /// </summary>
    private int frozenCount;
    /// <summary>
    /// Maps each shared material to its frozen copy, while animatedMaterialsMap maps the copy back.
    /// Entries are added to both maps together in CreateFrozenMaterial and cleared together in
    /// Leave.
    /// </summary>
    private Dictionary<Material, Material> shadedMaterialsMap = new Dictionary<Material, Material>();
    private Dictionary<Material, Material> animatedMaterialsMap = new Dictionary<Material, Material>();

    private SceneManager() { instance = this; }
    public static SceneManager Ins { get { return instance; } }
    void Start()
    {
        scope.Listen("ActorZoomInOut", new CALLBACK(OnActorZoomInOut));
        SetGfxQualityLevel(1);
    }

    public void OnActorZoomInOut(object[] args)
    {
        // The actor id arrives as a double; unknown actors, or actors without ActorControl, are
        // ignored.
        int actorId = (int)(double)args[0];
        bool zoomIn = (bool)args[1];
        GameObject actor = ActorManager.Ins.GetActor(actorId);
        if (null == actor)
            return;

        ActorControl ctrl = actor.GetComponent<ActorControl>();
        if( null == ctrl )
            return;

        ctrl.ZoomInOut(zoomIn);
    }

    public void Enter()
    {
        // The scene camera's listener takes over from the UI listener, and PrepareSceneCamera
        // fires only after the camera is active.
        RenderSettings.ambientLight = Color.black;
        AudioListener listener = sceneCamera.GetComponent<AudioListener>();
        if( null != listener )
        {
            listener.enabled = true;
        }
        UIAudioCenter.SetListenerEnable(false);
        sceneCamera.SetActive(true);

        Eventer.Fire("PrepareSceneCamera");
    }
    public void Leave()
    {
        sceneCamera.SetActive(false);
        UIAudioCenter.SetListenerEnable(true);
        AudioListener listener = sceneCamera.GetComponent<AudioListener>();
        if (null != listener)
        {
            listener.enabled = false;
        }
        // The frozen material copies were created by this class, so they are destroyed here. The
        // freeze count is set to zero without calling _endFrozen.
        shadeMgr.Reset(shadeControl);
        foreach (Material material in shadedMaterialsMap.Values)
        {
            Object.DestroyImmediate(material);
        }
        shadedMaterialsMap.Clear();
        animatedMaterialsMap.Clear();
        frozenCount = 0;
    }

    public bool PlayCameraAnimation(string clipName)
    {
        // Returns false if the clip is missing; otherwise it returns the result of Animation.Play
        // on the legacy Animation component.
        Animation camAni = cameraGroup.animation;
        AnimationClip clip = camAni.GetClip(clipName);
        if (null == clip)
        {
            return false;
        }
        camAni.clip = clip;
        return camAni.Play();
    }

    /// <summary>
    /// The front actor's logic and body are unfrozen first. They stay unfrozen through _beginFrozen
    /// only if they are skipped there, which happens for objects on the spell-front layer.
    /// </summary>
    public void BeginShade(int frontId)
    {
        GameObject frontActor = ActorManager.Ins.GetActor(frontId);
        if (frontActor == null)
        {
            return;
        }
        _toggleActorLogic(frontActor, false);
        GameObject frontBody = GameObjectHelper.FindChildByName(frontActor, "BODY");

        if (null != frontBody)
        {
            _toggleActorBody(frontBody, false);
        }
        shadeMgr.BeginShade(frontActor, shadeControl);
        if (frozenCount == 0)
            _beginFrozen();
        ++frozenCount;
    }

    public int FrozenCount { get { return frozenCount; } }

    public void BringFrontActor(int frontId)
    {
        GameObject frontActor = ActorManager.Ins.GetActor(frontId);
        if (frontActor == null)
        {
            return;
        }
        shadeMgr.BringFront(frontActor);
    }

    /// <summary>
    /// Freezes one actor's logic and body animation individually, then passes the actor to the
    /// shade manager.
    /// </summary>
    public void ShadeActor(int actorId)
    {
        GameObject actor = ActorManager.Ins.GetActor(actorId);
        if (actor == null)
        {
            return;
        }
        _toggleActorLogic(actor, true);
        GameObject actorBody = GameObjectHelper.FindChildByName(actor, "BODY");

        if (null != actorBody)
        {
            _toggleActorBody(actorBody, true);
        }
        shadeMgr.ShadeActor(actor);
    }

    public void EndShade()
    {
        // Extra EndShade calls are absorbed by clamping at zero, and each call that leaves the
        // count at zero runs _endFrozen. shadeMgr.EndShade runs every time.
        --frozenCount;
        if (frozenCount <= 0)
        {
            frozenCount = 0;
            _endFrozen();
        }
        shadeMgr.EndShade(shadeControl);
    }

    /// <summary>
    /// Stopping saves the Animator speed in an added SpellFrozenState. It does nothing if a state
    /// already exists, so repeated stops keep the first saved speed. Releasing restores that speed
    /// and removes the state; without a state, the speed is reset to 1.
    /// </summary>
    private void _toggleActorBody(GameObject obj, bool stop)
    {
        SpellFrozenState state = obj.GetComponent<SpellFrozenState>();
        if (stop)
        {
            if (null == state)
            {
                state = obj.AddComponent<SpellFrozenState>();
                Animator animator = obj.GetComponent<Animator>();
                if (animator != null)
                {
                    // STOP_SPEED_RATE is 0.0001, which leaves the animation nearly, but not fully,
                    // still.
                    state.animatorSpeed = animator.speed;
                    animator.speed = STOP_SPEED_RATE;
                }
            }
        }
        else if (null != state)
        {
            Animator animator = obj.GetComponent<Animator>();
            if (animator != null)
            {
                animator.speed = state.animatorSpeed;
            }
            Destroy(state);
        }
        else
        {
            Animator animator = obj.GetComponent<Animator>();
            if (animator != null)
            {
                animator.speed = 1;
            }
        }
    }

    private void _toggleActorLogic(GameObject obj, bool stop)
    {
        if (stop)
        {
            ActorControl actorCtrl = obj.GetComponent<ActorControl>();
            if (actorCtrl != null)
            {
                actorCtrl.SetFrozenByShowTime(true);
            }
        }
        else
        {
            ActorControl actorCtrl = obj.GetComponent<ActorControl>();
            if (actorCtrl != null)
            {
                actorCtrl.SetFrozenByShowTime(false);
            }
        }
    }

    /// <summary>
    /// Keeps one frozen copy per shared material and reuses it across freezes. _FrozenTime packs
    /// the current time t as (t/20, t, 2t, 3t), so t=10 gives (0.5, 10, 20, 30). The _FROZEN
    /// keyword is enabled only when a copy is created.
    /// </summary>
    private Material CreateFrozenMaterial(Material sharedMaterial)
    {
        Material m;
        if (shadedMaterialsMap.TryGetValue(sharedMaterial, out m))
        {
            // A copy kept from an earlier freeze takes this freeze's moment.
            m.SetVector("_FrozenTime", new Vector4(Time.time / 20, Time.time, Time.time * 2, Time.time * 3));
            return m;
        }
        m = new Material(sharedMaterial);
        if (m.HasProperty("_FrozenTime"))
        {
            Vector4 v = new Vector4(Time.time / 20, Time.time, Time.time * 2, Time.time * 3);
            m.SetVector("_FrozenTime", v);
            m.EnableKeyword("_FROZEN");
        }
        shadedMaterialsMap.Add(sharedMaterial, m);
        animatedMaterialsMap.Add(m, sharedMaterial);
        return m;

    }

    /// <summary>
    /// Objects already carrying a SpellFrozenState are skipped, so each effect is frozen once. The
    /// single state keeps one particle speed and one animator speed, so when children differ, the
    /// last one visited is what _restoreEffect puts back.
    /// </summary>
    private void _stopEffect(GameObject obj)
    {
        SpellFrozenState state = obj.GetComponent<SpellFrozenState>();
        if (null == state)
        {
            state = obj.AddComponent<SpellFrozenState>();
            foreach (ParticleSystem ps in obj.GetComponentsInChildren<ParticleSystem>())
            {
                state.particleSpeed = ps.playbackSpeed;
                ps.playbackSpeed = STOP_SPEED_RATE;
            }
            foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>())
            {
                Material m = renderer.sharedMaterial;
                // Only materials exposing _FrozenTime are swapped for frozen copies.
                if (null != m && m.HasProperty("_FrozenTime"))
                {
                    Material nm = CreateFrozenMaterial(m);
                    if (null != nm)
                    {
                        renderer.sharedMaterial = nm;
                    }
                }
            }
            foreach (Animator animator in obj.GetComponentsInChildren<Animator>())
            {
                state.animatorSpeed = animator.speed;
                animator.speed = STOP_SPEED_RATE;
            }
        }
    }

    private void _restoreEffect(GameObject obj)
    {
        SpellFrozenState state = obj.GetComponent<SpellFrozenState>();
        // Without a saved state, particles and animators go back to speed 1.
        float animatorSpeed = 1;
        float particleSpeed = 1;

        if (null != state)
        {
            animatorSpeed = state.animatorSpeed;
            particleSpeed = state.particleSpeed;
            Destroy(state);
        }

        foreach (ParticleSystem ps in obj.GetComponentsInChildren<ParticleSystem>())
        {
            ps.playbackSpeed = particleSpeed;
        }
        foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>())
        {
            Material m = renderer.sharedMaterial;
            Material nm;
            // Only renderers whose current material is one of this class's frozen copies get their
            // original shared material back.
            if (null != m && m.HasProperty("_FrozenTime") && animatedMaterialsMap.TryGetValue(m, out nm))
            {
                renderer.sharedMaterial = nm;
            }
        }
        foreach (Animator animator in obj.GetComponentsInChildren<Animator>())
        {
            animator.speed = animatorSpeed;
        }
    }

    private void _beginFrozen()
    {
        // Objects on the spell-front layer are left running, and inactive effect objects are
        // skipped.
        GameObject[] logicArr = GameObject.FindGameObjectsWithTag("ActorLogic");
        foreach (GameObject logicObj in logicArr)
        {
            if (logicObj.layer == LayersDefine.SpellFrontObject)
                continue;

            _toggleActorLogic(logicObj, true);
        }
        GameObject[] bodyArr = GameObject.FindGameObjectsWithTag("ActorBody");
        foreach (GameObject bodyObj in bodyArr)
        {
            if (bodyObj.layer == LayersDefine.SpellFrontObject)
                continue;

            _toggleActorBody(bodyObj, true);
        }

        GameObject[] effArr = GameObject.FindGameObjectsWithTag("EffectObject");
        foreach (GameObject effObj in effArr)
        {
            if (!effObj.activeSelf || effObj.layer == LayersDefine.SpellFrontObject)
                continue;

            _stopEffect(effObj);
        }

        // The effect, entity-effect, jump and loot managers switch to shaded mode before Lua is
        // told the shade has begun.
        FxManager.Ins.SetShaded(true);
        EntityEffectManager.Ins.SetShaded(true);
        JumpMgr.Ins.SetShaded(true);
        LootDropMgr.Ins.SetShaded(true);

        LuaFunSet.FireEvent("BattleShowBeginShade");
    }

    private void _endFrozen()
    {
        // Restoring covers every tagged logic and body object regardless of layer; only inactive
        // effects are skipped.
        GameObject[] logicArr = GameObject.FindGameObjectsWithTag("ActorLogic");
        foreach (GameObject logicObj in logicArr)
        {
            _toggleActorLogic(logicObj, false);
        }
        GameObject[] bodyArr = GameObject.FindGameObjectsWithTag("ActorBody");
        foreach (GameObject bodyObj in bodyArr)
        {
            _toggleActorBody(bodyObj, false);
        }
        GameObject[] effArr = GameObject.FindGameObjectsWithTag("EffectObject");
        foreach (GameObject effObj in effArr)
        {
            if (!effObj.activeSelf)
                continue;

            _restoreEffect(effObj);
        }

        FxManager.Ins.SetShaded(false);
        EntityEffectManager.Ins.SetShaded(false);
        JumpMgr.Ins.SetShaded(false);
        LootDropMgr.Ins.SetShaded(false);

        LuaFunSet.FireEvent("BattleShowEndShade");
    }

    public void SetGfxQualityLevel(int lv)
    {
        GfxSetting.SetQualityLevel(lv);
        // Applies the culling mask that GfxSetting holds after the level change to the scene
        // camera.
        Camera cam = sceneCamera.GetComponent<Camera>();
        if (cam != null)
        {
            cam.cullingMask = GfxSetting.cullingMask;
        }
    }

    public int GetGfxQualityLevel()
    {
        return GfxSetting.fxQualityLevel;
    }

    public static bool AddLightmapping(GameObject obj, string prefabName)
    {
        // Appends the texture as a new lightmap slot whose index is the old array length: with 3
        // existing lightmaps, the object gets index 3. If the texture is missing, it returns false
        // and leaves lightmaps untouched. The array must be assigned back to LightmapSettings to
        // take effect.
        string lmName = string.Format("Chunk/Lightmap/{0}_Lightmap", prefabName);
        Texture2D tex = ResourceMgr.Load(lmName) as Texture2D;
        if (null == tex)
        {
            return false;
        }
        LightmapData[] lds = LightmapSettings.lightmaps;
        int ldsSize = lds.Length;
        System.Array.Resize<LightmapData>(ref lds, ldsSize + 1);
        TerrainFloor.SetLightmappingIndex(obj, ldsSize);
        lds[ldsSize] = new LightmapData();
        lds[ldsSize].lightmapFar = tex;
        LightmapSettings.lightmaps = lds;
        return true;
    }
}

using UnityEngine;
using System;

public class LootDropMgr : MonoBehaviourX
{
    public const float G = -100f;
    private LootDropMgr()
        : base()
    {
        instance = this;
    }

    private static LootDropMgr instance;
    public static LootDropMgr Ins
    {
        get
        {
            return instance;
        }
    }

    public GameObject logicRoot;

    private bool shaded = false;

    public void SetShaded(bool _shaded)
    {
        // Layer 10 is applied only to loot still in flight; when unshaded, every loot object goes
        // back to layer 0.
        if (_shaded != shaded)
        {
            shaded = _shaded;
            LootObject[] objects = GetComponentsInChildren<LootObject>();
            foreach (LootObject lootObject in objects)
            {
                if (shaded)
                {
                    if (!lootObject.stabled)
                    {
                        GameObjectHelper.ChangeLayer(lootObject.gameObject, LayersDefine.SpellFrontObject);
                    }
                }
                else
                {
                    GameObjectHelper.ChangeLayer(lootObject.gameObject, LayersDefine.Default);
                }
            }
        }
    }

    void OnBattleOver(object[] args)
    {
        //clear all loot objects
        GameObjectHelper.DestroyAllChildGameObject(gameObject);
        // Resets the flag so loot dropped in the next battle starts unshaded.
        shaded = false;
    }

    // Use this for initialization
    void Start()
    {
        scope.Listen("GameShutdown", OnBattleOver);
        scope.Listen("BattleOver", OnBattleOver);
        // listen battle state
        scope.Listen("LeaveBattleState", delegate(object[] args)
        {
            LootObject[] objects = GetComponentsInChildren<LootObject>();
            // Orders loot by screen height, highest first; the int cast treats differences under
            // one pixel as equal.
            Array.Sort(objects, delegate(LootObject x, LootObject y)
            {
                Vector3 screenXPos = Camera.main.WorldToScreenPoint(x.transform.position);
                Vector3 screenYPos = Camera.main.WorldToScreenPoint(y.transform.position);
                return (int)(screenYPos.y - screenXPos.y);
            });
            int objectCount = objects.Length;
            // Staggers the pop-up timing: with 5 objects, delta = min(0.8, 0.4) = 0.4, so delays
            // are 0, 0.4 ... 1.6 s. With 20 objects, delta is 0.2 s. With no loot the loop does
            // not run.
            float pendingDelta = Mathf.Min(4f / objectCount, 0.4f);
            for (int i = 0; i < objectCount; i++)
			{
                objects[i].SetStayPending(pendingDelta * i);
            }
        });
    }

    /********************
     * function: drop the loot object on source object's define point
     * parameters:
     *      itemAtlas: item icon atlas name
     *      itemSpriteName: item icon sprite name
     *      isDNA: is the icon bound with dna or not
     *      bgSpriteName: background icon sprite name
     *      stayPending: the pending time before loot hides
     *      killer: the killer, used to decide drop point, it can be null
     *      source: the source from where the loot is, 
     *              also used to decide drop point
     *      sourcePoint: the source point from where the item is,
     *              source and sourcePoint is used to identify the position of loot
     *      resourceName: the pops effect resource name
     *      fxName: the ground mark resource name
     */
    public void DropLoot(string itemAtlas
                            , string itemSpriteName
                            , bool isDNA
                            , string bgSpriteName
                            , float stayPending
                            , GameObject killer
                            , GameObject source
                            , string sourcePoint
                            , string resourceName
                            , string fxName)
    {
        if (null == source || null == logicRoot)
        {
            Debug.LogWarning("DropLoot with null");
            return;
        }

        //determine parent
        GameObject parent = source;

        //determine source point
        GameObject sourcePointGo = source;
        // An empty sourcePoint, or a name that is not found, falls back to the source root.
        if (sourcePoint.Length > 0)
        {
            GameObject pointGo = GameObjectHelper.FindChildByName(source, sourcePoint);
            if (null != pointGo)
            {
                sourcePointGo = pointGo;
            }
            else
            {
                Debug.LogWarning("DropLoot src[" + sourcePoint + "]@" + source.name + " not existed! Use Root.");
            }
        }

        //instantiate logic object
        GameObject dropObject = GameObject.Instantiate(logicRoot) as GameObject;
        if (null == dropObject)
        {
            return;
        }
        LootObject lootObject = dropObject.GetComponent<LootObject>();

        //initialize parameters
        GameObject objectTemplate = ResourceMgr.Load(resourceName) as GameObject;
        GameObject fxTemplate = ResourceMgr.Load(fxName) as GameObject;

        dropObject.name = itemSpriteName;
        dropObject.transform.parent = transform;
        Vector3 sourcePointPos = sourcePointGo.transform.position;
        dropObject.transform.position = sourcePointPos;

        //calculate target position, 
        //1 ~ maxOffset meters beyond the source radius
        //within maxAngle degree from the direction away from the killer
        ActorControl sourceActorControl = parent.GetComponent<ActorControl>();
        float originDistance = 1f;
        if (null != sourceActorControl)
        {
            originDistance = Mathf.Max(sourceActorControl.agentRadius, originDistance);
        }

        // The more loot lies around, the wider the fan: 10 items give 70 degrees and 3 m.
        LootObject[] cLootObjects = GetComponentsInChildren<LootObject>();
        int cLootCount = cLootObjects.Length;
        float maxAngle = Mathf.Min(70, 45 + 3 * cLootCount);
        float maxOffset = Mathf.Min(3f, 2f + 0.1f * cLootCount);

        //get a position
        Vector3 targetPosition = sourcePointPos;
        float maxSqrDist = 0f;
        int randomDropTryCount = 0;		//avoid too many random drop
        while (true)
        {
            // Throws away from the killer, or backwards from the source's facing when there is no
            // killer; y is zeroed so the spread stays flat.
            Vector3 referVector = (null != killer) ? (sourcePointPos - killer.transform.position) : (-sourcePointGo.transform.forward);
            referVector.y = 0;
            Vector3 rndVector = Quaternion.Euler(0, UnityEngine.Random.Range(-maxAngle, maxAngle), 0)
                                * (UnityEngine.Random.Range(originDistance + 1f, originDistance + maxOffset) * referVector.normalized);
            Vector3 rndPoint = sourcePointPos + rndVector;

            // The new object counts itself among the children, so it is skipped here; with no
            // other loot the result is float.MaxValue, which accepts the first try.
            float sqrDist = getMinSqrDistToOtherLootObject(rndPoint, lootObject);
            if (sqrDist > maxSqrDist)
            {
                targetPosition = rndPoint;
                maxSqrDist = sqrDist;
            }

            // Stops at the first candidate at least 1 m from all other loot, or after 6 tries,
            // keeping the best one found.
            if (maxSqrDist >= 1f * 1f)
            {
                break;
            }

            if (randomDropTryCount++ >= 5)
            {
                break;
            }
        }

        //get a proper position on the navmesh
        NavMeshHit hitResult;
        // If no navmesh lies within 5 m, the raw random point is used.
        if (NavMesh.SamplePosition(targetPosition, out hitResult, 5f, NavMesh.AllAreas))
        {
            targetPosition = hitResult.position;
        }

        //rotate the object
        dropObject.transform.LookAt(new Vector3(targetPosition.x, sourcePointPos.y, targetPosition.z));

        //calc speed
        float dropV0 = UnityEngine.Random.Range(-0.1f, 0.1f);
        // The flight time of 0.35 to 0.45 s is also random, and a positive offset also turns on
        // the spin animation.
        float dropT = 0.45f + dropV0;
        float dropV0Y = 0f;
        Vector3 deltaFromSrcToTar = targetPosition - sourcePointPos;
        // For a fall deeper than 50 m, time is found from free fall with no upward speed, t =
        // sqrt(2*dy/G); for example dy = -200 gives t = 2 s.
        if (deltaFromSrcToTar.y < -50f)
        {
            dropT = Mathf.Sqrt(2 * deltaFromSrcToTar.y / G);
        }
        else
        {
            // Solves dy = v*t + a*t^2 for v with a = -50, which is half of the -100 gravity in
            // LootObject.Update, so the arc lands on target at time t.
            dropV0Y = (deltaFromSrcToTar.y - (-50f) * dropT * dropT) / dropT;
        }
        Vector3 speed = new Vector3(deltaFromSrcToTar.x / dropT, dropV0Y, deltaFromSrcToTar.z / dropT);

        lootObject.StartDrop(itemAtlas
                , itemSpriteName
                , isDNA
                , bgSpriteName
                , stayPending
                , targetPosition
                , speed
                , dropV0 > 0f
                , objectTemplate
                , fxTemplate
                , transform.childCount /* sequence, this information is used to append depth on item icon*/);
        GameObjectHelper.ChangeLayer(dropObject, shaded ? LayersDefine.SpellFrontObject : LayersDefine.Default);
        dropObject.SetActive(true);
    }

    float getMinSqrDistToOtherLootObject(Vector3 targetPos, LootObject selfObject)
    {
        Vector2 targetPos2d = new Vector2(targetPos.x, targetPos.z);
        LootObject[] cLootObjects = GetComponentsInChildren<LootObject>();
        float minSqrDistToOtherLoot = float.MaxValue;
        for (int i = 0; i < cLootObjects.Length; i++)
        {
            if (cLootObjects[i] != selfObject)
            {
                Vector3 itemPos = cLootObjects[i].GetTargetPosition();
                Vector2 itemPos2d = new Vector2(itemPos.x, itemPos.z);
                // Measured on the xz plane against the landing spot of each other item, not where
                // it is now.
                float sqrDistX2 = (itemPos2d - targetPos2d).sqrMagnitude;
                if (sqrDistX2 < minSqrDistToOtherLoot)
                {
                    minSqrDistToOtherLoot = sqrDistX2;
                }
            }
        }
        return minSqrDistToOtherLoot;
    }
}

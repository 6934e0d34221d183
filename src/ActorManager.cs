/*
 * Keeps track of every spawned actor and dummy in the battle scene by integer ID, builds actors
 * from prefabs, and answers queries about their positions. Actor IDs count up from 1 and dummy IDs
 * count down from -10001, so GetActor serves both from one ID space and 0 means no actor. Scene
 * events set a small battle state (none, battle, idle, over), and GetFollowPoint reads it. Update
 * turns a touch or click into Lua "TouchMonster" and "BattlePointClick" events. While EnterBattle
 * has enabled syncing, SyncActorPosition pushes actor positions to Lua on every fourth call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class ActorManager : MonoBehaviourX
{
	/// <summary>
	/// SyncActorPosition records positions only on every fourth call, so with one call per frame
	/// positions go out every 4 frames.
	/// </summary>
	public const int POSITION_SYNC_FRAMES = 4;

	public const int BS_NONE = 0;
	public const int BS_BATTLE = 1;
	public const int BS_IDLE = 2;
	public const int BS_OVER = 3;

	const string BODY_COL_NAME = "p_body_col";
	const string GROUND_NAME = "p_ground";
	const string HEART_POINT_NAME = "p_heart_point";
	
	/// <summary>
	/// Set by EnterBattle and cleared by LeaveBattle and ClearAll; while false, SyncActorPosition
	/// does nothing.
	/// </summary>
	bool syncEnable = false;
	public int syncFrame = 0;
	public int syncCount = 0;
	public int gameFrame = 0;

	private int battleState = BS_NONE;

	/// <summary>
	/// Real actors, keyed by positive IDs from ACTORID.
	/// </summary>
	private Dictionary<int, GameObject> actors = new Dictionary<int, GameObject>();
	/// <summary>
	/// Dummies, keyed by IDs at or below -10001 from DUMMYID, so their keys never collide with
	/// actor keys.
	/// </summary>
	private Dictionary<int, GameObject> dummies = new Dictionary<int, GameObject>();

	/// <summary>
	/// Holds deactivated dummies with their children removed, for AddDummy to reuse.
	/// </summary>
	private List<GameObject> dummiesRecycleList = new List<GameObject>();

	private Dictionary<int, List<SyncActPos>> syncs = new Dictionary<int, List<SyncActPos>>();

    public List<SyncCheckerFrame> checkFrames = new List<SyncCheckerFrame>();

    public GameObject logicRoot;
    private static ActorManager instance = null;
    /// <summary>
    /// The instance is set when the object is constructed, so Ins returns the most recently
    /// constructed ActorManager.
    /// </summary>
    private ActorManager() { instance = this; }
	private static int ACTORID = 0;
    public static bool DEBUG_WRITE_BATTLE_RECORD = true;
    public static bool DEBUG_SHOW_VISUAL_COLLIDER = false;

    /// <summary>
    /// Set once a press has fired "TouchMonster"; it stays set while the press is held, so a held
    /// touch raises that event only on its first frame.
    /// </summary>
    private bool pressFireFocus = false;
    const int USHORT_MIN = -10000;
    
	/// <summary>
	/// Dummy IDs are handed out below this bound, and ActorDie uses it to tell a dummy ID from an
	/// actor ID.
	/// </summary>
	private static int DUMMY_ID_MAX = USHORT_MIN;
    private static int DUMMYID = DUMMY_ID_MAX;

	/// <summary>
	/// Static and only moved while a player-camp actor exists, so with no player actor
	/// UpdatePointClick raycasts against the plane's last setting.
	/// </summary>
	private static Plane playerPlane = new Plane();

	public static ActorManager Ins
	{
		get
		{
			return instance;
		}
	}

	/// <summary>
	/// Looks in actors first, then dummies; returns null when neither holds the ID.
	/// </summary>
	public GameObject GetActor(int actorId)
	{
		GameObject obj;
		if (actors.TryGetValue(actorId, out obj))
		{
			return obj;
		}

		if (dummies.TryGetValue(actorId, out obj))
		{
			return obj;
		}

		return null;
	}

    void Start()
    {
		scope.Listen("EnterBattleState", OnEnterBattleState);
		scope.Listen("LeaveBattleState", OnLeaveBattleState);
		scope.Listen("GamePlayMissionComplete", OnVictory);
		scope.Listen("GamePlayMissionFailed", OnStageMissionFailed);
		scope.Listen("GamePlayTimeOut", OnStageMissionFailed);
		scope.Listen("BattlePrepare", OnBattlePrepare);
		scope.Listen("HerosPrepareBattle", OnHerosGotoBattle);
		scope.Listen("PrepareVictory", OnPrepareVictory);
		scope.Listen("GameShutdown", (args) => this.ClearAll());
    }

	/// <summary>
	/// Drops the recorded sync data and check frames before a new battle.
	/// </summary>
	void OnBattlePrepare(params object[] args)
	{
        syncs.Clear();

        checkFrames.Clear();
	}

	void OnStageMissionFailed(params object[] args)
	{
		battleState = BS_OVER;
		WriteBattleLog();
	}

	void OnPrepareVictory(params object[] args)
	{
		battleState = BS_OVER;
	}

	void OnVictory(params object[] args)
	{
		battleState = BS_OVER;
        WriteBattleLog();
	}

	/// <summary>
	/// Once the state is BS_OVER, it stays there until EnterBattle, LeaveBattle or ClearAll resets
	/// it to BS_NONE.
	/// </summary>
	void OnEnterBattleState(params object[] args)
	{
		if (battleState == BS_OVER)
		{
			return;
		}

        battleState = BS_BATTLE;
	}

	/// <summary>
	/// Moves to idle only from BS_NONE or BS_IDLE, so this event cannot pull a running or finished
	/// battle back to idle.
	/// </summary>
	void OnHerosGotoBattle(params object[] args)
	{
		if (battleState == BS_OVER || battleState == BS_BATTLE)
		{
			return;
		}

        battleState = BS_IDLE;
	}

	void OnLeaveBattleState(params object[] args)
	{
		if (battleState == BS_OVER)
		{
			return;
		}

        battleState = BS_IDLE;
		// Only player-camp actors are told to leave battle state; dummies are not in this
		// dictionary.
		foreach (KeyValuePair<int, GameObject> goKv in actors)
        {
			ActorAttr attr = goKv.Value.GetComponent<ActorAttr>();
			if (attr.camp == CampType.CT_PLAYER)
			{
                ActorControl control = goKv.Value.GetComponent<ActorControl>();
                control.LeaveBattleState();
			}
		}
	}
	
	/// <summary>
	/// Makes each Box and Sphere collider under the "p_body_col" child visible by adding a
	/// MeshFilter and MeshRenderer that copy the mesh and material of a temporary primitive. At
	/// most one primitive is made per shape, only if that shape has a collider, and it is destroyed
	/// once copied.
	/// </summary>
	void AddVisualMeshCollider(GameObject body)
	{
		GameObject bodyCol = GameObjectHelper.FindChildByName(body, BODY_COL_NAME);
		if (bodyCol == null)
		{
            return;
		}

		GameObject boxMesh = null;
		BoxCollider[] boxCols = bodyCol.GetComponentsInChildren<BoxCollider>();
		for (int i = 0; i < boxCols.Length; ++i)
		{
			if (boxMesh == null)
			{
				boxMesh = GameObject.CreatePrimitive(PrimitiveType.Cube);
			}
			MeshFilter newMesh = boxCols[i].gameObject.AddComponent<MeshFilter>();
			newMesh.mesh = boxMesh.GetComponent<MeshFilter>().mesh;
			MeshRenderer newRender = boxCols[i].gameObject.AddComponent<MeshRenderer>();
			newRender.material = boxMesh.GetComponent<MeshRenderer>().material;
		}
		
		if (boxMesh != null)
		{
			GameObject.Destroy(boxMesh);
		}
		
		GameObject sphereMesh = null;
		SphereCollider[] sphereCols = bodyCol.GetComponentsInChildren<SphereCollider>();
		for (int i = 0; i < sphereCols.Length; ++i)
		{
			if (sphereMesh == null)
			{
				sphereMesh = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			}
			MeshFilter newMesh = sphereCols[i].gameObject.AddComponent<MeshFilter>();
			newMesh.mesh = sphereMesh.GetComponent<MeshFilter>().mesh;
			MeshRenderer newRender = sphereCols[i].gameObject.AddComponent<MeshRenderer>();
			newRender.material = sphereMesh.GetComponent<MeshRenderer>().material;
		}
		if (sphereMesh != null)
		{
			GameObject.Destroy(sphereMesh);
		}
	}

    /// <summary>
    /// Returns the new actor ID, or 0 if the prefab fails to load, before any object is created.
    /// The logicRoot copy carries ActorAttr, NavMeshAgent and ActorControl, and the loaded body
    /// goes under its "BODYROOT" child.
    /// </summary>
    public int AddActor(string prefab,                  //资源前缀
                         int actorTypeId,               //类型ID
                         float x, float y, float z,     //位置x,y,z
                         int camp,                      //阵营
                         float scale,                   //初始放缩
                         float radius,                  //占位半径
                         float acclerateSpd,            //加速
                         float augularSpd,               //角速度
                         float shadowWidth,             //marker宽度
                         float shadowHeight,            //marker高度
                         bool buildCollider,            //创建碰撞体
                         bool leanBodyByTerrain,        //跟随地形
                         int sequence,                  //初始序列
						 float heartHeight,				//击中点高度
						 float rotationX,
						 float rotationY,
						 float rotationZ,               //角度x,y,z
						 int avoidPrio,                 //避让优先级
						 float hpBarHeight              //血条高度
                         )
	{
		GameObject actorBodyPrefab = ResourceMgr.Load(prefab) as GameObject;
		if (null == actorBodyPrefab)
		{
			return 0;
		}
		
        GameObject newActor = Instantiate(logicRoot) as GameObject;
		newActor.transform.parent = base.gameObject.transform;
		
		GameObject root = newActor.transform.FindChild("BODYROOT").gameObject;

        GameObject newBody = Instantiate(actorBodyPrefab) as GameObject;
		newBody.name = "BODY";
		newBody.tag = "ActorBody";
		newBody.transform.parent = root.transform;
		// Body scale stays 1 under the root; the scale argument goes to the whole actor and to
		// particle scale.
		newBody.transform.localScale = Vector3.one;
        newBody.transform.localPosition = Vector3.zero;
	    GameObjectHelper.SetParticleScale(newBody, scale);

        GameObject shadow = newActor.transform.FindChild("GROUND/ShadowPlane").gameObject;
        shadow.transform.localScale = new Vector3(shadowWidth, shadowHeight, 1);

		Vector3 pos = new Vector3(x, y, z);
		NavMeshHit hit;
    	// Snaps the spawn point to the nearest navmesh point within 5 units; if none is found, the
    	// given position is used unchanged.
    	if (NavMesh.SamplePosition(pos, out hit, 5f, NavMesh.AllAreas))
    	{
    		pos = hit.position;
		}

        newActor.transform.localScale = new Vector3(scale, scale, scale);
        newActor.transform.rotation = Quaternion.Euler(new Vector3(rotationX, rotationY, rotationZ));
		newActor.transform.position = pos;

        ActorAttr actorAttr = newActor.GetComponent<ActorAttr>();
        actorAttr.camp = camp;
		actorAttr.actorTypeId = actorTypeId;
		// The ID is taken before control.Init and actors.Add, so ActorAttr, ActorControl and the
		// dictionary key all hold the same value.
		actorAttr.actorId = ++ACTORID;
        actorAttr.sequence = sequence;
		actorAttr.hpBarHeight = hpBarHeight;
		actorAttr.bodyRadius = radius;
		actorAttr.bodyScale = scale;
        
		NavMeshAgent agent = newActor.GetComponent<NavMeshAgent>();
		// The agent starts disabled; only its settings are filled in here.
		agent.enabled = false;
		agent.radius = radius;
		agent.acceleration = acclerateSpd;
		agent.angularSpeed = augularSpd;
		agent.stoppingDistance = 0;
		agent.avoidancePriority = avoidPrio;

		ActorControl control = newActor.GetComponent<ActorControl>();
		control.Init(ACTORID, agent, newBody.GetComponent<Animator>(), root.GetComponent<Animation>(), leanBodyByTerrain);
        
        GameObject bodyCol = GameObjectHelper.FindChildByName(newBody, BODY_COL_NAME);
		// A prefab's body collider is removed when buildCollider is false.
		if (bodyCol && !buildCollider)
        {
            Destroy(bodyCol);
        }

		GameObject groundCol = GameObjectHelper.FindChildByName(newBody, GROUND_NAME);
		if (groundCol)
		{
			// The hit point sits heartHeight world units above the "p_ground" child. Parenting
			// comes before setting the world position, so the point then moves with the ground
			// node.
			GameObject heartPoint = new GameObject(HEART_POINT_NAME);
			heartPoint.transform.localScale = Vector3.one;
			heartPoint.transform.parent = groundCol.transform;
			heartPoint.transform.position = groundCol.transform.position + new Vector3(0, heartHeight, 0);
		}
        
		actors.Add(ACTORID, newActor);

        return ACTORID;
	}

	/// <summary>
	/// Reuses the oldest pooled dummy when one exists. Only a new dummy gets the 90 degree X
	/// rotation, which a reused dummy still has from when it was created.
	/// </summary>
	public int AddDummy(float x, float y, float z, float offsetY)
    {
		GameObject newDummy;
		if (dummiesRecycleList.Count > 0)
		{
			newDummy = dummiesRecycleList[0];
			newDummy.SetActive(true);
			dummiesRecycleList.RemoveAt(0);
		}
		else 
		{
			newDummy = new GameObject("dummy");
	        newDummy.transform.parent = base.transform;
			newDummy.transform.localRotation = Quaternion.Euler(new Vector3(90, 0, 0));
		}
   
		Vector3 pos = new Vector3(x, y, z);
		NavMeshHit hit;
    	// Only the height comes from the navmesh sample; x and z stay as given. Example: with y=3,
    	// offsetY=1 and a navmesh hit at height 0.5, the dummy ends up at y=1.5; with no hit it
    	// ends up at y=4.
    	if (NavMesh.SamplePosition(pos, out hit, 5f, NavMesh.AllAreas))
    	{
			pos.y = hit.position.y + offsetY;
		}
		else
		{
			pos.y = pos.y + offsetY;
		}
        
		newDummy.transform.position = pos;

		// Decrement before use, so after a reset the first dummy gets -10001, the next -10002.
		DUMMYID--;
		dummies.Add(DUMMYID, newDummy);

		return DUMMYID;
	}

	public List<int> GetActorsByCamp(int camp)
	{
		List<int> idList = new List<int>();
		foreach (KeyValuePair<int, GameObject> goKv in actors)
        {
			ActorAttr attr = goKv.Value.gameObject.GetComponent<ActorAttr>();
			if (attr.camp == camp)
			{
				idList.Add(goKv.Key);
			}
		}
		return idList;
	}

	/// <summary>
	/// Returns 0 for dummies and unknown IDs.
	/// </summary>
	public int GetActorTypeId(int actorId)
	{
		GameObject actorObject;
		if (actors.TryGetValue(actorId, out actorObject))
		{
			ActorAttr attr = actorObject.GetComponent<ActorAttr>();
			return attr.actorTypeId;
		}
		return 0;
	}

    /// <summary>
    /// Destroys every actor, dummy and pooled dummy, but leaves the ID counters, sync state and
    /// battle state as they are.
    /// </summary>
    public void Clear()
    {
		foreach(KeyValuePair<int, GameObject> kvp in actors)
        {
            Destroy(kvp.Value);
        }

		actors.Clear();

        foreach (KeyValuePair<int, GameObject> kvp in dummies)
        {
            Destroy(kvp.Value);
        }

		dummies.Clear();

		for (int i = 0; i < dummiesRecycleList.Count; ++i)
		{
			Destroy(dummiesRecycleList[i]);
		}

		dummiesRecycleList.Clear();
    }
    
    /// <summary>
    /// An actor is destroyed outright. A dummy is deactivated, stripped of its children and pooled
    /// for AddDummy; the else branch is reached only for dummy IDs, because GetActor found the
    /// object.
    /// </summary>
    public void DestroyActor(int actorId)
    {
		GameObject myGo = GetActor(actorId);
    	if (myGo != null)
		{
			if (actors.Remove(actorId))
			{
				Destroy(myGo);
			}
			else 
			{
				dummies.Remove(actorId);
				myGo.SetActive(false);
				GameObjectHelper.DestroyAllChildGameObject(myGo);

				dummiesRecycleList.Add(myGo);
			}
		}
	}

    public void ActorDie(int actorId)
    {
		GameObject go = GetActor(actorId);
		
		// Dummy IDs are at or below -10000, so they are refused before any component lookup.
		if(actorId <= DUMMY_ID_MAX)
		{
			Debug.LogWarning("Why Dummy Die? of "  + actorId);
			return;
		}

		if (go != null)
		{
			ActorAttr attr = go.GetComponent<ActorAttr>();
			if (attr)
			{
				attr.alive = false;
			}

			ActorControl control = go.GetComponent<ActorControl>();
			if (control)
			{
				control.SetWalkEnable(false);
			}

			// Hides the actor's "GROUND" child, which holds the shadow plane set up in AddActor.
			GameObject ground = GameObjectHelper.FindDirectChildByName(go, "GROUND");
			if (ground)
			{
				ground.SetActive(false);
			}
		}
	}

    /// <summary>
    /// Picks the living player-camp actor with the lowest sequence. On equal sequences the first
    /// one in dictionary order wins, because the test is strictly less. Sequences of 1000000 or
    /// more are never chosen.
    /// </summary>
    public GameObject GetFollowActor()
    {
		int minSeq = 1000000;
        GameObject followObject = null;
        foreach (KeyValuePair<int, GameObject> goKv in actors)
        {
			ActorAttr attr = goKv.Value.GetComponent<ActorAttr>();
			if (attr.camp == CampType.CT_PLAYER && attr.alive && attr.sequence < minSeq)
			{
                minSeq = attr.sequence;
				followObject = goKv.Value;
			}
        }

        return followObject;
    }

	/// <summary>
	/// Averages the positions of living player-camp actors; with none, it returns the zero vector.
	/// </summary>
	public Vector3 GetFriendActorCenter()
	{
		Vector3 pos = Vector3.zero;
		int count = 0;
		foreach (KeyValuePair<int, GameObject> goKv in actors)
        {
			ActorAttr attr = goKv.Value.GetComponent<ActorAttr>();
			if (attr.camp == CampType.CT_PLAYER && attr.alive)
			{
				pos += attr.transform.position;
				count++;
			}
        }

		if (count > 0)
		{
			return pos / count;
		}
		return pos;
	}

	public int GetBattleState()
	{
		return battleState;
	}

    /// <summary>
    /// Returns zero when the battle is over or no follow actor exists, and the follow actor's
    /// position when idle. Otherwise it returns the centre of the bounding box around living,
    /// AI-awake actors within raidus of that actor.
    /// </summary>
    public Vector3 GetFollowPoint(float raidus)
    {
		GameObject followActor = GetFollowActor();
		if (battleState == BS_OVER || followActor == null)
		{
            return Vector3.zero;
		}

		Vector3 followPoint = followActor.transform.position;
		if (battleState == BS_IDLE)
		{
			return followPoint;
		}

        // These sentinels stay unchanged if no actor qualifies (for example, the follow actor is
        // not AI-awake), and then the midpoint is (100000 + -100000) * 0.5 = 0 on each axis.
        Vector3 min = new Vector3(100000, 100000, 100000);
        Vector3 max = new Vector3(-100000, -100000, -100000);

		Vector3 pos;

		foreach (KeyValuePair<int, GameObject> goKv in actors)
        {
			pos = goKv.Value.transform.position;
			float dist = Vector3.Distance(pos, followPoint);
			if (dist > raidus)
			{
                continue;
			}

			ActorAttr attr = goKv.Value.GetComponent<ActorAttr>();
			if (!attr.alive || !attr.aiAwake)
			{
                continue;
			}

			if (pos.x < min.x)
			{
				min.x = pos.x;
			}
			if (pos.x > max.x)
			{
				max.x = pos.x;
			}

			if (pos.y < min.y)
			{
				min.y = pos.y;
			}
			if (pos.y > max.y)
			{
				max.y = pos.y;
			}

			if (pos.z < min.z)
			{
				min.z = pos.z;
			}
			if (pos.z > max.z)
			{
				max.z = pos.z;
			}
		}

		Vector3 middle = (min + max) * 0.5f;
		return middle;
    }

    /// <summary>
    /// Both EnterBattle and LeaveBattle clear the scene without resetting ACTORID, so actor IDs
    /// keep increasing across battles until ClearAll runs.
    /// </summary>
    public void EnterBattle()
    {
        Clear();
		syncEnable = true;
		syncs.Clear();
		gameFrame = 0;
		syncFrame = 0;
		battleState = BS_NONE;
    }
    
    public void LeaveBattle()
    {
        Clear();
		syncEnable = false;
		syncs.Clear();
		gameFrame = 0;
		syncFrame = 0;
		battleState = BS_NONE;
    }
    
	private void RecordBattle()
	{
		// Only actors whose SyncPosition returns true are sent, and Lua is called only when at
		// least one position was collected.
		List<SyncActPos> posList = new List<SyncActPos>(128);
        foreach (KeyValuePair<int, GameObject> goKv in actors)
		{
            ActorControl ac = goKv.Value.GetComponent<ActorControl>();
            SyncActPos sp = new SyncActPos();
            if (ac.SyncPosition(out sp.id, out sp.pos))
            {
                posList.Add(sp);
            }
		}
        if (posList.Count > 0)
        {
            LuaFunSet.SetActorsPosition(posList);
        }
	}

	/// <summary>
	/// Example: calls 1 to 3 only raise syncCount; the 4th resets it to 0, records positions and
	/// advances syncFrame.
	/// </summary>
	public void SyncActorPosition()
    {
		if (!syncEnable)
		{
			return;
		}

		syncCount++;

		if (syncCount < POSITION_SYNC_FRAMES)
		{
			return;
		}
        
		syncCount = 0;

		RecordBattle();

		syncFrame++;
    }

	public void SaveGameReport(int sceneId, int heroId1, int heroId2, int heroId3, int heroId4, int heroId5)
	{
		WriteBattleLog();
	}
	
	/// <summary>
	/// Walks up the parents until a transform with ActorAttr is found, so a hit on any child
	/// collider maps to its actor. It returns 0 when no ancestor has one.
	/// </summary>
	private int GetActorIdByChild(Transform t)
	{
        while (t != null)
        {
        	ActorAttr actor = t.GetComponent<ActorAttr>();
        	if (actor != null)
        	{
        		return actor.actorId;
        	}

        	t = t.transform.parent;
        }
        return 0;
	}

    private void UpdateFireFocus(Vector3 clickPos)
    {
        Ray ray = Camera.main.ScreenPointToRay(clickPos);
        RaycastHit[] rayHits = Physics.RaycastAll(ray);
        // Holds up to 5 distinct actor IDs in hit order, and unused slots stay 0, so the event
        // always receives five values.
        int[] hitActorIds = new int[5];
        int hitCount = 0;
		foreach (RaycastHit rayHit in rayHits)
        {
            if (rayHit.collider == null)
            {
                continue;
            }

            if (rayHit.collider.gameObject == null)
            {
                continue;
            }

            int actorId = GetActorIdByChild(rayHit.collider.gameObject.transform);
            if (actorId == 0)
            {
            	continue;
            }

            bool found = false;
            for (int i = 0; i < hitCount; ++i)
            {
                if (hitActorIds[i] == actorId)
                {
                    found = true;
                    break;
                }
            }

            if (found)
            {
                continue;
            }

            // The loop stops once five actors are collected; later hits are ignored.
            hitActorIds[hitCount++] = actorId;
            
            if (hitCount >= hitActorIds.Length)
            {
                break;
            }
        }
        pressFireFocus = true;
        LuaFunSet.FireEvent("TouchMonster", hitActorIds[0], hitActorIds[1], hitActorIds[2], hitActorIds[3], hitActorIds[4]);
    }

    /// <summary>
    /// Acts only while SceneManager reports no frozen count. It intersects the click ray with a
    /// horizontal plane at the first player actor's height, then raises "BattlePointClick" only if
    /// a navmesh point lies within 5 units of the hit.
    /// </summary>
    private void UpdatePointClick(Vector3 clickPos)
    {
		if (SceneManager.Ins.FrozenCount == 0)
        {
			foreach (KeyValuePair<int, GameObject> goKv in actors)
	        {
				if (goKv.Value.GetComponent<ActorAttr>().camp == CampType.CT_PLAYER)
				{
		            playerPlane.SetNormalAndPosition(Vector3.up, goKv.Value.gameObject.transform.position);
		            break;
				}
			}
			
			float dist = 0;
			Ray ray = Camera.main.ScreenPointToRay(clickPos);
			if (!playerPlane.Raycast(ray, out dist))
            {
            	return;
            }
			Vector3 pos = ray.GetPoint(dist);
			NavMeshHit hit;
        	if (NavMesh.SamplePosition(pos, out hit, 5f, NavMesh.AllAreas))
        	{
        		pos = hit.position;
				LuaFunSet.FireEvent("BattlePointClick", pos.x, pos.y, pos.z);
			}
        }
    }

    public void Update()
    {
        BenchHelper.Update();

		bool press = false;
		Vector3 clickPos = Vector3.zero;

        // A single touch counts on every frame it is held, whereas the mouse counts only on the
        // frame its button goes down. Two or more touches count only when the mouse button also
        // goes down that frame.
        if (Input.touchCount == 1)
        {
            press = true;
            clickPos = Input.GetTouch(0).position;
        }
        else if (Input.GetMouseButtonDown(0))
        {
            press = true;
            clickPos = Input.mousePosition;
        }

        if (!press)
		{
            pressFireFocus = false;
            return;
		}

		if (Camera.main == null)
		{
            pressFireFocus = false;
            return;
		}

		// A click that lands on UI clears the held-press flag, and no world events are raised.
		if (UICamera.Raycast(clickPos))
		{
            pressFireFocus = false;
            return;
		}

        if (!pressFireFocus)
        {
            UpdateFireFocus(clickPos);
        }

		// Runs on every pressed frame, not just the first, so a held touch keeps sending point
		// clicks.
		UpdatePointClick(clickPos);
    }

    public void WriteBattleLog()
    {
        
    }

	public void SyncCheckFrame(string info, int frameId, int subFrameId)
	{
        
	}

	public void WriteCheckLog()
	{
        
	}
	
	public void WriteFile(string content, string filename)
	{
        
	}

	/// <summary>
	/// Unlike Clear, this also resets both ID counters, so the next actor is 1 and the next dummy
	/// is -10001. It also resets sync counters and the battle state.
	/// </summary>
	public void ClearAll()
	{
		Clear();
        ACTORID = 0;
		DUMMY_ID_MAX = USHORT_MIN;
        DUMMYID = DUMMY_ID_MAX;
		syncEnable = false;
		syncFrame = 0;
		syncCount = 0;
		battleState = BS_NONE;
	}

	public void SetActorPosInReplayMode(int actorId, double x, double y, double z)
	{
		if (actors.ContainsKey(actorId))
		{
			GameObject actor = actors[actorId];
			actor.transform.position = new Vector3((float)x, (float)y, (float)z);
		}
	}

	/// <summary>
	/// Replaces only the Y angle of the local rotation and keeps X and Z from the current Euler
	/// angles.
	/// </summary>
	public void SetActorRotationY(int actorId, double y)
	{
		if (actors.ContainsKey(actorId))
		{
			GameObject actor = actors[actorId];
			Vector3 euler = actor.transform.localRotation.eulerAngles;
			actor.transform.localRotation = Quaternion.Euler(new Vector3(euler.x, (float)y, euler.z));
		}
	}

	public void WriteProto(string filename, byte[] buffer)
	{
	}

	public byte[] ReadProto(string filename)
	{
		return null;
	}

	public int GetActorCount()
	{
		return actors.Count;
	}

	/// <summary>
	/// Returns the height of the actor closest to pos in 3D distance, or 0 when there are no
	/// actors.
	/// </summary>
	public float GetNearestActorPositionY(Vector3 pos)
	{
		float posY = 0;
		float minDist = float.MaxValue;
		foreach (KeyValuePair<int, GameObject> goKv in actors)
        {
			float dist = Vector3.Distance(goKv.Value.transform.position, pos);
			if (dist < minDist)
			{
				minDist = dist;
				posY = goKv.Value.transform.position.y;
			}
		}
		return posY;
	}

}

/*
 * Queues floating blood pop-ups per actor and shows them when their time comes, reusing inactive
 * children as a pool. The static PlayBlood forwards to the single instance; _PlayBlood stamps each
 * task with an absolute show time, spaced at least MIN_INTERVAL apart per actor. Update turns due
 * tasks into active children, and the BattleOver and GameShutdown events wipe the pool, queue and
 * spacing history together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// 允许的来自伤害信息的最小间隔
public class BloodManager : MonoBehaviourX
{
    private BloodManager()
    {
        // The constructor registers the singleton; until it runs, PlayBlood calls are silently
        // dropped.
        instance = this;
    }
    private static BloodManager instance = null;
    private const float MIN_INTERVAL = 0.1f;
    public static BloodManager Ins { get { return instance; } }

    private GameObject bloodTemplate;
    void Start()
    {
        scope.Listen("BattleOver", OnBattleOver);
        scope.Listen("GameShutdown", OnBattleOver);
    }

    void OnBattleOver(object[] args)
    {
        ClearAll();
    }

    void ClearAll()
    {
        GameObjectHelper.DestroyAllChildGameObject(this.gameObject);
        task.Clear();
        actorLastTaskTime.Clear();
        NGUITools.SetActiveChildren(this.gameObject, false);
    }

    public void Update()
    {
        if (task.Count <= 0)
            return;


        // Walks backwards so RemoveAt(i) does not shift entries still to be visited.
        for (int i = task.Count - 1; i >= 0; --i )
        {
            Task t = task[i];
            if (Time.time < t.delay)
                continue;

            int n = this.transform.childCount;
            GameObject go = null;
            // The first inactive child serves as a free pool slot; a new one is instantiated only
            // when none is free.
            for(int j = 0; j < n; ++j)
            {
                GameObject child = this.transform.GetChild(j).gameObject;
                if(!child.activeSelf)
                {
                    go = child;
                    break;
                }
            }

            if(null == go)
            {
                if(null == bloodTemplate)
                {
                    bloodTemplate = (GameObject)ResourceMgr.Load(UIDefine.BLOOD_PREFAB);
                    if(null == bloodTemplate)
                    {
                        // If the prefab cannot load, the frame ends here and this task and older
                        // ones stay queued for the next Update.
                        return;
                    }
                }

                go = UnityEngine.Object.Instantiate(bloodTemplate) as GameObject;
                go.transform.parent = this.transform;

                go.layer = LayersDefine.Ngui;
                go.transform.localScale = Vector3.one;
            }

            BloodUp up = go.GetComponent<BloodUp>();
            bool enable = up.initBlood(t.actorId, t.bloodType, t.text);
            // When initBlood reports false the object stays inactive, so it remains free for the
            // next task.
            NGUITools.SetActiveSelf(go, enable);

            task.RemoveAt(i);
        }
    }

    private class Task
    {
        public int actorId;
        public int bloodType;
        public string text;
        public float delay;
    }

    void _PlayBlood( int id, int type, string text, float delay)
    {
        Task t = new Task();
        t.actorId = id;
        t.bloodType = type;
        t.text = text;
        t.delay = Time.time + delay;

        float lastTaskTime = 0f;
        // Example: actor 7 last queued for 5.00, new request at time 5.03 with delay 0 gives 5.03
        // < 5.10, so it is pushed to 5.10 and 5.10 becomes the new mark.
        if(actorLastTaskTime.TryGetValue(id, out lastTaskTime))
        {
            if(t.delay < lastTaskTime + MIN_INTERVAL )
            {
                t.delay = lastTaskTime + MIN_INTERVAL;
            }
            actorLastTaskTime[id] = t.delay;
        }
        else
        {
            actorLastTaskTime.Add(id, t.delay);
        }

        task.Add(t);
    }

    public static void PlayBlood( int id, int type, string text, float delay)
    {
        if(instance)
        {
            instance._PlayBlood(id, type, text, delay);
        }
    }

    private List<Task> task = new List<Task>();
    private Dictionary<int, float> actorLastTaskTime = new Dictionary<int, float>();
}

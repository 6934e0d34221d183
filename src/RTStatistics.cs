/*
 * Refreshes the FPS readout in this object's UILabel about once per real-time second. When the
 * static showMoreInfo is set, it also shows the actor count and the Mono used, Mono heap and total
 * allocated memory.
 */
using UnityEngine;

public class RTStatistics : MonoBehaviour
{
    public static bool showMoreInfo = false;
    private UILabel label;

    // Use this for initialization
    void Start()
    {
        label = gameObject.GetComponent<UILabel>();
    }

    float lastTime = 0.0f;
    // Update is called once per frame
    void Update()
    {
        // realtimeSinceStartup ignores Time.timeScale, so the refresh interval stays one second
        // when the game is paused or slowed.
        if (Time.realtimeSinceStartup > lastTime + 1.0f)
        {
            lastTime = Time.realtimeSinceStartup;
            uint fps = GameManager.fps;
            if (showMoreInfo)
            {
                // Values are whole megabytes, truncated, so 3,500,000 bytes shows as 3M.
                int MonoMemorySize = (int)(UnityEngine.Profiler.GetMonoUsedSize() / (1024 * 1024));
                int MonoHeapSize = (int)(UnityEngine.Profiler.GetMonoHeapSize() / (1024 * 1024));
                int TotalAllocatedMemory = (int)(UnityEngine.Profiler.GetTotalAllocatedMemory() / (1024 * 1024));
                int actorCount = ActorManager.Ins.GetActorCount();
                label.text = string.Format("FPS: {0}, actor={1}\r\nuse: {2}M, heap: {3}M, alloc:{4}M", fps, actorCount, MonoMemorySize, MonoHeapSize, TotalAllocatedMemory);
            }
            else
            {
                label.text = "FPS: " + fps;
            }
        }
    }
}

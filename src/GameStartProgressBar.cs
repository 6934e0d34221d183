/*
 * Shows the startup progress bar. Show creates a host object that survives scene loads, and its
 * component loads the bar prefab under the UI root. The fill is scaled to values from
 * GameStartProgressValue events. On ClearGameStartProgressBar the component destroys both itself
 * and the prefab.
 */
using UnityEngine;

public class GameStartProgressBar : MonoBehaviourX
{
    GameObject progressBarRoot = null;
    GameObject progressBar = null;

    public GameStartProgressBar()
    {

    }

    void Awake() 
    {
        // 跨场景生存
        GameObject.DontDestroyOnLoad(this.gameObject);

        scope.Listen("GameStartProgressValue", (args) =>
        {
            // The argument must be a boxed float. Values that arrive before Start has found the
            // fill object are dropped.
            float value = (float)args[0];
            SetLoadingUIProgress(value);
        });

        scope.Listen("ClearGameStartProgressBar", (args) =>
        {
            GameObject.Destroy(this.gameObject);
            // The prefab lives under the UI root, not under this object, so it needs its own
            // Destroy.
            if (progressBarRoot != null)
            {
                GameObject.Destroy(progressBarRoot);
            }
        });
    }

    void Start()
    {
        progressBarRoot = GameObjectHelper.AddProefabToUIRoot("Internal/Loading/ProgressBarUI");
        if (progressBarRoot)
        {
            this.progressBar = GameObjectHelper.FindChildByName(progressBarRoot, "progress_100");
        }
        
        SetLoadingUIProgress(0f);
    }

    private void SetLoadingUIProgress(float value)
    {
        // The fill's x scale is the clamped value, e.g. 1.3 becomes 1.0 and 0.4 scales the fill to
        // 40 percent width.
        float realValue = Mathf.Clamp(value, 0.0f, 1.0f);
        if (this.progressBar != null)
        {
            this.progressBar.transform.localScale = new Vector3(realValue, 1.0f, 1.0f);
        }
    }

    //--------------------------------------------------
    // 静态方法
    //--------------------------------------------------
    public static void Show()
    {
        GameObject obj = new GameObject("__GameStartProgressBar__");
        obj.AddComponent<GameStartProgressBar>();
    }
}

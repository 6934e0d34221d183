/*
 * Waits for the SDK. Once the SDK reports ready and more than 1.5 s of real time have passed since
 * Start, the component destroys its own object and fires CompanyLogoPlayFinish. Meanwhile, after
 * 1.5 s, OnGUI draws a tip text that fades in.
 */
using UnityEngine;

public class PlayCompanyLogoWaitSDKReady : MonoBehaviour
{
    // 连接服务器中, 显示时间控制
    private const float CONNECTING_HIDE_TIME = 1.5f;

    // 基本Logo显示时间控制
    private const float LOGO_SHOW_MIN_TIME = 1.5f;

    //--------------------------------------------------
    // 内部变量
    //--------------------------------------------------
    private GameObject companyLogoUI = null;
    private float startTime = -1;

    //--------------------------------------------------
    // 唯一入口
    //--------------------------------------------------
    void Start()
    {
        startTime = Time.realtimeSinceStartup;
    }

    //--------------------------------------------------
    // 逻辑操作
    //--------------------------------------------------
    void Update()
    {
        if ( SDKReceiver.IsSDKReady() ) // 第一次玩家要和SDK有交互
        {
            float showTime = Time.realtimeSinceStartup - startTime;

            // Both the SDK check and the minimum time must hold, so a fast SDK still waits out the
            // 1.5 s. Destroy takes effect at the end of the frame, so the event below still fires.
            if ( showTime > LOGO_SHOW_MIN_TIME )
            {
                if (this.companyLogoUI != null)
                {
                    Destroy(this.companyLogoUI);
                    this.companyLogoUI = null;
                }
                Destroy(this.gameObject);

                // 释放游戏资源
                Eventer.Fire("CompanyLogoPlayFinish");
            }
        }

    }

    void OnGUI()
    {
        float showTime = Time.realtimeSinceStartup - startTime;

        if ( showTime > LOGO_SHOW_MIN_TIME )
        {
            // Font size is a thirtieth of the screen height with a floor of 15, e.g. 36 at 1080 px
            // but 15 at 360 px.
            int labelFontSize = (Screen.height) / 30;
            if (labelFontSize < 15) labelFontSize = 15;

            // Alpha is the time past CONNECTING_HIDE_TIME clamped to 0..1, so the tip fades in
            // over one second and is half opaque at 2.0 s. These settings change the shared GUI
            // skin's label style.
            float showConnectingTips = (showTime - CONNECTING_HIDE_TIME);
            GUI.skin.label.normal.textColor = new Color(0, 0, 0, Mathf.Clamp(showConnectingTips, 0, 1));
            GUI.skin.label.fontSize = labelFontSize;
            GUI.skin.label.alignment = TextAnchor.LowerCenter;

            // 写到 16:9 的某个区段
            float height = Screen.width * 9.0f / 16.0f;
            float offsetY = (Screen.height - height) * 0.5f;
            GUI.Label(new Rect(0, offsetY - 25, Screen.width, height), LanguageRes.RECONNECT_SERVER_TIPS);
        }
    }

    public static void Play()
    {
        GameObject obj = new GameObject("__PlayCompanyLogoWaitSDKReady__");
        obj.AddComponent<PlayCompanyLogoWaitSDKReady>();
    }
}

/*
 * Drives game startup and the later procedure switches. Start keeps the component disabled until
 * the company logo finishes. An OBB check then leads to OnGameDataReady, which starts the
 * StartMainLogic coroutine: it initialises Lua, binds events and, in release builds, releases
 * files or begins the version check, and StartGameLogic then loads packages, UI resources and Lua.
 * Later switches come from events that change nextState, and Update applies one state change per
 * frame. While the state is GPS_GAME, Update ticks sockets, Lua and resources. Update also counts
 * frames for a per-second rate with a ten-entry history.
 */
using System.Security;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 全局管理与监控器
/// </summary>
public class GameManager : MonoBehaviourX
{
    public string VersionConfigURL = string.Empty;
    public string BinaryVersion = string.Empty;
    public string GameId = string.Empty;

    //
    // 系统默认文件
    //
    public TextAsset InnerI18NConfig;
    public TextAsset InnerLanguageTable;

    /// <summary>
    /// Both states start equal, so Update makes no transition until an event changes nextState.
    /// </summary>
    private GameProcedureState currentState = GameProcedureState.GPS_GAME;
    private GameProcedureState nextState = GameProcedureState.GPS_GAME;

    /// <summary>
    /// Holds the result of VfsHelper.InitConfig and is read by StartMainLogic. It stays 0 outside
    /// release mode, and any non-zero value stops startup with a GameVersionInitFailed event.
    /// </summary>
    private int initRetCode = 0;

    private static CALLBACK ck;

    GameManager()
	{
        instance = this;
    }

    //--------------------------------------------------
    private static GameManager instance = null;
    public static GameManager Ins
    {
        get
        {
            return instance;
        }
    }

    //--------------------------------------------------
    // 监控器
    //--------------------------------------------------
    private static uint _gameFrame = 0;
    public static uint gameFrame { get { return _gameFrame; } }

    private static uint _fpsCount = 0;
    private static float _lastTime = 0F;
    private static uint _fps = 0;
    public static uint fps
    {
        get
        {
            return _fps;
        }
    }

    private static List<uint> _fpsRecord = new List<uint>();
    public static List<uint> fpsRecord
    {
        get
        {
            return _fpsRecord;
        }
    }

	//--------------------------------------------------
	// 唯一入口
	//--------------------------------------------------
	void Awake()
    {
    }

    void Start()
    {
        // Disabling the component stops Update, so frame counting and the state machine wait until
        // the logo has finished.
        this.enabled = false;

        Debug.LogWarning(string.Format("VID={0}", SDKReceiver.GetSdkSpecVersionId()));

        scope.Listen("CompanyLogoPlayFinish", (args) =>
        {
            this.enabled = true;
            AfterCompanyLogo();
        });
        PlayCompanyLogoWaitSDKReady.Play();
    }

    private void AfterCompanyLogo()
    {
        SDKSender.SendSDKCommand("ShowGradeSign");
        // An existing OBB continues startup, while a freshly installed one restarts the app
        // instead.
        scope.Listen("OBBFileExisted", (args) =>
        {
            OnGameDataReady();
        });
        scope.Listen("OBBFileInstalled", (args) =>
        {
            SystemUtils.RestartApp();
        });

        Eventer.Fire("OBBFileCheck");
    }

    //--------------------------------------------------
    // 游戏资源包已经准备好, 但是否有版本更新还需要检查, 且要释放资源包中的文件
    //--------------------------------------------------
    void OnGameDataReady()
    {
        if (BuildSetting.ReleaseMode)
        {
            this.initRetCode = VfsHelper.InitConfig();
        }

        this.enabled = true;
        StartCoroutine(StartMainLogic());
    }

    //--------------------------------------------------
    // 启动主要逻辑
    //--------------------------------------------------
    IEnumerator StartMainLogic()
    {
        // 初始化Lua
        Singleton<LuaManager>.Ins.Init();

        // 虚拟磁盘管理器后台辅助器
        VfsManagerEditorHelper.SetupEditorHelper();

        // 绑定事件
        BindEvents();

        // Only release builds go through file release and the version check; other builds call
        // StartGameLogic directly.
        if (BuildSetting.ReleaseMode)
        {
            // 为了上面的日志有效时间，加载进度条延时加载
            if (initRetCode != 0)
            {
                Eventer.Fire("GameVersionInitFailed", initRetCode);
            }
            else
            {
                // The config is read: bug reports go to its address from here on.
                gameObject.AddComponent<BugReport>();

                /// 释放文件
                GameStartProgressBar.Show();
                
                // 显示之后再做后面的处理
                yield return new WaitForEndOfFrame();

                // When files must be released, ReleaseFileProcedure takes over. Otherwise the bar
                // is set to that procedure's progress value and, one frame later,
                // EnterVersionUpdateCheck is fired; BindEvents handles that event.
                if (VfsHelper.IsNeedReleaseFile())
                {
                    ReleaseFileProcedure.Run();
                }
                else
                {
                    Eventer.Fire("GameStartProgressValue", ReleaseFileProcedure.ReleaseFileProgress);
                    yield return new WaitForEndOfFrame();

                    Eventer.Fire("EnterVersionUpdateCheck");
                }
            }
        }
        else
        {
            GameLog.Procedure("GameManager: Not Release Version, start immediate...");
            StartGameLogic();
        }
    }

    //--------------------------------------------------
    // Update
    //--------------------------------------------------
    void Update()
    {
        _gameFrame++;
        _fpsCount++;
        // Sampling uses real time. Once more than a second has passed, the frames counted since
        // the last sample become fps, e.g. 58 frames in 1.02 s gives 58. The window restarts at
        // the sample time, not at the previous mark plus one second.
        if (Time.realtimeSinceStartup > _lastTime + 1F)
        {
            _lastTime = Time.realtimeSinceStartup;
            _fps = _fpsCount;
            _fpsCount = 0;

            _fpsRecord.Add(_fps);
            // Only the last ten samples are kept, and the oldest is removed first.
            if (_fpsRecord.Count > 10)
            {
                _fpsRecord.RemoveAt(0);
            }
        }

        // One transition happens per frame. GPS_RELOGIN clears the environment and moves to
        // GPS_LOAD_GAME, which shows the loading UI and moves to GPS_GAME_READY, then to GPS_GAME,
        // whose entry calls StartGameLogic. So StartGameLogic runs three frames after the relogin
        // is applied.
        if (nextState != currentState)
        {
            currentState = nextState;
            if (currentState == GameProcedureState.GPS_GAME)
            {
                GameLog.Procedure("GameManager: Update switch to game state...");
                StartGameLogic();
            }
            else if (currentState == GameProcedureState.GPS_AUTO_PATCH)
            {
                _PrepareAutoPatch();
            }
            else if (currentState == GameProcedureState.GPS_RELOGIN)
            {
                _ClearEnv();
                nextState = GameProcedureState.GPS_LOAD_GAME;
            }
            else if (currentState == GameProcedureState.GPS_LOAD_GAME)
            {
                UIHelper.PresentLoadingUI();
                nextState = GameProcedureState.GPS_GAME_READY;
            }
            else if (currentState == GameProcedureState.GPS_GAME_READY)
            {
                nextState = GameProcedureState.GPS_GAME;
            }
        }

        // Because both states start as GPS_GAME, these per-frame updates run from the moment the
        // component is enabled, and they pause during any other state.
        if (currentState == GameProcedureState.GPS_GAME)
        {
            BaseSocketManager.Update();
            Singleton<LuaManager>.Ins.UpdateLua();
            ResourceMgr.Update();
        }
    }

    //--------------------------------------------------
    private void StartGameLogic()
    {
        GameLog.Procedure("StartGameLogic...");

        if (BuildSetting.ReleaseMode)
        {
            // load game res patch packages
            Singleton<VFSManager>.Ins.LoadAllPackage();
            Singleton<ResourceMgr>.Ins.LoadAllPackage();
        }

        // load ui resource
        Singleton<UIRes>.Ins.LoadResource();

        // load game scenario
        Singleton<LuaManager>.Ins.StartLua();

        // 清理掉进度条
        Eventer.Fire("ClearGameStartProgressBar");
    }

    private void _PrepareAutoPatch()
    {
        this._ClearEnv();
        this._EnterAutoPatch();
    }

    /// <summary>
    /// Tears down the running game for relogin or patching. It hides the input mask if present,
    /// loads the Empty scene and fires GameShutdown, then clears logic UI, pending async loads,
    /// socket state and loaded Lua functions.
    /// </summary>
    private void _ClearEnv()
    {
        GameObject handleMask = GameObjectHelper.Find("_ROOT/_UI_ROOT/_HANDLE_MASK_PANEL");
        if (handleMask != null)
        {
            NGUITools.SetActive(handleMask, false);
        }

        Application.LoadLevel("Empty");

        Eventer.Fire("GameShutdown");
        UIHelper.ClearAllLogicUI();

        ResourceMgr.ClearAsyncLoad();

        BaseSocketManager.Reset();
        LuaFunSet.Unload();
    }

    private void _EnterAutoPatch()
    {
        // 补丁包升级处理
        UIHelper.RemoveLoadingUI();
        // Load Res package
        Singleton<ResourceMgr>.Ins.LoadAllPackage();
        Eventer.Fire("EnterVersionCheck");
    }

    private void BindEvents()
    {
        // The first three handlers only set nextState, and the switch happens in the next Update.
        // If several of them fire in one frame, only the last one's state is applied.
        scope.Listen("SwitchToAutoPatchProcedure", (args) =>
        {
            this.nextState = GameProcedureState.GPS_AUTO_PATCH;
            GameLog.Procedure("GameManager: Prepare switch to autoPatch procedure...");
        });

        scope.Listen("VersionUpdateFinished", (args) =>
        {
            nextState = GameProcedureState.GPS_LOAD_GAME;
            GameLog.Procedure("GameManager: Prepare switch to game procedure...");
        });

        scope.Listen("SwitchToRelogin", (args) =>
        {
            nextState = GameProcedureState.GPS_RELOGIN;
            GameLog.Procedure("GameManager: Prepare switch to relogin procedure...");
        });

        scope.Listen("EnterVersionUpdateCheck", (args) =>
        {
            // Setting both states to GPS_AUTO_PATCH means Update sees no change, so
            // _PrepareAutoPatch and its _ClearEnv do not run on this first check; patching is
            // entered directly instead.
            if (BuildSetting.FirstRunCheckVersionUpdate)
            {
                this.currentState = GameProcedureState.GPS_AUTO_PATCH;
                this.nextState = GameProcedureState.GPS_AUTO_PATCH;
                this._EnterAutoPatch();
            }
            else
            {
                GameLog.Procedure("GameManager: Not FirstRunCheckVersionUpdate, start immediate...");
                this.StartGameLogic();
            }
        }
        );
    }
}

/*
 * Drives the patch screen from Eventer events. EnterVersionCheck resets the counters and
 * instantiates the prefab under _ROOT/_UI_ROOT, and LeaveVersionCheck destroys it. Most handlers
 * return early when no UI is loaded. Per-file progress is matched by URL against
 * CurrentDownloadFile. Overall progress comes from DownloadTotalNum and CurrentDownloadNum.
 * Version-init failures take a separate path: OnGUI draws the text with a font loaded from an
 * asset bundle, with no prefab needed. The component is enabled only after a successful LoadUI or
 * a failure hint, so OnGUI runs only then.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// 通过事件回调来驱动UI界面显示
/// </summary>
public class AutoPatchUI : MonoBehaviourX
{
	GameObject UIObject = null;
	UILabel FileProgressPrecent = null;
	UISlider FileProgressBar = null;
	UILabel FileProgressName = null;

	/// <summary>
	/// URL of the file in progress; progress events for any other URL are ignored.
	/// </summary>
	string CurrentDownloadFile = null;
	/// <summary>
	/// Byte size from StartDownloadingFile, used for the size text.
	/// </summary>
	long CurrentDownloadFileSize = 0;

	GameObject ProgressMain = null;	// 下载中界面对象
	GameObject InstallNewBinaryBtn = null; // 需要更新新的APP包提示根节点
	GameObject UpdateQuaryDialog = null; // 提示用户下载确认
	UILabel Hint = null;

	/// <summary>
	/// Total files from StartVersionPatchTask, and files finished so far; both are reset on
	/// EnterVersionCheck.
	/// </summary>
	int DownloadTotalNum = 0;
	int CurrentDownloadNum = 0;

	/// <summary>
	/// Filled from the first argument of VersionNeedInstallNewBinary and opened by the install
	/// button.
	/// </summary>
	string installUrl = string.Empty;
	const int guiFontSize = 35;
	GUIStyle guiStyle = new GUIStyle();
	Font guiFont = null;
	/// <summary>
	/// A non-empty value makes OnGUI draw the failure text.
	/// </summary>
	string guiHintContent = string.Empty;
	private void Awake()
	{
		guiStyle.alignment = TextAnchor.MiddleCenter;
		guiStyle.normal.textColor = new Color(255, 255, 255);

		scope.Listen("GameVersionInitFailed", OnGameVersionInitFailed);
		scope.Listen("EnterVersionCheck", OnEnterVersionCheck);
		scope.Listen("LeaveVersionCheck", OnLeaveVersionCheck);
		scope.Listen("DownloadFileWriteError", OnDownloadFileWriteError);
		scope.Listen("DownloadingFileProgress", OnDownloadingFileProgress);
		scope.Listen("DownloadingFileDone", OnDownloadingFileDone);
		scope.Listen("StartDownloadingFile", OnStartDownloadingFile);
		scope.Listen("StartVersionPatchTask", OnStartVersionPatchTask);
		scope.Listen("NewVersionBatchDownload", OnNewVersionBatchDownload);
		scope.Listen("ServerVersionFileDownloadFail", OnServerVersionFileDownloadFail);
		scope.Listen("ServerVersionFileDownloadStart", OnServerVersionFileDownloadStart);
		scope.Listen("ServerVersionFileInvalid", OnServerVersionFileInvalid);
		scope.Listen("ServerPatchFileDownloadStart", OnServerPatchFileDownloadStart);
		scope.Listen("ServerPatchFileDownloadFail", OnServerPatchFileDownloadFail);
		scope.Listen("CdnPatchFileInvalid", OnCdnPatchFileInvalid);
		scope.Listen("VersionNeedInstallNewBinary", OnVersionNeedInstallNewBinary);
		scope.Listen("QueryUserDownloadPatchFiles", OnQueryUserDownloadPatchFiles);
		// Stays disabled until LoadUI succeeds or an init failure sets hint text.
		this.enabled = false;
	}

	// 从ui对象树中获取指定的对象
	T GetComponentByName<T>(string name) where T : Component
	{
		GameObject obj = GameObjectHelper.FindChildByName(UIObject, name);
		if (obj)
			return obj.GetComponent<T>();
		return default(T);
	}
	bool IsLoaded()
	{
		return UIObject != null;
	}
	/// <summary>
	/// Returns false at the first failing step and leaves the component disabled; the panels start
	/// hidden until events show them.
	/// </summary>
	bool LoadUI()
	{
		GameObject prefab = ResourceMgr.Load(UIDefine.AUTO_PATCH_PREFAB) as GameObject;
		if (prefab == null)
		{
			Debug.LogError(string.Format("AutoPatchUI Load Prefab: {0} Fail!", UIDefine.AUTO_PATCH_PREFAB));
			return false;
		}

		GameObject parent = GameObject.Find("_ROOT/_UI_ROOT");
		if (parent == null)
		{
			Debug.LogError(string.Format("AutoPatchUI Load UI Root Fail!"));
			return false;
		}

		UIObject = NGUITools.AddChild(parent, prefab);
		if (UIObject == null)
		{
			Debug.LogError(string.Format("AutoPatchUI AddChild Fail!"));
			return false;
		}
		UIObject.name = prefab.name;
		
		// ProgressMain
		ProgressMain = GameObjectHelper.FindChildByName(UIObject, "Main");
		if (ProgressMain != null)
			ProgressMain.SetActive(false);
		UpdateQuaryDialog = GameObjectHelper.FindChildByName(UIObject, "UpdateQuaryDialog");
		if (UpdateQuaryDialog != null)
			UpdateQuaryDialog.SetActive(false);

		// Components
		FileProgressPrecent = GetComponentByName<UILabel>("FileProgressPrecent");
		FileProgressBar = GetComponentByName<UISlider>("FileProgressBar");
		FileProgressName = GetComponentByName<UILabel>("FileProgressName");
		Hint = GetComponentByName<UILabel>("Hint");

		// init content
		FileProgressName.text = string.Empty;
		FileProgressBar.value = 0;
		FileProgressPrecent.text = string.Empty;

		// btn
		InstallNewBinaryBtn = GameObjectHelper.FindChildByName(UIObject, "OpenInstallURL");
		// The buttons are optional; each is wired only when found.
		if (InstallNewBinaryBtn != null)
		{
			InstallNewBinaryBtn.SetActive(false);
			UIEventListener.Get(InstallNewBinaryBtn).onClick = OnOpenInstallBinaryWeb;
		}

		GameObject ConfirmUpdateBtn = GameObjectHelper.FindChildByName(UIObject, "ConfirmUpdateBtn");
		if (ConfirmUpdateBtn != null)
		{
			UIEventListener.Get(ConfirmUpdateBtn).onClick = OnStartDownloadPatchFile;
		}
		this.enabled = true;
		return true;
	}

	void UnloadUI()
	{
		if (UIObject != null)
		{
			GameObject.Destroy(UIObject);
		}
		this.enabled = false;
	}

	void OnDownloadFileWriteError(object[] args)
	{
		if (!IsLoaded())
			return;

		Hint.text = LanguageRes.WRITE_PATCH_FILE_FAIL;
	}

	void OnCdnPatchFileInvalid(object[] args)
	{
		if (!IsLoaded())
			return;

		string content = string.Format(LanguageRes.CDN_PATCH_FILE_INVALID, 
			GlobeVar.localVersion.ToString(), 
			GlobeVar.serverVersion.ToString());
		
		Hint.text = content;
	}

	void OnVersionNeedInstallNewBinary(object[] args)
	{
		if (!IsLoaded())
			return;
		
		string content = string.Format(LanguageRes.VERSION_NEED_INSTALL_NEW_BINARY, 
			GlobeVar.binaryVersion.ToString(),
			GlobeVar.serverVersion.ToString());

		Hint.text = content;
		installUrl = args[0] as string;

		if (InstallNewBinaryBtn != null)
			InstallNewBinaryBtn.SetActive(true);
	}

	void OnServerVersionFileDownloadFail(object[] args)
	{
		if (!IsLoaded())
			return;

		// With the network up, the text is a server connection failure; without it, the text says
		// the network is down.
		if (SystemUtils.IsNetworkEnable())
			Hint.text = LanguageRes.CONNECT_TO_SERVER_FAIL;
		else
			Hint.text = LanguageRes.NETWORK_DISCONNECT;
	}

	void OnServerVersionFileInvalid(object[] args)
	{
		if (!IsLoaded())
			return;

		Hint.text = LanguageRes.INVALID_SERVER_VERSION_FILE;
	}

	void OnServerPatchFileDownloadStart(object[] args)
	{
		if (!IsLoaded())
			return;

		Hint.text = LanguageRes.DOWNLOADING_UPDATE_LIST;
	}

	void OnServerPatchFileDownloadFail(object[] args)
	{
		if (!IsLoaded())
			return;

		Hint.text = LanguageRes.DOWNLOAD_UPDATE_LIST_FAIL;
	}
	
	void OnStartVersionPatchTask(object[] args)
	{
		if (!IsLoaded())
			return;

		// The count fires only after a non-empty task list, and is used as the divisor for overall
		// progress.
		DownloadTotalNum = (int)args[0];
		if (ProgressMain != null)
			ProgressMain.SetActive(true);
	}

	void OnNewVersionBatchDownload(object[] args)
	{
		if (!IsLoaded())
			return;
	}

	// 格式化文件大小
	static string FormatSize(float sz)
	{
		if (sz > 1024 * 1024)
		{
			float mb = sz / (1024 * 1024);
			return string.Format("{0:N2}M", mb);
		}

		if (sz > 1024)
		{
			float kb = sz / 1024;
			return string.Format("{0:N2}K", kb);
		}
		return string.Format("{0:N2}B", sz);
	}

	void OnDownloadingFileProgress(object[] args)
	{
		if ( !IsLoaded() )
			return;

		string url = (string)args[0];
		float value = (float)args[1];
		if (url == CurrentDownloadFile)
		{
			FileProgressBar.value = value;
			// 显示当前下载文件的信息 (下载进度条)
			FileProgressPrecent.text = FormatSize(CurrentDownloadFileSize*value) + "/" + FormatSize(CurrentDownloadFileSize);

			// 总进度信息显示(app更新显示)
			float perVal = 1.0f/DownloadTotalNum;
			float perTemp = (CurrentDownloadNum + value)*perVal;
			float final = ReleaseFileProcedure.ReleaseFileProgress + perTemp*ReleaseFileProcedure.UpdateFileProgress; // 游戏启动检测用了的进度换算
			Eventer.Fire("GameStartProgressValue", final);
		}
	}

	void OnDownloadingFileDone(object[] args)
	{
		if ( !IsLoaded() )
			return;

		// Clearing the current URL makes late progress events for the finished file get ignored.
		CurrentDownloadNum++;
		FileProgressBar.value = 1; // 百分比
		CurrentDownloadFile = string.Empty;
		FileProgressPrecent.text = "100.00%";
	}

	void OnStartDownloadingFile(object[] args)
	{
		if ( !IsLoaded() )
			return;

		string url = (string)args[0];
		// The size arrives boxed as a long, so the unbox must use long.
		CurrentDownloadFileSize = (long)args[1];

		FileProgressBar.value = 0; // 百分比
		CurrentDownloadFile = url;
		FileProgressName.text = string.Format("{0}", Path.GetFileName(CurrentDownloadFile)); // 名字
		FileProgressPrecent.text = LanguageRes.GET_REMOTE_FILE_INFO; // 百分比
	}

	void OnServerVersionFileDownloadStart(object[] args)
	{
		if ( !IsLoaded() )
			return;

		if (!SystemUtils.IsNetworkEnable())
			Hint.text = LanguageRes.NETWORK_DISCONNECT;
		else
			Hint.text = LanguageRes.CONNECT_TO_UPDATE_SERVER;
	}

	/// <summary>
	/// No IsLoaded check: every entry loads the prefab.
	/// </summary>
	void OnEnterVersionCheck(object[] args)
	{
		DownloadTotalNum = 0;
		CurrentDownloadNum = 0;
		LoadUI();
	}

	void OnLeaveVersionCheck(object[] args)
	{
		if ( !IsLoaded() )
			return;

		UnloadUI();
	}

	void OnQueryUserDownloadPatchFiles(object[] args)
	{
		if (UpdateQuaryDialog != null)
			UpdateQuaryDialog.SetActive(true);
	}

	/// <summary>
	/// 点击开始下载补丁file
	/// </summary>
	/// <param name="obj"></param>
	public void OnStartDownloadPatchFile(GameObject obj)
	{
		// AutoPatchServer starts the batch download on this event.
		Eventer.Fire("UserConfirmDownloadPatchFile");
		if (UpdateQuaryDialog != null)
			UpdateQuaryDialog.SetActive(false);
	}

	public void OnOpenInstallBinaryWeb(GameObject obj)
	{
		if (!string.IsNullOrEmpty(installUrl))
		{
			Application.OpenURL(installUrl);
		}
	}

	/// <summary>
	/// An unmatched code leaves the previous text; enabling the component lets OnGUI draw.
	/// </summary>
	void OnGameVersionInitFailed(object[] args)
	{
		int reasonCode = (int)args[0];
		if (reasonCode == VersionInitErrorCode.DATA_BAD)
			guiHintContent = LanguageRes.BAD_DATA;
		else if (reasonCode == VersionInitErrorCode.SPACE_NOT_ENOUGH)
			guiHintContent = LanguageRes.SPACE_NOT_ENOUGH;
		else if (reasonCode == VersionInitErrorCode.ENV_CHECK_FAIL)
			guiHintContent = LanguageRes.ENV_CHECK_FAIL;

		LoadGuiFont();
		enabled = true;
	}

	/// <summary>
	/// Loads only once. The font is read from an asset bundle built from the TextAsset bytes, using
	/// a lowercased asset name.
	/// </summary>
	void LoadGuiFont()
	{
		if (guiFont != null)
			return;

		TextAsset ta = Resources.Load(UIDefine.GUI_FONT_ASSETS) as TextAsset;
		if (ta != null)
		{
			AssetBundle assetBundle = AssetBundle.CreateFromMemoryImmediate(ta.bytes);
			if (assetBundle != null)
			{
				string fontName = UIDefine.DEFAULT_FONT_PATH.ToLower();
				guiFont = assetBundle.Load(fontName) as Font;
			}
		}
	}

	void OnGUI()
	{
		if (string.IsNullOrEmpty(guiHintContent))
			return;

		GUI.skin.font = guiFont;
		// Scales against a 720-pixel height, with integer maths: 1080 gives 35 × 1080 / 720 = 52.
		guiStyle.fontSize = guiFontSize * Screen.height / 720;
		GUI.Label(
			new Rect(0, 0, Screen.width, Screen.height),
			guiHintContent,
			guiStyle
			);
	}
}

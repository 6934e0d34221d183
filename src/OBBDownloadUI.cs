/*
 * Drives the download screen for OBB files from events. Awake subscribes handlers on scope and
 * leaves the component disabled until an "OBBShowUI" event lets LoadUI find "_DOWNLOAD_OBB" under
 * "_ROOT/_UI_ROOT", cache its labels, slider and buttons, and enable itself. Later events update
 * the hint, the file name and the progress bar, and most handlers return early unless IsLoaded.
 * The confirm button fires "UserConfirmDownloadOBBFile" through Eventer, and the install button
 * opens the URL taken from "VersionNeedInstallNewBinary". Close and remove events destroy the
 * screen object and disable the component again.
 */
using UnityEngine;
using System.IO;

public class OBBDownloadUI : MonoBehaviourX
{
	private GameObject UIObject;
	private UILabel FileProgressPrecent;
	private UISlider FileProgressBar;
	private UILabel FileProgressName;
	/// <summary>
	/// Holds args[0] of the start event; progress events for any other file are ignored, and it is
	/// cleared when a download finishes.
	/// </summary>
	private string CurrentDownloadFile;
	private long CurrentDownloadFileSize;
	private GameObject ProgressMain;
	private GameObject InstallNewBinaryBtn;
	private GameObject UpdateQuaryDialog;
	private UILabel Hint;

	/// <summary>
	/// Set by OnNeedStoreUpdate from args[0]; OnOpenInstallBinaryWeb does nothing while it is null
	/// or empty.
	/// </summary>
	private string installUrl = string.Empty;

	void Awake()
	{
		scope.Listen("OBBShowUI",OnShowOBBUI);
		scope.Listen("OBBCloseUI",OnCloseOBBUI);
		scope.Listen("OBBRemoveUI",OnRemoveOBBUI);
		scope.Listen("DownloadFileWriteError",OnDownloadFileWriteError);
		scope.Listen("DownloadingFileProgress",OnDownloadingFileProgress);
		scope.Listen("DownloadingFileDone",OnDownloadingFileDone);
		scope.Listen("OBBStartDownloadingFile",OnStartDownloadingFile);
		scope.Listen ("OBBServerVersionFileDownloadFail", OnServerVersionFileDownloadFail);
		scope.Listen ("OBBServerVersionFileDownloadStart", OnServerVersionFileDownloadStart);
		scope.Listen ("OBBServerVersionFileInvalid", OnServerVersionFileInvalid);
		scope.Listen ("VersionNeedInstallNewBinary", OnNeedStoreUpdate);
		scope.Listen ("QueryUserDownloadOBBFile", OnQueryUserDownloadOBBFiles);

		// Kept disabled until LoadUI finds the screen objects.
		this.enabled = false;
	}

	T GetComponentByName<T>(string name) where T:Component
	{
		// Searches anywhere below UIObject and returns null both when the child is missing and
		// when it has no component of type T.
		var obj = GameObjectHelper.FindChildByName(UIObject,name);
		if (obj)
		{
			return obj.GetComponent<T>();
		}
		return null;
	}

	bool IsLoaded()
	{
		return UIObject != null;
	}

	bool LoadUI()
	{
		// Returns false without changing state if the root or the "_DOWNLOAD_OBB" child is
		// missing, so a later show event can try again.
		var root = GameObject.Find("_ROOT/_UI_ROOT");
		if (root == null)
		{
			return false;
		}

		UIObject = GameObjectHelper.FindDirectChildByName(root,"_DOWNLOAD_OBB");
		if (UIObject == null)
		{
			return false;
		}

		NGUITools.SetActiveSelf(UIObject,true);


		// The progress panel and the message box start hidden; the start-download and query events
		// show them.
		ProgressMain = GameObjectHelper.FindChildByName(UIObject,"Prg");
		if(ProgressMain != null)
		{
			ProgressMain.SetActive(false);
		}

		UpdateQuaryDialog = GameObjectHelper.FindChildByName(UIObject,"MsgBox");
		if(UpdateQuaryDialog != null)
		{
			UpdateQuaryDialog.SetActive(false);
		}

		FileProgressPrecent = GetComponentByName<UILabel>("LabelPercent");
		FileProgressBar = GetComponentByName<UISlider>("PrgBar");
		FileProgressName = GetComponentByName<UILabel>("FileName");
		Hint = GetComponentByName<UILabel>("Hint");

		// Resets the widgets so values left from an earlier download are not shown.
		FileProgressName.text = string.Empty;
		FileProgressBar.value = 0;
		FileProgressPrecent.text = string.Empty;

		InstallNewBinaryBtn = GameObjectHelper.FindChildByName(UIObject,"OpenInstallURL");
		if(InstallNewBinaryBtn != null)
		{
			InstallNewBinaryBtn.SetActive(false);

			// The click handler is assigned rather than added, so loading again does not stack
			// duplicate handlers.
			UIEventListener.Get(InstallNewBinaryBtn).onClick = OnOpenInstallBinaryWeb;
		}

		var okBtn =  GameObjectHelper.FindChildByName(UIObject,"MsgBoxBtn");
		if(okBtn != null)
		{
			UIEventListener.Get(okBtn).onClick = OnStartDownloadOBBFile;
		}

		this.enabled = true;
		return true;
	}

	void UnloadUI()
	{
		if (UIObject != null)
		{
			Destroy(UIObject);
		}
		
		// UIObject is not set to null here; Unity's overloaded equality makes a destroyed object
		// compare equal to null, so IsLoaded reports false once the destroy completes.
		this.enabled = false;
	}

	void OnDownloadFileWriteError(object[] args)
	{
		if (!IsLoaded())
		{
			return;
		}

		Hint.text = LanguageRes.WRITE_PATCH_FILE_FAIL;

	}


	void OnNeedStoreUpdate(object[] args)
	{
		if (!IsLoaded())
		{
			return;
		}
		
		// args[0] is read as the install URL and becomes null if it is not a string.
		var hint = string.Format(LanguageRes.VERSION_NEED_INSTALL_NEW_BINARY,GlobeVar.binaryVersion.ToString(),GlobeVar.serverVersion.ToString());
		Hint.text = hint;

		installUrl = args[0] as string;
		if(InstallNewBinaryBtn != null)
		{
			InstallNewBinaryBtn.SetActive(true);
		}

	}

	void OnServerVersionFileDownloadFail(object[] args)
	{
		if (!IsLoaded())
		{
			return;
		}

		// Tells a lost network apart from a server failure so the hint names the right cause.
		if(SystemUtils.IsNetworkEnable())
		{
			Hint.text = LanguageRes.CONNECT_TO_SERVER_FAIL;
		}
		else
		{
			Hint.text = LanguageRes.NETWORK_DISCONNECT;
		}
	}

	void OnServerVersionFileInvalid(object[] args)
	{
		if (!IsLoaded())
		{
			return;
		}
		
		Hint.text = LanguageRes.INVALID_SERVER_VERSION_FILE;
	}

	static string FormatSize(float sz)
	{
		// Uses the largest unit the size strictly exceeds, with two decimals: 1536 gives "1.50K",
		// while 1024 itself gives "1024.00B".
		if (sz > 1024 * 1024) {
			float s = sz / (1024 * 1024);
			return string.Format("{0:N2}M",s);
		}else if(sz > 1024)
		{
			float s = sz / (1024);
			return string.Format("{0:N2}K",s);
		}
		return string.Format("{0:N2}B",sz);
	}

	void OnDownloadingFileProgress(object[] args)
	{
		if (!IsLoaded())
		{
			return;
		}

		var file = (string)args[0];
		var progress = (float)args[1];
		if(file == CurrentDownloadFile)
		{
			FileProgressBar.value = progress;
			// progress is a 0..1 fraction; with a size of 2097152 and progress = 0.5 this shows "1.00M/2.00M".
			FileProgressPrecent.text = FormatSize(CurrentDownloadFileSize * progress) + "/" + FormatSize(CurrentDownloadFileSize);
		}
	}
	void OnDownloadingFileDone(object[] args)
	{
		if (!IsLoaded())
		{
			return;
		}

		// At completion the label switches from a size display to a fixed percentage.
		FileProgressBar.value = 1.0f;
		CurrentDownloadFile = string.Empty;
		FileProgressPrecent.text = "100.00%";

	}
	void OnStartDownloadingFile(object[] args)
	{
		if (!IsLoaded())
		{
			return;
		}

		var url = (string)args[0];
		// args[1] must be a boxed long; unboxing a boxed int here throws InvalidCastException.
		CurrentDownloadFileSize = (long)args[1];
		FileProgressBar.value = 0.0f;
		CurrentDownloadFile = url;
		// Only the last path segment of the URL is shown as the file name.
		FileProgressName.text = string.Format("{0}",Path.GetFileName(CurrentDownloadFile));
		FileProgressPrecent.text = LanguageRes.GET_REMOTE_FILE_INFO;
		Hint.text = LanguageRes.DOWNLOAD_OBB;

		if(ProgressMain != null)
		{
			ProgressMain.SetActive(true);
		}
	}


	void OnServerVersionFileDownloadStart(object[] args)
	{
		if (!IsLoaded())
		{
			return;
		}
		
		if(!SystemUtils.IsNetworkEnable())
		{
			Hint.text = LanguageRes.NETWORK_DISCONNECT;
		}
		else
		{
			Hint.text = LanguageRes.CONNECT_TO_UPDATE_SERVER;
		}

	}




	void OnShowOBBUI(object[] args)
	{
		LoadUI();
	}
	
	void OnCloseOBBUI(object[] args)
	{
		if (!IsLoaded())
		{
			return;
		}
		
		UnloadUI();
	}
	void OnRemoveOBBUI(object[] args)
	{
		// Not guarded by IsLoaded: the object is looked up again, so a screen that LoadUI never
		// loaded can still be destroyed.
		var root = GameObject.Find("_ROOT/_UI_ROOT");
		if (root != null)
		{
			UIObject = GameObjectHelper.FindDirectChildByName(root,"_DOWNLOAD_OBB");
		}

		if (UIObject != null)
		{
			GameObject.Destroy(UIObject);
		}
		
		this.enabled = false;
	}

	void OnQueryUserDownloadOBBFiles(object[] args)
	{
		// Not guarded by IsLoaded, but UpdateQuaryDialog is set only by LoadUI, so nothing happens
		// before loading.
		if(UpdateQuaryDialog != null)
		{
			UpdateQuaryDialog.SetActive(true);
		}
	}

	public void OnStartDownloadOBBFile(GameObject obj)
	{
		Eventer.Fire ("UserConfirmDownloadOBBFile");
		if(UpdateQuaryDialog != null)
		{
			UpdateQuaryDialog.SetActive(false);
		}
	}
	
	public void OnOpenInstallBinaryWeb(GameObject obj)
	{
		if(!string.IsNullOrEmpty(installUrl))
		{
			Application.OpenURL(installUrl);
		}
	}

}

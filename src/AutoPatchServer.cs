/*
 * Runs the hot-patch check and download flow, talking to the UI only through Eventer events. The
 * EnterVersionCheck event downloads the server version file, and OnVersionFileDownload compares
 * server, binary and local versions. It then ends in one of four ways: QA dispatch, an install
 * redirect, an immediate finish, or a download of the patch list. The patch list text is cached in
 * patchListContent until the UserConfirmDownloadPatchFile event. StartDownloadPatchFiles then
 * downloads the tasks one at a time, advances GlobeVar.localVersion after each one, releases the
 * files, and writes the local version file. Failed downloads of the version file or the patch list
 * are retried through Invoke after RETRY_TIME seconds.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.Security;
using UnityEngine;

/// <summary>
/// 逻辑主干，自动热补过程的核心业务逻辑
/// </summary>
public class AutoPatchServer : MonoBehaviourX
{
	/// <summary>
	/// Lets DownloadPatchFile report a task's success to StartDownloadPatchFiles, which reads it
	/// through a captured local after the nested coroutine ends.
	/// </summary>
	public delegate void TaskCallback(bool succ);
	/// <summary>
	/// Seconds to wait before the Invoke retries; also passed to GetRemoteFileSize.
	/// </summary>
	const float RETRY_TIME = 5.0f;

	/// <summary>
	/// Holds the patch list between OnPatchListDownload and the user's confirmation;
	/// OnUserConfirmDownloadPatchFile empties it when it takes the text.
	/// </summary>
	string patchListContent = string.Empty;
	/// <summary>
	/// Set from the platform attribute of the version file, and reused on every retry of
	/// ServerPatchFileDownloadStart.
	/// </summary>
	string patchUpdateFileUrl = string.Empty;

	private void Awake()
	{
		scope.Listen("EnterVersionCheck", OnEnterVersionCheck);		
		scope.Listen("UserConfirmDownloadPatchFile", OnUserConfirmDownloadPatchFile);
	}

	void OnEnterVersionCheck(object[] args)
	{
		GameLog.Procedure("AutoPatch: Version Update Start...");

		Eventer.Fire("ServerVersionFileDownloadStart");

		SDKSender.SendSDKCommand("EventPoint", "VERSION_REQUEST");

		DownloadManager.Ins.Download( GlobeVar.pickCdnUrl, OnVersionFileDownload, false);
	}

	/// <summary>
	/// Loops until the task is either downloaded or fails on a disk write; a download failure
	/// starts another pass. Each pass calls task.PickUrl again, so later passes may use another
	/// address.
	/// </summary>
	IEnumerator DownloadPatchFile( PatchFileTask task, TaskCallback taskCallback)
	{
		
		while (true)
		{
			long fileSize = 0;
			string url = task.PickUrl(ref fileSize);
			if (string.IsNullOrEmpty(url))
			{
				Debug.LogError(string.Format("补丁包地址配置错误,为空,继续重试下一个地址: {0}", task.GetPickState()));
				yield return new WaitForSeconds(0.5f); // 必须先等待, 否则会死循环
				continue;
			}
			// A size of zero means the size is unknown, so it is fetched remotely; the lambda
			// writes it back into the local fileSize.
			if ( fileSize == 0 )
			{
				// 尝试获取文件大小, 为进度条准备
				yield return StartCoroutine(PatchFileUpdate.GetRemoteFileSize(url, (_url, size) =>
				{
					fileSize = size; // 文件大小
				}, RETRY_TIME));
			}
			// Fired even when the size is still zero; the UI then shows the fetching-info text
			// until progress arrives.
			Eventer.Fire("StartDownloadingFile", url, fileSize);
			if ( fileSize == 0 )
			{
				Debug.Log(string.Format("无法获取远程文件信息: {0}", url));
				yield return new WaitForSeconds(1.0f); // 必须先等待, 否则会死循环
				continue;
			}

			object[] arg = new object[] { url };
			// Starts as DS_DOWNLOADING; the download callback overwrites it, and the loop below
			// polls it once per frame.
			int result = DownloadState.DS_DOWNLOADING;
			DownloadManager.Ins.Download( url, (error, _url, www) =>
			{
				result = PatchFileUpdate.PatchFileDownload(error, _url, www);
			}, true);

			while (result == DownloadState.DS_DOWNLOADING)
			{
				yield return null;
			}

			// 文件下载成功
			if (result == DownloadState.DS_OK)
			{
				Debug.Log(string.Format("补丁包下载成功: {0}", url));
				Eventer.Fire("DownloadingFileDone", arg);
				taskCallback(true);
				yield return true;
				break;
			}
			// 磁盘写入失败，返回上层直接提示用户不可修改
			else if (result == DownloadState.DS_WRITE_FILE_FAIL)
			{
				Debug.LogError(string.Format("补丁包写入失败: {0}", url));
				Eventer.Fire("DownloadFileWriteError", arg);
				taskCallback(false);
				yield return false;
				break;
			}
			// 失败下载
			else if (result == DownloadState.DS_DOWNLOAD_FAIL)
			{
				// 先等下载管理器完成缓冲
				Debug.LogError(string.Format("补丁包下载失败: {0}", url));
				yield return new WaitForSeconds(1.0f); // 必须先等待, 否则会死循环

				// 继续从循环开始重新下载
				Debug.LogError(string.Format("Download Again: {0}", url));
				continue;
			}
		}
	}

	/// <summary>
	/// Shared end of every path that needs no further action: LeaveVersionCheck makes the UI
	/// unload, and the progress value is set to 1.0.
	/// </summary>
	void OnVersionUpdateFinish()
	{
		GameLog.Procedure("AutoPatch: Version Update Finish!");

		Eventer.Fire("LeaveVersionCheck");
		Eventer.Fire("VersionUpdateFinished");
		Eventer.Fire("GameStartProgressValue", 1.0f);
	}

	// 下载补丁文件
	IEnumerator StartDownloadPatchFiles(string xmlString)
	{
		SecurityElement root = XmlReadHandle.ReadString( xmlString );
		// A clone is passed so the task list is built from the starting version while
		// GlobeVar.localVersion advances per task below.
		VersionData localVersion = GlobeVar.localVersion.Clone();
		List<PatchFileTask> tasks = PatchAssist.GetPatchTasks(localVersion, GlobeVar.serverVersion, root);

		int downloadTotalNum = tasks.Count;
		// No tasks fires CdnPatchFileInvalid and stops without firing the finish events.
		if ( downloadTotalNum == 0 )
		{
			Eventer.Fire("CdnPatchFileInvalid");
			yield return false;
			// 哦, 补丁信息为空是错误的环境
			yield break;
		}

		Eventer.Fire("StartVersionPatchTask", downloadTotalNum);

		for (int i = 0; i < tasks.Count; ++i)
		{
			PatchFileTask task = tasks[i];

			// 发送事件
			Eventer.Fire("NewVersionBatchDownload", GlobeVar.localVersion, task.version);

			// 去下载
			bool taskSucc = false;
			yield return StartCoroutine( DownloadPatchFile( task, (bool succ) =>
			{
				taskSucc = succ;
			}) );

			// A failed task stops the batch; versions of earlier tasks were set in memory only,
			// because the version file is written only at the end.
			if (!taskSucc)
			{
				yield return false;
				yield break;
			}

			// 版本号+1
			GlobeVar.localVersion.SetValue(task.version);

			//发布过大版本,删除以前的所有旧文件
			if (task.version.IsMajorVersion())
				PatchAssist.RemoveAllMinFiles();
		}

		// 尝试把下载的资源从临时目录换到正式目录
		string failFilepath = string.Empty;
		// On failure the write-error event carries the failing path, and the version file is left
		// unwritten.
		if (!PatchFileUpdate.ReleasePatchFiles(tasks, ref failFilepath))
		{
			Eventer.Fire("DownloadFileWriteError", failFilepath);
			yield break;
		}

		// 更新本地版本文件
		BDFileDef.WriteLocalVersionData(GlobeVar.localVersion);
		// Runs only after the new local version has been written.
		OnVersionUpdateFinish();

		// 在客户端设备上记录补丁更新过的信息
		EvvorioHelper.SaveConfig("Patch", "1");

		//一次热更新完成
		SDKSender.SendSDKCommand("EventPoint", "PATCH_SUCCESS");
	}

	/// <summary>
	/// Called by name through Invoke; args are null because OnEnterVersionCheck does not read them.
	/// </summary>
	void ServerVersionFileDownloadRetry()
	{
		GameLog.Procedure("AutoPatch: ServerVersionFileDownloadRetry!");

		OnEnterVersionCheck(null);
	}

	void ServerPatchFileDownloadStart()
	{
		Eventer.Fire("ServerPatchFileDownloadStart");

		SDKSender.SendSDKCommand("EventPoint", "PATCH_REQUEST");
		DownloadManager.Ins.Download(patchUpdateFileUrl, OnPatchListDownload, false);
	}

	// 去下载更新文件列表的结果
	void OnPatchListDownload(string error, string url, WWW www)
	{
		// A failure retries after RETRY_TIME and keeps retrying until the list arrives.
		if (error != null)
		{
			Debug.LogError(string.Format("{0}, {1}", error, url));
			Eventer.Fire("ServerPatchFileDownloadFail");
			Invoke("ServerPatchFileDownloadStart", RETRY_TIME);
			return;
		}
		// Only cached here; the patch download waits for OnUserConfirmDownloadPatchFile.
		patchListContent = BaseHelper.TrimBom2Utf8(www.bytes);	// 缓存文件信息		
		Eventer.Fire("QueryUserDownloadPatchFiles");	// 询问用户是否继续下载
	}

	void OnUserConfirmDownloadPatchFile(object[] args)
	{
		if (string.IsNullOrEmpty(patchListContent))
		{
			Debug.LogError("patchListContent = empty!");
			return;
		}

		// Cleared before the coroutine starts, so a second confirmation finds it empty and does
		// nothing.
		string patchListContentBK = patchListContent;
		patchListContent = string.Empty;
		StartCoroutine( StartDownloadPatchFiles(patchListContentBK) );
	}

	/// <summary>
	/// Checks run in this order: the XML parses, the current version loads, the binary-above-server
	/// QA case, dispatchServer is present, the normalized server and binary versions are equal,
	/// server equals local, and server is greater than local.
	/// </summary>
	void OnVersionFileDownload(string error, string url, WWW www)
	{
		if (error != null)
		{
			Debug.LogError(string.Format("{0}, {1}", error, url));
			Eventer.Fire("ServerVersionFileDownloadFail");
			Invoke("ServerVersionFileDownloadRetry", RETRY_TIME);
			return;
		}

		// 获取版本数据失败
		string content = BaseHelper.TrimBom2Utf8(www.bytes);
		SecurityElement root = XmlReadHandle.ReadString(content);
		// An unreadable file or bad version fires ServerVersionFileInvalid with no retry.
		if (root == null)
		{
			Debug.LogError(string.Format("{0} UpdateFormatInvalid={1}", url, content));
			Eventer.Fire("ServerVersionFileInvalid");
			return;
		}
		string version = XmlReadHandle.GetAttribute(root, "current");
		// version格式不对
		if (!GlobeVar.serverVersion.Load(version))
		{
			Debug.LogError(string.Format("{0} UpdateFormatInvalid!", url));
			Eventer.Fire("ServerVersionFileInvalid");
			return;
		}

		//获取数据成功
		SDKSender.SendSDKCommand("EventPoint", "VERSION_SUCCESS");

		//QA端口分发
		if (GlobeVar.binaryVersion.Great(GlobeVar.serverVersion))
		{
			QaRedirectCode code = QaRedirect.SetQaDispatch(root);
			if (code == QaRedirectCode.OK)
			{
				OnVersionUpdateFinish();
			}
			else
			{
				Debug.LogError(string.Format("{0} Qa Invalid! bin={1}", url, GlobeVar.binaryVersion.ToString()));
				Eventer.Fire("ServerVersionFileInvalid");
			}
			return;
		}

		string server = XmlReadHandle.GetAttribute(root, "dispatchServer");
		// 服务器switch格式不对
		if (string.IsNullOrEmpty(server))
		{
			Debug.LogError(string.Format("{0} DispatchServer Emtpy!", url));
			Eventer.Fire("ServerVersionFileInvalid");
			return;
		}

		GlobeVar.dispatchServer = server;

		// The port is optional; a missing or non-numeric value keeps the previous
		// GlobeVar.dispatchPort.
		string port = XmlReadHandle.GetAttribute(root, "dispatchPort");
		int port_value = 0;
		if (!string.IsNullOrEmpty(port) && Int32.TryParse(port, out port_value))
		{
			GlobeVar.dispatchPort = port_value;
		}

		// Clones are normalized so the globals keep their full versions; only the binary-level
		// parts are compared.
		VersionData serverVersion = GlobeVar.serverVersion.Clone();
		serverVersion.NormalizeToBinaryVersion();
		VersionData binaryVersion = GlobeVar.binaryVersion.Clone();
		binaryVersion.NormalizeToBinaryVersion();

		// 需要更换新的APP包
		if (!serverVersion.Equal(binaryVersion))
		{
			// The normalized versions differ, so the patch flow stops here.
			InstallBinRedirect.SetEnv(root);
			return;
		}

		// 版本一致,不用更新
		if (GlobeVar.serverVersion.Equal(GlobeVar.localVersion))
		{
			OnVersionUpdateFinish();
			return;
		}

		// 补丁包需要更新
		if (GlobeVar.serverVersion.Great(GlobeVar.localVersion))
		{
			// 针对不同平台处理下载补丁列表,提供对不同平台的更新地址配置
			patchUpdateFileUrl = XmlReadHandle.GetAttribute(root, InstallBinRedirect.GetPlatformString());
			ServerPatchFileDownloadStart();
			return;
		}

		// Local is ahead of the server: this is logged and treated as finished without patching.
		GameLog.Procedure(string.Format("AutoPatch Error: local={0}, server={1}. #1", GlobeVar.localVersion, GlobeVar.serverVersion));
		OnVersionUpdateFinish();
	}
}

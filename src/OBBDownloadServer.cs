/*
 * Makes sure the Android main expansion (OBB) file is on external storage before the game
 * continues. On the "OBBFileCheck" event, it finishes at once if the file exists or the platform
 * is not Android. Otherwise it downloads the server version XML, decides whether a full install
 * upgrade is needed, and reads the OBB URL for this versionCode. It then asks the user through
 * events and, once "UserConfirmDownloadOBBFile" arrives, downloads and writes the file with
 * retries. Progress is reported only through Eventer events, and the object destroys itself when
 * the file is ready.
 */
using System;
using System.IO;
using System.Collections;
using System.Security;
using UnityEngine;

public class OBBDownloadServer:MonoBehaviourX
{
    private const float RETRY_TIME = 5.0f;
    public delegate void TaskCallback(bool succ);

    private string obbFileUrl = string.Empty;

    // OBB要放的包，名如com.xxx.asl2，通过Java访问
    static string obb_package;
    static int obb_version;

    // 用这个AndroidJavaClass来判断SD卡的情况
    static AndroidJavaClass Environment = null;

    const string Environment_MEDIA_MOUNTED = "mounted";

    /// <summary>
    /// Caches the package name and versionCode through JNI, plus the android.os.Environment class.
    /// obb_version != 0 marks the cache as filled, so a versionCode of 0 repeats the lookup on
    /// every call.
    /// </summary>
    static void populateOBBData()
    {
        if (obb_version != 0)
            return;

        using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject currentActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            obb_package = currentActivity.Call<string>("getPackageName");
            AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", obb_package, 0);
            obb_version = packageInfo.Get<int>("versionCode");
        }

        Environment = new AndroidJavaClass("android.os.Environment");
    }



    static bool canWriteOBB()
    {
        populateOBBData();
        string s = Environment.CallStatic<string>("getExternalStorageState");
        // True only when the storage state string equals "mounted".
        return s == Environment_MEDIA_MOUNTED;
    }

    static string getMainOBBFileName()
    {
        populateOBBData();
        // For package p and versionCode 12 this gives "main.12.p.obb".
        return string.Format("main.{0}.{1}.obb", obb_version, obb_package);
    }

    //OBB文件在SDCard下的路径
    static string getOBBDir()
    {
        populateOBBData();
        string path = null;
        using (AndroidJavaObject dir = Environment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
        {
            string storagePath = dir.Call<string>("getPath");
            // Yields "<external storage>/Android/obb/<package>".
            path = string.Format("{0}/{1}/{2}", storagePath, "Android/obb", obb_package);
        }

        return path;
    }

    static string getMainOBBPath()
    {
        return string.Format("{0}/{1}", getOBBDir(), getMainOBBFileName());
    }

    bool checkOBBExisted()
    {
        string obbPath = getMainOBBPath();
        bool isExist = File.Exists(obbPath);
        if (isExist)
        {
            Debug.Log(string.Format("OBBFile[{0}] existed", obbPath));
        }
        else
        {
            Debug.LogWarning(string.Format("OBBFile[{0}] NOT FOUND, download begin", obbPath));
        }
        return isExist;
    }

    void Awake()
    {
        scope.Listen("OBBFileCheck", OnCheckOBBFile);
        scope.Listen("UserConfirmDownloadOBBFile", OnUserConfirmDownloadOBBFile);

        // Sets the CDN base before any check, because OnCheckOBBFile downloads from
        // GlobeVar.pickCdnUrl.
        GlobeVar.setCdnUrl(GameManager.Ins.VersionConfigURL);
    }

    void OnCheckOBBFile(object[] args)
    {
        // args is not read, which lets the retry path call this with null.
        if (Application.platform != RuntimePlatform.Android || checkOBBExisted())
        {
            Eventer.Fire("OBBRemoveUI");
            Eventer.Fire("OBBFileExisted");

            // Destroying the object ends this flow; later events for it are not handled here.
            Destroy(this.gameObject);
            return;
        }

        Eventer.Fire("OBBShowUI");
        Eventer.Fire("OBBServerVersionFileDownloadStart");
        DownloadManager.Ins.Download(GlobeVar.pickCdnUrl, OnVersionFileDownload, false);
    }

    /// <summary>
    /// Outer loop retries forever. The do/while(false) body runs once per pass: its continue and
    /// the switch's break both drop back to the outer loop, where fileSize resets to 0 and the size
    /// is fetched again. The loop stops only on an empty URL, a completed write or a write failure,
    /// and each of these reports through taskCallback first.
    /// </summary>
    IEnumerator DownloadOBBFile(string taskURL, TaskCallback taskCallback)
    {
        while (true)  
        {
            long fileSize = 0;
            do
            {
                if (string.IsNullOrEmpty(taskURL))
                {
                    taskCallback(false);
                    yield break;
                }

                if (0 == fileSize)
                {
                    yield return StartCoroutine(PatchFileUpdate.GetRemoteFileSize(taskURL, delegate(string _url, long _size) { fileSize = _size; }, RETRY_TIME));
                }

                // Fired even when the size lookup returned 0, in which case the pass waits 1
                // second and retries.
                Eventer.Fire("OBBStartDownloadingFile", taskURL, fileSize);
                

                if (0 == fileSize)
                {
                    Debug.Log(string.Format("无法获取远程文件信息: {0}", taskURL));
                    yield return new WaitForSeconds(1.0f);
                    continue;
                }

                object[] arg = new object[] { taskURL };
                int taskRet = DownloadState.DS_DOWNLOADING;
                // The delegate sets taskRet: DS_DOWNLOAD_FAIL on error, DS_OK after writing, or
                // DS_WRITE_FILE_FAIL if the write throws or the written length differs from the
                // downloaded bytes. Any old file is deleted first, and a bad file is deleted
                // again.
                DownloadManager.Ins.Download(
                                taskURL,
                                delegate(string error, string _url, WWW www)
                                {
                                    if (error != null)
                                    {
                                        taskRet = DownloadState.DS_DOWNLOAD_FAIL;
                                        Debug.LogError(string.Format("Download Fail: {0}, {1}", _url, error));
                                    }
                                    else
                                    {
                                        taskRet = DownloadState.DS_OK;
                                        BaseHelper.MakDirValid(getOBBDir());

                                        string obbPath = getMainOBBPath();
                                        BaseHelper.ForceDeleteFile(obbPath);
                                        try
                                        {
                                            System.IO.File.WriteAllBytes(obbPath, www.bytes);
                                            FileInfo info = new FileInfo(obbPath);
                                            if (www.bytes.Length != info.Length)
                                            {
                                                taskRet = DownloadState.DS_WRITE_FILE_FAIL;
                                                BaseHelper.ForceDeleteFile(obbPath);
                                            }
                                        }
                                        catch (System.Exception)
                                        {
                                            taskRet = DownloadState.DS_WRITE_FILE_FAIL;
                                            BaseHelper.ForceDeleteFile(obbPath);
                                        }
                                    }
                                },
                                true);			//reget=true
                // Polls each frame until the callback has stored a result.
                while (taskRet == DownloadState.DS_DOWNLOADING) //预防下载完成但文件未写入硬盘完成
                {
                    yield return null;
                }
                switch (taskRet)
                { 
                    case DownloadState.DS_OK:
                        Debug.Log(string.Format("OBB下载成功: {0}", taskURL));
                        Eventer.Fire("DownloadingFileDone", arg);
                        taskCallback(true);
                        yield break;
                    // A write failure is final, but a download failure, or any other state, waits
                    // and loops again.
                    case DownloadState.DS_WRITE_FILE_FAIL:
                        Debug.LogError(string.Format("OBB写入失败: {0}", taskURL));
                        Eventer.Fire("DownloadFileWriteError", arg);
                        taskCallback(false);
                        yield break;
                    case DownloadState.DS_DOWNLOAD_FAIL:
                        Debug.LogError(string.Format("OBB下载失败: {0}", taskURL));
                        yield return new WaitForSeconds(1.0f);
                        Debug.LogError(string.Format("Download Again: {0}", taskURL));
                        break;
                        
                        
                    default:
                        break;   
                            
                }
            } while (false);
        }   
    }

    void OnOBBReady()
    {
        
        Eventer.Fire("OBBFileInstalled");

        Destroy(this.gameObject);
    }

    // main task
    IEnumerator MakeOBBFileReady(string obbURL)
    {
        bool taskResult = false;

        // 写SD卡，获得路径
        yield return StartCoroutine(DownloadOBBFile(obbURL, delegate(bool succ) { taskResult = succ; }));
        // On failure this just stops; the events already fired by DownloadOBBFile are the only
        // report.
        if (!taskResult)
        {
            yield break;
        }

        //通知update 提供这个APPDATA足够长的入口
        OnOBBReady();
        yield break;
    }

    void ServerVersionFileDownloadRetry()
    {
        // Called by name through Invoke, so renaming this method breaks the retry.
        OnCheckOBBFile(null);
    }

    void OBBFileURLReady()
    {
        Eventer.Fire("QueryUserDownloadOBBFile");
    }

    void OnUserConfirmDownloadOBBFile(object[] args)
    {
        // Uses the URL set by OnVersionFileDownload. If it is still empty, the download reports
        // failure at once.
        StartCoroutine(MakeOBBFileReady(obbFileUrl));
    }

    void OnVersionFileDownload(string error, string url, WWW www)
    {
        if (error != null)
        {
            
            Debug.LogError(string.Format("{0}, {1}", error, url));
            Eventer.Fire("OBBServerVersionFileDownloadFail");
            // Fetches the version file again after RETRY_TIME, 5 seconds, by re-running the whole
            // check.
            Invoke("ServerVersionFileDownloadRetry", RETRY_TIME);
            return;
        }

        string originalText = BaseHelper.TrimBom2Utf8(www.bytes);
        SecurityElement xml = XmlReadHandle.ReadString(originalText);
        if (xml == null)
        {
            Debug.LogError(string.Format("{0} UpdateFormatInvalid={1}", url, originalText));
            Eventer.Fire("OBBServerVersionFileInvalid");
            return;
        }

        // The "current" attribute is the server version; if it fails to load, the file counts as
        // invalid.
        string serverVersionText = XmlReadHandle.GetAttribute(xml, "current");
        if (false == GlobeVar.serverVersion.Load(serverVersionText))
        {

            Debug.LogError(string.Format("{0} UpdateFormatInvalid!", url));
            Eventer.Fire("OBBServerVersionFileInvalid");
            return;
        }

        GlobeVar.binaryVersion.Load(GameManager.Ins.BinaryVersion);

        //检测服务器版本号 相对于本地版本是否是大版本升级，是打开设置界面引导用户下载，否则静默处理
        VersionData compareVersion = GlobeVar.serverVersion.Clone();
        compareVersion.NormalizeToBinaryVersion();
        VersionData myVersion = GlobeVar.binaryVersion.Clone();
        myVersion.NormalizeToBinaryVersion();

        //QA test version assert
        bool qaTesting = false;
        // QA mode applies only when the local binary is newer than the server and the QA redirect
        // accepts the XML. In that mode the install-upgrade branch below is skipped.
        if (GlobeVar.binaryVersion.Great(GlobeVar.serverVersion))
        {
            QaRedirectCode code = QaRedirect.SetQaDispatch(xml);
            if (QaRedirectCode.OK == code)
            {
                qaTesting = true;
            }
        }

        // Normalized versions that differ hand the XML to InstallBinRedirect and stop, so no OBB
        // is downloaded.
        if (qaTesting == false && (false == compareVersion.Equal(myVersion)))
        {
            //install 主包升级
            InstallBinRedirect.SetEnv(xml);
            return;
        }

        // The URL comes from the child named after this build's versionCode, for example "obb_12"
        // for versionCode 12.
        SecurityElement fileEL = XmlReadHandle.FindChildByName(xml, string.Format("obb_{0}",obb_version));
        if (fileEL != null)
        {
            obbFileUrl = XmlReadHandle.GetAttribute(fileEL, "url");
        }
        if (string.IsNullOrEmpty(obbFileUrl))
        {
            Eventer.Fire("OBBServerVersionFileInvalid");
            return;
        }

        OBBFileURLReady();
    }
}

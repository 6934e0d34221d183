/*
 * Stores downloaded patch files in a cache directory and unpacks them into the binary directory.
 * PatchFileDownload writes a finished download to a cache path named after its URL.
 * ReleasePatchFiles later unpacks each task's cached file in list order. A flag file guards the
 * release and exists only while one is in progress or after one failed. GetRemoteFileSize is a
 * coroutine that reports a URL's Content-Length within a timeout.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Security;
using System.Collections;
using System.Net;
using System.Threading;
using UnityEngine;

public static class PatchFileUpdate
{
    private static string RELEASE_FILE = "_RELEASE.bytes";

    public static string GetReleaseFlagFilepath()
    {
        return Path.Combine(DirDefine.DOCUMENT_BINARY_DIR, RELEASE_FILE);
    }
    
    // 标记一下解压补丁文件
    public static void MarkReleaseFileFlag()
    {
        String flagFilepath = GetReleaseFlagFilepath();
        BaseHelper.ForceDeleteFile(flagFilepath);
        File.WriteAllText(flagFilepath, "temp");
    }

    public static void ClearReleaseFileFlag()
    {
        BaseHelper.ForceDeleteFile(GetReleaseFlagFilepath());
    }

    /// <summary>
    /// The flag is written before unpacking and removed only after every file succeeds, so its
    /// presence means the last release was interrupted or failed.
    /// </summary>
    public static Boolean IsLastReleaseFileFailed()
    {
        if (File.Exists(GetReleaseFlagFilepath()))
        {
            return true;
        }

        return false;
    }

    //-------------------------------------------------- 
    public static string CombineLocalPatchFilepath(string url)
    {
        // Only the last path segment is kept, e.g. a URL ending in /p/ab.zip maps to ab.zip in the
        // cache.
        string fileName = Path.GetFileName(url);
        return Path.Combine(DirDefine.PATCH_DL_CACHE, fileName);
    }

    /// <summary>
    /// Comparison delegate that orders patch file paths by the version parsed from their file
    /// names.
    /// </summary>
    public static int SortePatchFiles(string a, string b)
    {
        VersionData verA = new VersionData();
        verA.Load(Path.GetFileNameWithoutExtension(a));

        VersionData verB = new VersionData();
        verB.Load(Path.GetFileNameWithoutExtension(b));

        return verA.CompareTo(verB);
    }
            
    public static Boolean ReleasePatchFiles(List<PatchFileTask> tasks, ref string failFilepath)
    {
        Debug.Log("释放所有的补丁包文件...");
        MarkReleaseFileFlag();

        // 释放前，先卸载资源管理器
        Singleton<VFSManager>.Ins.UnloadAllPackage();
        Singleton<ResourceMgr>.Ins.UnloadAllPackage();

        for (int i = 0; i < tasks.Count; i++)
        {
            PatchFileTask task = tasks[i];

            Int64 fileSize = 0;
            // PickUrl advances the task's mirror index, and the cached file name comes from the
            // URL it returns.
            String url = task.PickUrl(ref fileSize);

            String fullpath = CombineLocalPatchFilepath(url);
            if (!ZipAssist.Uncompress(fullpath, DirDefine.DOCUMENT_BINARY_DIR))
            {
                // On failure the path is reported, the remaining tasks are left unpacked and the
                // flag file stays in place.
                failFilepath = fullpath;
                Debug.LogError(string.Format("释放补丁包文件失败: {0}", fullpath));
                return false;
            }
            else
            {
                Debug.Log(string.Format("释放补丁包文件成功: {0}", fullpath));
            }

            // Each archive is deleted from the cache once it has been unpacked.
            BaseHelper.ForceDeleteFile(fullpath);
        }

        ClearReleaseFileFlag();
        return true;
    }
        
    //--------------------------------------------------
    // task handle
    //--------------------------------------------------
    public static Int32 PatchFileDownload(String error, String url, WWW www)
    {
        Int32 downloadState = DownloadState.DS_OK;
        // Any non-null error counts as a failed download, and nothing is written.
        if (error != null)
        {
            downloadState = DownloadState.DS_DOWNLOAD_FAIL;
            Debug.LogError(string.Format("Download Fail: {0}, {1}", url, error));
        }
        else
        {
            downloadState = DownloadState.DS_OK;
            BaseHelper.MakDirValid(DirDefine.PATCH_DL_CACHE);

            // 保存到缓存目录，其它人继续处理
            string filepath = CombineLocalPatchFilepath(url);
            BaseHelper.ForceDeleteFile(filepath);
            try
            {

                File.WriteAllBytes(filepath, www.bytes);
                System.IO.FileInfo fInfo = new FileInfo(filepath);
                // A size mismatch on disk after writing counts as a write failure, as does any
                // exception.
                if (www.bytes.Length != fInfo.Length)
                {
                    downloadState = DownloadState.DS_WRITE_FILE_FAIL;
                }
            }
            catch (Exception)
            {
                downloadState = DownloadState.DS_WRITE_FILE_FAIL;
            }

            GameLog.Procedure(string.Format("Download Finish: {0}", url));
        }

        return downloadState;
    }

    #region 异步获取服务器文件的大小
    public delegate void RemoteFileSizeCallback(string url, long size);

    public static IEnumerator GetRemoteFileSize(string url, RemoteFileSizeCallback callback, float timeOut = 5.0f)
    {
        float startTime = Time.realtimeSinceStartup;
        try
        {
            // The response arrives asynchronously, so the callback may run on a thread-pool thread
            // rather than Unity's main thread. ContentLength is -1 when the header is absent.
            var webRequest = (HttpWebRequest)WebRequest.Create(url);
            webRequest.BeginGetResponse((ar) =>
            {
                try
                {
                    var response = (HttpWebResponse)webRequest.EndGetResponse(ar);
                    var size = response.ContentLength;
                    response.Close();
                    // Interlocked.Exchange lets exactly one of the response, an error or the
                    // timeout claim the callback, so it runs at most once.
                    RemoteFileSizeCallback taken = Interlocked.Exchange(ref callback, null);
                    if (taken != null)
                    {
                        taken(url, size);
                    }
                }
                catch (Exception)
                {
                    // 服务器不支持Content-Length信息
                    RemoteFileSizeCallback taken = Interlocked.Exchange(ref callback, null);
                    if (taken != null)
                    {
                        taken(url, 0L);
                    }
                }
            }, null);
        }
        catch (Exception)
        {
            // 服务器不支持Content-Length信息
            RemoteFileSizeCallback failed = Interlocked.Exchange(ref callback, null);
            if (failed != null)
            {
                failed(url, 0L);
            }

            yield break;
        }

        // Polls once per frame until the callback has been claimed or the timeout passes. With the
        // default, after 5 s the late branch reports 0.
        while (callback!=null && Time.realtimeSinceStartup - startTime < timeOut)
        {
            yield return null;
        }

        RemoteFileSizeCallback late = Interlocked.Exchange(ref callback, null);
        if (late != null)
        {
            late(url, 0L);
        }
    }
        
    #endregion
}

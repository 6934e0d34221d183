/*
 * Copies the packaged binary files into the persistent document directory as one step of game
 * start-up, reports progress, and then hands over to the version check. Run creates a host
 * GameObject. Start shows the loading UI and starts the ReleaseFile coroutine. That coroutine
 * first deletes old .bytes files, then releases each file listed in BDFileDef, expanding localized
 * bundles into one file per supported language. Only when every non-localized file is released
 * does it record the binary version as the local version and fire EnterVersionUpdateCheck; a
 * failed release fires GameVersionInitFailed instead. Both paths end in Clear, which destroys the
 * UI and the host object.
 */
using System;
using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// 文件释放过程类
/// </summary>
public class ReleaseFileProcedure : MonoBehaviour 
{
	/// <summary>
	/// Share of the start-up progress bar covered by file release; the loop scales per-file
	/// progress so the last file reaches exactly this value.
	/// </summary>
	public const float ReleaseFileProgress	= 0.5f;
    public const float UpdateFileProgress   = 0.5f;
	
	GameObject loadRoot		= null;
		
	void Start()
    {
		// If the prefab cannot be added, only an error is logged and the release still runs; Clear
		// skips a null loadRoot.
		loadRoot		= GameObjectHelper.AddProefabToUIRoot("Internal/Loading/ReleaseFileUI");
		if(loadRoot == null) Debug.LogError("Can't AddPrefab ReleaseFileUI!");	
		StartCoroutine(ReleaseFile());   
	}
	
    void Clear()
    {
        if(loadRoot != null) Destroy(loadRoot);
		UnityEngine.Object.Destroy(gameObject);
	}
	
	/// <summary>
    /// 释放所有文件
	/// </summary>
	/// <returns></returns>
    IEnumerator ReleaseFile()
    {
        yield return new WaitForEndOfFrame();

        // 首先，清理解压目录，这可以强制删除发布清单中不存在的二进制文件
        InitDocumentDir(DirDefine.DOCUMENT_BINARY_DIR);
                
        // 然后再解压每个二进制文件到解压目录，很重要
        yield return new WaitForEndOfFrame();

        // With zero listed files the loop is skipped, so no division by count happens and the
        // version data is still written.
        int count           = BDFileDef.files.Count;

        for (int i = 0; i < count; ++i)
        {            
            // 注意：该下面的Release中会自动合并目录
            BDFileInfo fi       = BDFileDef.files[i];
			string pathname     = Path.Combine(DirDefine.DOCUMENT_DIR, fi.documentPathname);

            // 这里对i18n资源做了特殊处理
            if(fi.fileType != BDFileInfo.TYPE_ASSETBUNDLE_I18N && fi.fileType != BDFileInfo.TYPE_WORDIMAGE)
            {
                if (VfsHelper.ReleaseAssetToPersistent(pathname, fi.internalAssetPath))
                {
                    // Progress grows linearly with the file index: with count 4, the second file
                    // (i = 1) reports 0.5 / 4 * 2 = 0.25.
                    float prog       = ReleaseFileProcedure.ReleaseFileProgress / count * (i + 1);
                    Eventer.Fire("GameStartProgressValue", prog);

                    yield return new WaitForEndOfFrame();
                }
                else
                {
                    Debug.LogError(string.Format("Release File {0} Fail!", fi.internalAssetPath));

                    // 释放文件时错误，明确现在是Release足迹
					Eventer.Fire("GameVersionInitFailed", VersionInitErrorCode.DATA_BAD);

					// Leaving before the version writes below keeps the local version unchanged,
					// so the failed release is not recorded as complete.
					Clear();
					yield break;
				}
            }
            else
            {
                // 有扩展名的本地化资源需要做一个变化
                string extName      = Path.GetExtension(pathname);
                // Example: "Doc/ui.ab" gives extension ".ab" and prefix "Doc/ui", so language code
                // "en" is written to "Doc/ui_en.ab" from the internal asset named
                // internalAssetPath plus "_en".
                string prefix       = pathname.Substring(0, pathname.Length - extName.Length);

                string supportedLanguageCodes = I18NHelper.GetSupportedLanguageCodes();
                string[] codeToProcess = supportedLanguageCodes.Split(new char[] { ',' });
                                
                foreach (string code in codeToProcess)
                {
                    string dstpath      = string.Format("{0}_{1}{2}", prefix, code, extName);
                    string srcpath      = string.Format("{0}_{1}", fi.internalAssetPath, code);

                    if (VfsHelper.ReleaseAssetToPersistent(dstpath, srcpath))
                    {
                        float prog       = ReleaseFileProcedure.ReleaseFileProgress / count * (i + 1);
                        Eventer.Fire("GameStartProgressValue", prog);

                        yield return new WaitForEndOfFrame();
                    }
                    else
                    {
                        // A missing language variant only logs a warning and the loop moves on, so
                        // localized bundles never abort the release.
                        Debug.LogWarning(string.Format("I18N AB [{0}] Cannot Release!", srcpath));
                    }
                }
            }
		}
		
		// 明确释放文件成功，否则在VersionUpdateCheckprocedure中会提示重新下载二进制文件，
		// 实际上，只释放文件成功了，才写入本地版本号
		GlobeVar.localVersion.SetValue(GlobeVar.binaryVersion);
        BDFileDef.WriteLocalVersionData(GlobeVar.binaryVersion);
        BDFileDef.WriteBinVersionData(GlobeVar.binaryVersion);        
        BDFileDef.WriteAllI18NVersionData(GlobeVar.InitLocalExtraPackVersion());
			
		// A flag left by an earlier failed release is cleared only after this run has written its
		// version data.
		bool isLastReleaseFileFail = PatchFileUpdate.IsLastReleaseFileFailed();

		if(isLastReleaseFileFail)
		{
			PatchFileUpdate.ClearReleaseFileFlag();
		}
		
		yield return new WaitForEndOfFrame();
		
        Eventer.Fire("GameStartProgressValue", ReleaseFileProcedure.ReleaseFileProgress);
		
		yield return new WaitForEndOfFrame();
		
		// 销毁
        Clear();

        // 进入下一个流程		
        Eventer.Fire("EnterVersionUpdateCheck");
    }
	
	/// <summary>
    /// 初始化二进制解压目录
    /// </summary>
    /// <param name="path"></param>
	void InitDocumentDir(string path)
    {
		// A missing directory means there is nothing to delete; only files ending in .bytes, in
		// any subdirectory, are removed and all other files stay.
		if(!Directory.Exists(path)) return;
		
		string[] files      = Directory.GetFiles(path, "*.bytes", SearchOption.AllDirectories);
		if(files != null)
        {
			foreach(string f in files)
            {
				// 这里是强制删除的，是因为这些是授权管理的文件，而不是玩家所写的数据
				BaseHelper.ForceDeleteFile(f);
			}
		}
	}

    /// <summary>
    /// 运行流程
    /// </summary>
    public static void Run()
	{
		// The procedure lives on its own GameObject so Clear can end it by destroying that object;
		// Start runs when Unity first updates the new component.
		GameObject procedure	= new GameObject("__ReleaseFileProcedure__");
		procedure.AddComponent<ReleaseFileProcedure>();
	}
}

/*
 * Keeps at most one scene asset bundle loaded from the document directory, keyed by file name.
 * Asking for the current name returns true, while a different name unloads the old bundle and its
 * objects first. Every failure resets the stored name, so the next call with the same name tries
 * again.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// 场景资源管理,用于动态加载大地图和ui资源包
/// </summary>
public class BattleSceneManager : Singleton<BattleSceneManager>
{
	AssetBundle currentBundle = null;
	string currentFilename = string.Empty;
	public static bool LoadScene(string name)
	{
		return Ins.Load(name);
	}

	public void Clear()
	{
		if (currentBundle != null)
		{
			currentBundle.Unload(true);
			currentBundle = null;
		}
		currentFilename = string.Empty;
	}

	public bool Load(string filename)
	{
		if (filename == currentFilename)
			return true;

		Debug.Log(string.Format("LoadSceneFile={0}", filename));
		// Set before loading so each failure path can reset it.
		currentFilename = filename;

		if (currentBundle != null)
		{
			currentBundle.Unload(true);
			currentBundle = null;
		}

		string scenefile = Path.Combine(DirDefine.DOCUMENT_DIR, currentFilename);
		scenefile = VfsHelper.NormalizePath(scenefile);
		try
		{
			if (File.Exists(scenefile))
			{
				currentBundle = AssetBundle.CreateFromFile(scenefile);
			}
			else
			{
				currentFilename = string.Empty;
				Debug.LogError(string.Format("Load Scene File Fail1: {0}", filename));
				return false;
			}
		}
		catch (Exception)
		{
			Debug.LogError(string.Format("Load Scene File Fail2: {0}", filename));
			currentBundle = null;
		}

		if (currentBundle == null)
		{
			currentFilename = string.Empty;
			Debug.LogError(string.Format("Load Scene File Fail3: {0}", filename));
			return false;
		}

		return true;
	}
}

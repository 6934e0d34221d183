/*
 * Reads bundled resources under Resources/BinaryData and sets up startup state. InitConfig checks
 * the Android document directory, then parses Config/Version into GlobeVar.binaryVersion and
 * Config/Config into GlobeVar settings, both through ReadBinaryDataXml and ReadBinaryData.
 * ReleaseAssetToPersistent copies a TextAsset to disk and checks the written size;
 * IsNeedReleaseFile decides whether that copying must run again. The byte helpers XOR-mask buffers
 * when the encrypt flag is nonzero.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using System.Security;

public static class VfsHelper
{
	const byte XOR_CHAR = 127;
	
	public static string NormalizePath(string path)
	{
		path = path.Replace('\\', '/');
		// A single pass: "a///b" becomes "a//b", so runs of three or more slashes are not fully
		// collapsed.
		path = path.Replace("//", "/");
		return path;
	}
	
	public static void XorBuff(ref byte[] buff, int encrypt)
	{
		// XOR with the same constant is its own inverse, so masking twice restores the original
		// bytes.
		if(encrypt == 0) return;
		for(int i = 0; i < buff.Length; ++i)
		{
				buff[i] = (byte)(buff[i] ^ 	XOR_CHAR);
		}
	}
	
	public static byte[] StringToBuff(string str, int encrypt)
	{
		byte[] buff = new byte[str.Length];
		for(int i = 0; i < str.Length; ++i)
		{
			// Each char is cut to its low byte, so only characters below 256 round-trip.
			buff[i] = (byte)str[i];
		}
		XorBuff(ref buff, encrypt);
		return buff;
	}
	
	public static string BuffToString(byte[] buff, int encrypt)
	{
		// The caller's array is changed in place, so a masked buffer passed here comes back
		// unmasked.
		XorBuff(ref buff, encrypt);
		return System.Text.Encoding.Default.GetString(buff);
	}
	
	public static bool ReleaseAssetToPersistent(string dst, string src)
	{
		TextAsset ta = Resources.Load(src) as TextAsset;
		if(ta == null)
		{
			Debug.LogError(string.Format("Resource Load {0} Fail!", src));
			return false;
		}
		if(ta.bytes == null)
		{
			Resources.UnloadAsset(ta);
			Debug.LogError(string.Format("Resource {0} bytes = null!", src));
			return false;
		}
		bool bSuccess = true;
		try
		{
			//Build and release android file IN document will replace original document dir
			//so make sure android document dir exit
			string dir = System.IO.Path.GetDirectoryName(dst);
			if(!BaseHelper.MakDirValid(dir))
			{
				Resources.UnloadAsset(ta);
				return false;
			}
			System.IO.File.WriteAllBytes(dst, ta.bytes);
			// A written size that differs from the asset's byte count counts as failure, and the
			// partial file is deleted.
			long srcSize = ta.bytes.Length;
			System.IO.FileInfo info = new System.IO.FileInfo(dst);
			long fileSize = info.Length;
			if(srcSize != fileSize)
			{
				bSuccess = false;
				BaseHelper.ForceDeleteFile(dst);
				Debug.LogError(string.Format("Release File {0} Fail, src size={1}, dst={2}, diff", dst, ta.bytes.Length, fileSize));
			}
		}
		catch(System.Exception e)
		{
			bSuccess = false;
			BaseHelper.ForceDeleteFile(dst);
			Debug.LogError(string.Format("Release File {0} Fail, Exception: {1}!", dst, e.ToString()));
		}
		Resources.UnloadAsset(ta);
		ResourceMgr.CleanMemory(3);
		return bSuccess;
	}
	public static SecurityElement ReadBinaryDataXml(string path)
	{
		TextAsset ta = VfsHelper.ReadBinaryData(path);
		if(ta != null)
		{
			SecurityElement se = XmlReadHandle.ReadString(BaseHelper.TrimBom2Utf8(ta.bytes));
			Resources.UnloadAsset(ta);
			return se;
		}
		return null;
	}
	
	public static bool ReadInternalVersionInfo()
	{
		SecurityElement se = ReadBinaryDataXml(@"Config/Version");
		if(se == null)
		{
			return false;
		}
		VersionData versionTmp = new VersionData();
		if(!versionTmp.Load(XmlReadHandle.GetAttribute(se, "bundleVersion")))
		{
			return false;
		}
		GlobeVar.binaryVersion.SetValue(versionTmp);
		return true;
	}
	
	public static bool ReadInternalConfigInfo()
	{
		SecurityElement se = ReadBinaryDataXml(@"Config/Config");
		if(se == null)
		{
			return false;
		}
		GlobeVar.setCdnUrl(XmlReadHandle.GetAttribute(se, "cdnUrl"));
		GlobeVar.v2GameId = XmlReadHandle.GetAttribute(se, "v2GameId");
		GlobeVar.bugReportUrl = XmlReadHandle.GetAttribute(se, "bugReportUrl");
		// A missing attribute gives null, which Convert.ToInt32 turns into 0; non-numeric text
		// throws instead.
		GlobeVar.bugMaxLen = Convert.ToInt32(se.Attribute("bugMaxLength"));
		return true;
	}

	public static int InitConfig()
	{
		if(!DirDefine.CheckAndFixAndroidDocumentDir())
		{
			return VersionInitErrorCode.ENV_CHECK_FAIL;
		}
		if(!ReadInternalVersionInfo())
		{
			Debug.LogError("InitVersion : ReadInternalVersionInfo Failed!");
			return VersionInitErrorCode.DATA_BAD;
		}
		if(!ReadInternalConfigInfo())
		{
			Debug.LogError("InitVersion : ReadInternalConfigInfo Failed!");
			return VersionInitErrorCode.DATA_BAD;
		}
		return VersionInitErrorCode.OK;
		
	}

	public static bool IsNeedReleaseFile()
	{
		// Also stores the local version in GlobeVar as a side effect.
		GlobeVar.localVersion = BDFileDef.ReadLocalVersionData();
		VersionData binInfo = BDFileDef.ReadBinVersionData();
		
		
		bool bLocChange = false;
		bool bLastFail = PatchFileUpdate.IsLastReleaseFileFailed();
		// A release is needed after a failed last release or when the bundled binary version
		// differs from the one BDFileDef reads.
		bool bUpdate = !GlobeVar.binaryVersion.Equal(binInfo);
		if(bLocChange || bLastFail || bUpdate)
		{
			return true;
		}
		return false;
	}
	public static TextAsset ReadBinaryData(string path)
	{
		string ext = Path.GetExtension(path);
		if(ext.Length > 0)
		{
			// Resources.Load takes paths without extensions, so "Config/Version.xml" becomes
			// "BinaryData/Config/Version".
			path = path.Substring(0, path.Length - ext.Length);
		}
		string resourcePath = string.Format(@"BinaryData/{0}", path);
		return Resources.Load(resourcePath) as TextAsset;
	}
}

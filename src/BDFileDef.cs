using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Text;
using System.Xml;
using UnityEngine;

/// <summary>
/// 安装包内置数据文件的列表, 以及文档目录中记录的版本
/// </summary>
public static class BDFileDef
{
	private const string FILE_LIST_ASSET = "BinaryData/Config/BDFileList";
	private const string BIN_VERSION_FILENAME = "Bin.bytes";
	private const string I18N_VERSION_FILENAME = "I18NVersion.bytes";

	/// <summary>
	/// Loaded once, when the class is first used. A missing or unreadable list logs an error and
	/// leaves the list empty, so GetFilesByType then finds nothing.
	/// </summary>
	public static List<BDFileInfo> files = LoadFileList();

	private static List<BDFileInfo> LoadFileList()
	{
		List<BDFileInfo> list = new List<BDFileInfo>();
		TextAsset ta = Resources.Load(FILE_LIST_ASSET) as TextAsset;
		SecurityElement root = ta == null ? null : XmlReadHandle.ReadBytes(ta.bytes);
		if (root == null || root.Children == null)
		{
			Debug.LogError("BDFileDef: no file list " + FILE_LIST_ASSET);
			return list;
		}
		foreach (SecurityElement node in root.Children)
		{
			// A missing type attribute converts to 0. A non-numeric one throws, and that fails the
			// class's initialization.
			list.Add(new BDFileInfo(Convert.ToInt32(node.GetAttribute("type")), node.GetAttribute("path")));
		}
		return list;
	}

	public static BDFileInfo[] GetFilesByType(params int[] types)
	{
		// A file matches if its type is any of the given ones; no types gives an empty array.
		return files.FindAll(fi => Array.IndexOf(types, fi.fileType) >= 0).ToArray();
	}

	private static string ConfigPath(string filename)
	{
		// Every version file lives under DOCUMENT_BINARY_DIR/Config.
		return Path.Combine(Path.Combine(DirDefine.DOCUMENT_BINARY_DIR, "Config"), filename);
	}

	/// <summary>
	/// A missing or unreadable file gives version 0.0.0.0.
	/// </summary>
	private static VersionData ReadVersion(string filename)
	{
		VersionData version = new VersionData();
		string path = ConfigPath(filename);
		if (File.Exists(path))
		{
			// The BOM and surrounding whitespace are removed so that a trailing newline does not
			// reach Load.
			version.Load(BaseHelper.TrimBom2Utf8(File.ReadAllBytes(path)).Trim());
		}
		return version;
	}

	private static void WriteText(string filename, string text)
	{
		string path = ConfigPath(filename);
		BaseHelper.MakDirValid(Path.GetDirectoryName(path));
		// Written without a BOM; the reader strips one anyway.
		File.WriteAllText(path, text, new UTF8Encoding(false));
	}

	public static VersionData ReadLocalVersionData()
	{
		return ReadVersion(GameConfig.VERSION_FILENAME);
	}

	public static void WriteLocalVersionData(VersionData version)
	{
		WriteText(GameConfig.VERSION_FILENAME, version.ToString());
	}

	public static VersionData ReadBinVersionData()
	{
		return ReadVersion(BIN_VERSION_FILENAME);
	}

	public static void WriteBinVersionData(VersionData version)
	{
		WriteText(BIN_VERSION_FILENAME, version.ToString());
	}

	public static void WriteAllI18NVersionData(I18NVersionData data)
	{
		XmlDocument doc = new XmlDocument();
		XmlElement root = doc.CreateElement("I18NVersion");
		doc.AppendChild(root);
		data.WriteInfoToXmlNode(ref root);
		WriteText(I18N_VERSION_FILENAME, doc.OuterXml);
	}
}

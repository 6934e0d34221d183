/*
 * Holds version data for resource packs per language. LangVersionList maps lowercased language
 * codes to VersionData and falls back to GlobeVar.binaryVersion for absent or null entries;
 * I18NVersionData maps pack names to those lists. I18NVersionData is filled from an XML node,
 * written back as nested elements, deep-copied through SetValue and Clone, and compared pack by
 * pack for the current language. VersionInitErrorCode holds integer results returned by startup
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Xml;

//本地资源版本(逻辑，UI...)
public class LangVersionList
{
	public LangVersionList() {}
	public LangVersionList(string langCode, string verStr)
	{
		AddLanguageVersion(langCode, verStr);
	}
	public Dictionary<string, VersionData>.Enumerator GetEnumerator() 
	{
		return langVersionList.GetEnumerator();
	}

	public VersionData this[string langCode]
	{
		get 
		{ 
			VersionData version;
			// Because of this fallback, a missing language yields the shared binary version rather
			// than null.
			if(!langVersionList.TryGetValue(langCode.ToLower(), out version) || version == null)
			{
				return GlobeVar.binaryVersion;
			}
			else
			{
				return version;
			}
		}
		set 
		{
			langVersionList[langCode.ToLower()] = value;
		}
	}

	public void AddLanguageVersion(string langcode, string verStr)
	{
		VersionData version = new VersionData();
		version.Load(verStr);
		// The string is parsed every time, but an existing code keeps its first version; later
		// adds for it are ignored.
		if(!langVersionList.ContainsKey(langcode.ToLower()))
		{
			langVersionList.Add(langcode.ToLower(), version);
		}
		
	}
	
	public int GetLanguageCount()
	{
		return langVersionList.Count;
	}
	
	public bool ContainsLanguage(string langCode)
	{
		if(langVersionList.ContainsKey(langCode.ToLower()))
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	public void Clear()
	{
		langVersionList.Clear();
	}
	
	/// <summary>
	/// Replaces all entries with clones of the source's entries, so later changes to either side do
	/// not alter the other's VersionData objects.
	/// </summary>
	public void SetValue(LangVersionList src)
	{
		langVersionList.Clear();
		foreach(KeyValuePair<string, VersionData> kvp in src)
		{
			langVersionList.Add(kvp.Key, kvp.Value.Clone());
		}
	}
	
	public void WriteInfoToXmlNode(ref XmlElement xmlNode)
	{
		foreach(KeyValuePair<string, VersionData> kvp in langVersionList)
		{
			XmlElement langCodeNode = xmlNode.OwnerDocument.CreateElement(kvp.Key.ToLower());
			langCodeNode.SetAttribute("version", kvp.Value.ToString());
			xmlNode.AppendChild(langCodeNode);
		}
	}
	
	public bool Equal(I18NVersionData target)
	{
		return true;
	}
	private Dictionary<string, VersionData> langVersionList = new Dictionary<string, VersionData>();
}
//I18N版本数据
public class I18NVersionData
{
	public I18NVersionData() {}
	public Dictionary<string, LangVersionList>.Enumerator GetEnumerator() 
	{
		return packVersion.GetEnumerator();
	}
	
	public void AddVersionInfoWithPackName(string packName, string langCode, string versionStr)
	{
		LangVersionList langVersionList;
		// TryGetValue leaves null when the pack is absent, so a fresh list is made and stored back
		// below.
		packVersion.TryGetValue(packName, out langVersionList);
		if(langVersionList == null)
		{
			langVersionList = new LangVersionList();
		}
		langVersionList.AddLanguageVersion(langCode.ToLower(), versionStr);
		packVersion[packName] = langVersionList;
	}
	
	public bool Contains(string packName)
	{
		if(packVersion.ContainsKey(packName))
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	public VersionData GetVersionDataByPackNameAndLanguage(string packName, string langCode)
	{
		LangVersionList lvl;
		packVersion.TryGetValue(packName, out lvl);
		if(lvl == null)
		{
			return GlobeVar.binaryVersion;
		}
		// A missing pack and a missing language both end at GlobeVar.binaryVersion, through the
		// indexer's fallback.
		return lvl[langCode.ToLower()];
	}
	
	public void WriteInfoToXmlNode(ref XmlElement xmlNode)
	{
		foreach(KeyValuePair<string, LangVersionList> kvp in packVersion)
		{
			XmlElement packNameNode = xmlNode.OwnerDocument.CreateElement(kvp.Key.ToLower());
			xmlNode.AppendChild(packNameNode);
			kvp.Value.WriteInfoToXmlNode(ref packNameNode);
		}
	}
	
	/// <summary>
	/// Merges rather than replaces: packs only in this object survive, while each pack in src has
	/// its language list rebuilt from src's clones, under a lowercased key.
	/// </summary>
	public void SetValue(I18NVersionData src)
	{
		foreach(KeyValuePair<string, LangVersionList> kvp in src)
		{
			LangVersionList tmp;
			string key = kvp.Key.ToLower();
			packVersion.TryGetValue(key, out tmp);
			if(tmp == null)
			{
				tmp = new LangVersionList();
			}
			tmp.SetValue(kvp.Value);
			packVersion[key] = tmp;
		}
	}

	public void SetCurrentLangVersionByPackName(string packName, VersionData version)
	{
		string currentLang = I18NHelper.GetCurrentLanguageCode();
		// The add only creates the entry if it is absent, so the following SetValue is what
		// updates an existing entry in place.
		AddVersionInfoWithPackName(packName.ToLower(), currentLang, version.ToString());
		VersionData vd = GetVersionDataByPackNameAndLanguage(packName.ToLower(), currentLang.ToLower());
		vd.SetValue(version);
	}
	
	public bool LoadFromXmlNode(SecurityElement packInfoNode)
	{
		// The dictionary is reset first; an early false return leaves whatever packs were added
		// before the missing node.
		packVersion = new Dictionary<string, LangVersionList>();
		string[] allLangCodes = I18NHelper.GetSupportLanguageCodesArray();
		foreach(string pName in DirDefine.I18N_EXTRA_PACK_NAME)
		{
			SecurityElement locPackNode = XmlReadHandle.FindChildByName(packInfoNode, pName);
			if(locPackNode == null)
			{
				return false;
			}
			foreach(string lang in allLangCodes)
			{
				// Every supported language must have a child element under every extra pack, or
				// loading fails.
				SecurityElement locLangNode = XmlReadHandle.FindChildByName(locPackNode, lang.ToLower());
				if(locLangNode == null)
				{
					return false;
				}
				string verStr = XmlReadHandle.GetAttribute(locLangNode, "version");
				AddVersionInfoWithPackName(pName, lang, verStr);
			}
		}
		return true;
	}
	
	public I18NVersionData Clone()
	{
		I18NVersionData tmp = new I18NVersionData();
		tmp.SetValue(this);
		return tmp;
	}
	
	public Dictionary<string, I18NVersionDataCompareResult> CompareAllI18NPackByCurrentLanguage(I18NVersionData target)
	{
		Dictionary<string, I18NVersionDataCompareResult> dic = new Dictionary<string, I18NVersionDataCompareResult>();
		string currentLang = I18NHelper.GetCurrentLanguageCode();
		foreach(string packName in DirDefine.I18N_EXTRA_PACK_NAME)
		{
			VersionData own = GetVersionDataByPackNameAndLanguage(packName, currentLang);
			VersionData other = target.GetVersionDataByPackNameAndLanguage(packName, currentLang);
			int cmp = own.CompareTo(other);
			// CompareTo's integer is cast to the enum member with the same value; Dictionary.Add
			// throws if the pack-name list holds a duplicate.
			dic.Add(packName, (I18NVersionDataCompareResult)Enum.ToObject(typeof(I18NVersionDataCompareResult), cmp));
		}
		return dic;
	}
	
	private Dictionary<string, LangVersionList> packVersion = new Dictionary<string, LangVersionList>();
}
/// <summary>
/// InitConfig returns OK, DATA_BAD or ENV_CHECK_FAIL from these constants.
/// </summary>
public class VersionInitErrorCode
{
	public const int OK = 0;
	public const int DATA_BAD = 1;
	public const int SPACE_NOT_ENOUGH = 2;
	public const int ENV_CHECK_FAIL = 3;
	public const int NEED_RELEASE_FILE = 4;
}

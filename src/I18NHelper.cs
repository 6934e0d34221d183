/*
 * Chooses the game's language code from an I18N XML config in which each child element maps its
 * name attribute to its tag as the code. Each public method parses the config lazily before use.
 * In release mode a file in the document directory is tried first, and the built-in asset is used
 * if that file is missing or has no default entry. A code saved in PlayerPrefs wins while the
 * config lists it, then the system language name, then the config default, then the literal
 * "default".
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// 多语言支持帮助类
/// </summary>
public static class I18NHelper
{
	private const string configXMLPath = "I18N.xml";
	private const string languageCodePrefKey = "I18N_Code";

	private static Dictionary<string, string> languageNameCodeMap;
	private static string defaultCode;

	/// <summary>
	/// Set only when a default entry is parsed, so a config without one is parsed again on every
	/// call.
	/// </summary>
	private static bool configLoaded = false;

	/// <summary>
	/// 解析多语言配置文件
	/// </summary>
	private static bool _ParseI18NConfig(string xmlText)
	{
		bool toReturn = false;

		// The map is rebuilt on each parse, and a repeated name attribute makes Dictionary.Add
		// throw.
		languageNameCodeMap = new Dictionary<string, string>();
		if (!string.IsNullOrEmpty(xmlText))
		{
			var root = XmlReadHandle.ReadString(xmlText);
			if (root != null && root.Children != null)
			{
				foreach (System.Security.SecurityElement node in root.Children)
				{
					string name = XmlReadHandle.GetAttribute(node, "name");
					if (!string.IsNullOrEmpty(name))
					{
						languageNameCodeMap.Add(name, node.Tag);
						string isdefault = XmlReadHandle.GetAttribute(node, "default");
					    // Only the exact string "true" counts, and if several entries are marked
					    // default the last one wins.
					    if (!string.IsNullOrEmpty(isdefault) && isdefault.Equals("true"))
					    {
					        defaultCode = node.Tag;
					        configLoaded = true;
					        toReturn = true;
					    }
					}
				}
			}
		}
		return toReturn;
	}

	/// <summary>
	/// 加载多语言配置文件
	/// </summary>
	private static void _LoadI18NXML()
	{
		if (configLoaded)
		{
			return;
		}
		//先加载downdir中的xml文件
		if (BuildSetting.ReleaseMode)
		{
			string configPath = System.IO.Path.Combine(DirDefine.DOCUMENT_BINARY_DIR, configXMLPath);
			if (System.IO.File.Exists(configPath))
			{
				string xmlText = System.IO.File.ReadAllText(configPath);
				// A downloaded config without a default entry falls through to the built-in one,
				// which rebuilds the map from scratch.
				if (_ParseI18NConfig(xmlText))
				{
					return;
				}
			}
		}
		//读取内部xml文件
		string config = GameManager.Ins.InnerI18NConfig.text;
	    _ParseI18NConfig(config);
	}

	public static void InvaildConfig()
	{
		// Clearing the flag makes the next public call parse the config again.
		configLoaded = false;
	}

	/// <summary>
	/// 获取系统当前语言名称
	/// </summary>
	/// <returns></returns>
	public static string GetSystemLanguageName()
	{
		return Application.systemLanguage.ToString();
	}

	/// <summary>
	/// 获取系统当前语言对应的多语言代码
	/// </summary>
	/// <returns></returns>
	public static string GetCurrentLanguageCode()
	{
		_LoadI18NXML();
		//优先判断是否有设置过多语言代码
		string result = PlayerPrefs.GetString(languageCodePrefKey);
		// A stored code is ignored once the current config no longer lists it.
		if (!string.IsNullOrEmpty(result) && languageNameCodeMap.ContainsValue(result))
		{
			return result;
		}
		//判断系统当前语言对应的多语言代码
		string systemName = GetSystemLanguageName();
		// The name attributes must match SystemLanguage enum names such as "English" to be found
		// here.
		if (languageNameCodeMap.ContainsKey(systemName))
		{
			return languageNameCodeMap[systemName];
		}
		if (!string.IsNullOrEmpty(defaultCode) && languageNameCodeMap.ContainsValue(defaultCode))
        {
			return defaultCode;
        }
		return "default";
	}

	/// <summary>
	/// 设置当前多语言代码
	/// </summary>
	/// <param name="languageCode"></param>
	/// <returns></returns>
	public static bool SetCurrentLanguageCode(string languageCode)
	{
		_LoadI18NXML();
		if (!string.IsNullOrEmpty(languageCode) && languageNameCodeMap.ContainsValue(languageCode))
		{
			PlayerPrefs.SetString(languageCodePrefKey, languageCode);
			return true;
		}
		return false;
	}

	/// <summary>
	/// 判断进入到游戏流程，是否需要游戏玩家手动选择语言种类（只在第一次启动的时候才会触发）
	/// </summary>
	/// <returns></returns>
	public static bool ShouldSelectLanguage()
	{
		_LoadI18NXML();
		//此处与GetLanguageCode的区别在于缺省情况下会返回false
		string result = PlayerPrefs.GetString(languageCodePrefKey);
		if (!string.IsNullOrEmpty(result) && languageNameCodeMap.ContainsValue(result))
		{
			return false;
		}
		string systemName = GetSystemLanguageName();
		if (languageNameCodeMap.ContainsKey(systemName))
		{
			return false;
		}
		return true;
	}

	/// <summary>
    /// 获取受支持的多语言代码
    /// </summary>
    /// <returns></returns>
	public static string GetSupportedLanguageCodes()
	{
		_LoadI18NXML();
		bool first = true;
		StringBuilder builder = new StringBuilder();
		// Codes come in dictionary value order, so codes en and zh give "en,zh". An empty map
		// gives "", which the array version splits into one empty string.
		foreach (var code in languageNameCodeMap.Values)
		{
			if (!first)
			{
				builder.Append(',');
			}
            else
			{
			    first = false;
			}
            builder.Append(code);
		}
		return builder.ToString();
	}

	/// <summary>
	/// 获取受支持的多语言代码数组
	/// </summary>
	/// <returns></returns>
	public static string[] GetSupportLanguageCodesArray()
	{
		string codeStr = GetSupportedLanguageCodes();
		return codeStr.Split(',');
	}
}

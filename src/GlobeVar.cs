/*
 * Holds process-wide static state: binary, local and server version data, I18N pack versions, the
 * CDN list, bug-report and dispatch settings, and a string parameter table. Its methods read the
 * local version code from the binary data, pick CDN hosts round-robin, and build or replace the
 * local I18N pack version table that the lookups use.
 */
using System;
using System.Collections.Generic;
using System.Security;

/// <summary>
/// 公共变量
/// </summary>
public class GlobeVar
{
    /// <summary>
    /// 本地内置资源包的版本号
    /// </summary>
    public static VersionData binaryVersion = new VersionData();

    /// <summary>
    /// 本地外置资源包的版本号
    /// </summary>
    public static VersionData localVersion = new VersionData();

    /// <summary>
    /// 游戏资源版本的服务端版本号
    /// </summary>
    public static VersionData serverVersion = new VersionData();

    /// <summary>
    /// I18N扩展资源包的服务端版本信息
    /// </summary>
    public static I18NVersionData i18nServerPackVer = new I18NVersionData();

    /// <summary>
    /// I18N扩展资源包的本地版本信息
    /// </summary>
    public static I18NVersionData i18nLocalPackVer = new I18NVersionData();

    //--------------------------------------------------
    private static String _cdnUrl = "127.0.0.1";

    //--------------------------------------------------
    public static string v2GameId = "500016";
    public static string bugReportUrl = "127.0.0.1";
    public static int bugMaxLen = 256;

    //--------------------------------------------------
    public static string dispatchServer = "127.0.0.1";
    public static int dispatchPort = 18888;
    private static int _cdnIndex = 0;

    // 参数
    private static Dictionary<string, string> pars = new Dictionary<string, string>();

    // 获得本地版本
    public static String localVersionCode()
    {
        SecurityElement root = VfsHelper.ReadBinaryDataXml("Config/Version");
        if (null == root)
        {
            // A fixed code is returned when the version XML can't be read.
            return "55555";
        }

        return XmlReadHandle.GetAttribute(root, GameConfig.BUNDLE_VERSION_CODE_FIELDNAME);
    }

    public static void setCdnUrl(string url)
    {
        _cdnUrl = url;
    }
    
    /// <summary>
    /// Each read returns the next entry of the semicolon-separated list and advances the index, so
    /// "a;b" yields a, b, a and so on. The index persists across setCdnUrl and wraps to 0 if the
    /// new list is shorter.
    /// </summary>
    public static string pickCdnUrl
    {
        get
        {
            string[] urlArray = _cdnUrl.Split(new char[] { ';' });
            if (urlArray.Length == 0)
            {
                return string.Empty;
            }

            if (_cdnIndex >= urlArray.Length)
            {
                _cdnIndex = 0;
            }

            string url = urlArray[_cdnIndex];
            _cdnIndex++;

            return url;
        }
    }
            
    public static void SetParam(string key, string value)
    {
        // Null or empty keys are ignored, and an existing key is overwritten.
        if (!string.IsNullOrEmpty(key))
        {
            pars[key] = value;
        }
    }

    /// <summary>
    /// A missing key gives an empty string, so callers cannot tell a missing key from an empty
    /// value. A null key makes TryGetValue throw.
    /// </summary>
    public static string GetParam(string key)
    {
        string value = string.Empty;
        if (pars.TryGetValue(key, out value))
        {
            return value;
        }

        return string.Empty;
    }

    #region I18N 相关

    /// <summary>
    /// Seeds the shared local table with one entry per pack and language, each at the binary
    /// version; two packs and three languages add six entries. The returned object is the static
    /// table itself.
    /// </summary>
    public static I18NVersionData InitLocalExtraPackVersion()
    {
        string[] languageCodes = I18NHelper.GetSupportLanguageCodesArray();

        for (int i = 0; i < DirDefine.I18N_EXTRA_PACK_NAME.Length; ++i)
        {
            string packName = DirDefine.I18N_EXTRA_PACK_NAME[i];

            for (int j = 0; j < languageCodes.Length; ++j)
            {
                // 初始需要保证每个语言的资源都能查到相应的版本号
                i18nLocalPackVer.AddVersionInfoWithPackName(packName, languageCodes[j], GlobeVar.binaryVersion.ToString());
            }
        }

        return i18nLocalPackVer;
    }

    /// <summary>
    /// A null argument leaves the current table in place; otherwise the table is replaced by
    /// reference.
    /// </summary>
    public static void SetExtraPackVersionInfo(I18NVersionData versionData)
    {
        if (versionData == null)
        {
            return;
        }

        i18nLocalPackVer = versionData;
    }

    public static VersionData GetExtraPackVersionByLanguage(string packName, string langCode)
    {
        return i18nLocalPackVer.GetVersionDataByPackNameAndLanguage(packName, langCode);
    }

    public static bool LoadI18NPackVersionInfo(SecurityElement root)
    {
        // Only a null root returns false.
        if (root == null)
        {
            return false;
        }

        foreach (string packName in DirDefine.I18N_EXTRA_PACK_NAME)
        {
            SecurityElement packNode = XmlReadHandle.FindChildByName(root, packName);
            if (packNode == null)
            {
                continue;
            }

            foreach (string langCode in I18NHelper.GetSupportLanguageCodesArray())
            {
                SecurityElement langNode = XmlReadHandle.FindChildByName(packNode, langCode);
                if (langNode == null)
                {
                    continue;
                }
            }
        }

        return true;
    }
    #endregion
}

/*
 * Supplies localized strings from an XML table keyed by tag. Each lookup first checks the current
 * language code and reparses only when that code differs from the one last loaded. In release mode
 * a file in DOCUMENT_BINARY_DIR is tried first, and the text table on GameManager is the fallback.
 * A missing key returns an empty string.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security;
using System.IO;
using System.Diagnostics;
using System.Reflection;

public class LanguageRes
{
    private const string languageResXMLPath = "InnerLanguage.xml";
    /// <summary>
    /// Replaced wholesale on each parse, so a failed parse leaves it empty instead of holding the
    /// previous language.
    /// </summary>
    private static Dictionary<string, string> keyTextMap;
    /// <summary>
    /// Empty until a parse succeeds, so the first lookup always triggers a load.
    /// </summary>
    private static string loadedLanguageCode = string.Empty;

    public LanguageRes() { }


    private static bool _ParseLanguageRes(string xmlText, string languageCode)
    {
        bool result = false;
        keyTextMap = new Dictionary<string, string>();
        if (!string.IsNullOrEmpty(xmlText))
        {
            SecurityElement element = XmlReadHandle.ReadString(xmlText);
            if (element != null && element.Children != null)
            {
                // Uses the child whose name equals the language code, and otherwise the first
                // child.
                SecurityElement languageRes = XmlReadHandle.FindChildByName(element, languageCode);
                if (languageRes == null)
                    languageRes = element.Children[0] as SecurityElement;
                if (languageRes != null && languageRes.Children != null)
                {
                    // Each child is one entry: its tag is the key and its text attribute is the
                    // value.
                    foreach (SecurityElement line in languageRes.Children)
                    {
                        string text = XmlReadHandle.GetAttribute(line, "text");
                        // Turns the two-character escape, a backslash followed by n, into a real
                        // newline, so A\nB as written in the XML becomes two lines. The same
                        // happens for \r.
                        text = text.Replace("\\n", "\n");
                        text = text.Replace("\\r", "\r");

                        // Empty texts are skipped. Dictionary.Add throws on a repeated tag, so
                        // each tag must appear only once per language.
                        if (!string.IsNullOrEmpty(text))
                            keyTextMap.Add(line.Tag, text);
                    }
                    // true once a language node with children is found, even if every entry was
                    // empty.
                    result = true;
                }
            }
        }
        return result;
    }


    private static bool _syncRes()
    {
        string current = I18NHelper.GetCurrentLanguageCode();
        // Returns false without doing any work when the code is blank or already loaded.
        if (string.IsNullOrEmpty(current) || current.Equals(loadedLanguageCode))
            return false;

        if (BuildSetting.ReleaseMode)
        {
            string xmlPath = Path.Combine(DirDefine.DOCUMENT_BINARY_DIR, languageResXMLPath);
            if (File.Exists(xmlPath))
            {
                string xmlText = File.ReadAllText(xmlPath);
                // If the downloaded file fails to parse, the embedded table is tried next.
                if (_ParseLanguageRes(xmlText, current))
                {
                    loadedLanguageCode = current;
                    return true;
                }
            }
        }

        string innerLanguage = GameManager.Ins.InnerLanguageTable.text;
        // loadedLanguageCode is set only on success, so a failed parse is retried on the next
        // lookup.
        if (_ParseLanguageRes(innerLanguage, current))
            loadedLanguageCode = current;

        return true;
    }

    private static string _getTextByMethodName()
    {
        _syncRes();
        StackFrame callerFrame = new StackFrame(1, false);
        string key = callerFrame.GetMethod().Name.Remove(0, 4);
        if (keyTextMap == null || !keyTextMap.ContainsKey(key))
            return string.Empty;
        return keyTextMap[key];
    }
    private static string _getTextByKey(string key)
    {
        // Syncing first makes a language switch take effect on the next property read.
        _syncRes();
        if (keyTextMap == null || !keyTextMap.ContainsKey(key))
            return string.Empty;
        return keyTextMap[key];
    }

    /// <summary>
    /// Each property looks up the key equal to its own name on every read.
    /// </summary>
    public static string CONNECT_TO_SERVER_FAIL { get { return _getTextByKey("CONNECT_TO_SERVER_FAIL"); } }
    public static string RECONNECT_SERVER_TIPS { get { return _getTextByKey("RECONNECT_SERVER_TIPS"); } }
    public static string CONNECT_TO_UPDATE_SERVER { get { return _getTextByKey("CONNECT_TO_UPDATE_SERVER"); } }
    public static string NETWORK_DISCONNECT { get { return _getTextByKey("NETWORK_DISCONNECT"); } }
    public static string DOWNLOADING_UPDATE_LIST { get { return _getTextByKey("DOWNLOADING_UPDATE_LIST"); } }
    public static string DOWNLOAD_UPDATE_LIST_FAIL { get { return _getTextByKey("DOWNLOAD_UPDATE_LIST_FAIL"); } }
    public static string INVALID_SERVER_VERSION_FILE { get { return _getTextByKey("INVALID_SERVER_VERSION_FILE"); } }
    public static string UPGRADE_FINISH_PREPARE_RUN { get { return _getTextByKey("UPGRADE_FINISH_PREPARE_RUN"); } }
    public static string UPGRADE_FINISHED { get { return _getTextByKey("UPGRADE_FINISHED"); } }
    public static string DOWNLOAD_FINISHED { get { return _getTextByKey("DOWNLOAD_FINISHED"); } }
    public static string VERSION_NEED_INSTALL_NEW_BINARY { get { return _getTextByKey("VERSION_NEED_INSTALL_NEW_BINARY"); } }
    public static string INSTALL_NEW_BINARY_NOT_RELEASED { get { return _getTextByKey("INSTALL_NEW_BINARY_NOT_RELEASED"); } }


    public static string CDN_PATCH_FILE_INVALID { get { return _getTextByKey("CDN_PATCH_FILE_INVALID"); } }
    public static string SPACE_NOT_ENOUGH { get { return _getTextByKey("SPACE_NOT_ENOUGH"); } }
    public static string BAD_DATA { get { return _getTextByKey("BAD_DATA"); } }
    public static string ENV_CHECK_FAIL { get { return _getTextByKey("ENV_CHECK_FAIL"); } }
    public static string WRITE_PATCH_FILE_FAIL { get { return _getTextByKey("WRITE_PATCH_FILE_FAIL"); } }
    public static string GET_REMOTE_FILE_INFO { get { return _getTextByKey("GET_REMOTE_FILE_INFO"); } }
    public static string DOWNLOAD_OBB { get { return _getTextByKey("DOWNLOAD_OBB"); } }
}

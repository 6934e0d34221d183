/*
 * Holds build switches and the directories used for bundled, writable, temporary, editor and
 * build-output data. The static fields of DirDefine are built once from Unity's application paths,
 * in declaration order, so each field may only use fields declared above it. If the writable
 * document directory is invalid, CheckAndFixAndroidDocumentDir swaps in the temporary cache path
 * and rebuilds the paths derived from it.
 */
using System.IO;
using UnityEngine;

public static class BuildSetting
{
    //true,release mode
    //false,debug mode
    public static bool ReleaseMode = true;

    //true,enable version update
    //false,disable version update
    public static bool EnableVersionUpdate = true;

    //true,check version update when first time run
    //false,Don't check version update when first time run
    public static bool FirstRunCheckVersionUpdate = true;
}

public static class DirDefine
{
    //源路径
    public static string INTERNAL_DATA_DIR = UnityEngine.Application.streamingAssetsPath;//只读内置文件目录
    public static string DOCUMENT_DIR = UnityEngine.Application.persistentDataPath;//可写目录
    /// <summary>
    /// The derived fields copy DOCUMENT_DIR's value at type initialization. Reassigning
    /// DOCUMENT_DIR later does not update them, which is why FixDocDir recomputes this group.
    /// </summary>
    public static string PATCH_DL_CACHE = Path.Combine(DOCUMENT_DIR, "DlPatch");//下载的Patch暂存目录

    public static string DOCUMENT_BINARY_DIR = Path.Combine(DOCUMENT_DIR, "BinaryData");
    public static string DOCUMENT_PATCH_DIR = Path.Combine(DOCUMENT_BINARY_DIR, "Patch");
    public static string RUNTIME_DATA_DIR = Path.Combine(DOCUMENT_DIR, "Data");
    public static string DBGLOG_DIR = DOCUMENT_DIR;//日志目录
    public static string TEMPORARY_DIR = UnityEngine.Application.temporaryCachePath;
    public static string DYNAMIC_TEXTURE_DIR = Path.Combine(TEMPORARY_DIR, "Tex");

    public static string ACTIVITY_INCREMENTAL_UPDATE = Path.Combine(TEMPORARY_DIR, "Act_Incremental_Update");
    public static string DOWNLOAD_ZIP_EXTRACT = Path.Combine(TEMPORARY_DIR, "Download_Act_Extract_Temp");

    /// <summary>
    /// Cuts the trailing "Assets" from dataPath and keeps the separator, so "/p/client/Assets"
    /// becomes "/p/client/".
    /// </summary>
    public static string ROOT_DIR = UnityEngine.Application.dataPath.Substring(0, UnityEngine.Application.dataPath.Length - "Assets".Length);
    public static string DATA_DIR = Path.Combine(ROOT_DIR, "Data");
    public static string SDK_DIR = Path.Combine(ROOT_DIR, "sdk");
    public static string PLUGIN_ANDROID_DIR = Path.Combine(ROOT_DIR, "Assets/Plugins/Android");
    public static string EDITOR_BINARYDATA_DIR = Path.Combine(ROOT_DIR, "Assets/Resources/BinaryData/");
    public static string MAPS_DIR = Path.Combine(UnityEngine.Application.dataPath, "Scene/Maps");
    public static string PROJECTBUILD_DIR = Path.Combine(ROOT_DIR, "ProjectBuild");
    public static string EDITOR_STREAM_DIR = Path.Combine(EDITOR_BINARYDATA_DIR, "Stream/");
    public static string ASSETBUNDLE_DIR = Path.Combine(EDITOR_BINARYDATA_DIR, "Assetbundle/");
    public static string PATCH_OUTPUT_DIR = Path.Combine(PROJECTBUILD_DIR, "Output");
    public static string VERSION_TMP_DIR = Path.Combine(PROJECTBUILD_DIR, "Temp");
    public static string VERSION_TMP_PLUGIN_DIR = Path.Combine(PROJECTBUILD_DIR, "TempPlug");
    public static string EDITOR_FX_DIR = Path.Combine(UnityEngine.Application.dataPath, "Resources/FX");//只用于显示特效列表
    public static string EDITOR_ACTOR_DIR = Path.Combine(UnityEngine.Application.dataPath, "Resources/Actor");
    /// <summary>
    /// Cuts "client/Assets" and appends "version/db/windows/", so "/p/client/Assets" gives
    /// "/p/version/db/windows/". The cut goes by length only, so it assumes the project folder is
    /// named client.
    /// </summary>
    public static string VERSION_DB_DIR = UnityEngine.Application.dataPath.Substring(0, UnityEngine.Application.dataPath.Length - "client/Assets".Length) + "version/db/windows/";
    public static string INTERNAL_CONFIG_DIR = Path.Combine(EDITOR_BINARYDATA_DIR, "Config/");//静态config目录
    public static string BUILD_CONFIG_DIR = Path.Combine(ROOT_DIR, "Assets/Develop/Editor/Script/BuildPipeline/");//母包配置文件目录

    public static string SCENE_SOURCE_DIR = Path.Combine(DATA_DIR, "SceneSource");
    public static string FLOOR_DIR = Path.Combine(SCENE_SOURCE_DIR, "Floor");
    public static string STAGE_DIR = Path.Combine(SCENE_SOURCE_DIR, "Stage");
    public static string DECORATION_DIR = Path.Combine(SCENE_SOURCE_DIR, "Decoration");
    public static string FXPREVIEW_DIR = Path.Combine(SCENE_SOURCE_DIR, "FxXml");

    public static string I18N_WORKFLOW_CACHE = Path.Combine(UnityEngine.Application.dataPath, "I18NWorkFlowCache");
    public static string[] I18N_EXTRA_PACK_NAME = { "wordimage", "uilayout" };

    /// <summary>
    /// Must mirror the initializers above for every field based on DOCUMENT_DIR. A field added
    /// there but not here keeps the old directory after a fix. DYNAMIC_TEXTURE_DIR is rebuilt from
    /// TEMPORARY_DIR, which does not change.
    /// </summary>
    private static void FixDocDir()
    {
        PATCH_DL_CACHE = Path.Combine(DOCUMENT_DIR, "DlPatch");
        DOCUMENT_BINARY_DIR = Path.Combine(DOCUMENT_DIR, "BinaryData");
        DOCUMENT_PATCH_DIR = Path.Combine(DOCUMENT_BINARY_DIR, "Patch");
        RUNTIME_DATA_DIR = Path.Combine(DOCUMENT_DIR, "Data");
        DBGLOG_DIR = DOCUMENT_DIR;
        DYNAMIC_TEXTURE_DIR = Path.Combine(TEMPORARY_DIR, "Tex");
    }

    public static bool CheckAndFixAndroidDocumentDir()
    {
        UnityEngine.Debug.Log("DocDir=" + DOCUMENT_DIR);
        // A path of five characters or fewer, such as "/", counts as invalid.
        if (DOCUMENT_DIR.Length > 5)
            return true;

        UnityEngine.Debug.LogError(string.Format("DocDir: {0} invalid, fix it.", DOCUMENT_DIR));
        // The fallback is checked with the same length rule. On success, all document-derived
        // paths are rebuilt before returning true.
        string newDocDir = UnityEngine.Application.temporaryCachePath;
        if (newDocDir.Length > 5)
        {
            DOCUMENT_DIR = newDocDir;
            UnityEngine.Debug.LogError("NewDocDir=" + DOCUMENT_DIR);
            FixDocDir();
            return true;
        }

        UnityEngine.Debug.LogError(string.Format("temporaryCachePath: {0} invalid", newDocDir));
        // false means neither directory passed, and DOCUMENT_DIR keeps its original value.
        return false;
    }
}

/*
 * Loads game assets from AssetBundles with a fallback to the Resources folder, runs Lua-driven
 * asynchronous loads, and applies textures and sprites to NGUI widgets, including localized and
 * downloaded images. Bundles load in the order internal, localized, then current-version patches.
 * Each bundle's "index" text asset lists the asset names it serves, and those names are mapped to
 * the bundle in a shared dictionary where a later bundle replaces an earlier one for the same
 * name. Synchronous loads go through a weak-reference cache, while asynchronous requests are
 * queued as AsyncTask objects that the static Update polls. Downloaded images are cached on disk
 * under an MD5-and-timestamp file name and purged by age.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using LuaInterface;

/// <summary>
/// 异步任务基类
/// </summary>
public abstract class AsyncTask
{
    /// <summary>
    /// Lua callback called once, when the task finishes.
    /// </summary>
    public LuaFunction lf;

    /// <summary>
    /// Polled by ResourceMgr.Update; returns true while still pending and false after it has called
    /// lf, which tells the caller to drop the task.
    /// </summary>
    public abstract bool Update();
}

/// <summary>
/// ReSources 
/// </summary>
public class AsyncTask_Resource : AsyncTask
{
    public string url;
    public ResourceRequest request;

    public override bool Update()
    {
        if (request.isDone)
        {
            lf.Call(url);                       //Lua异步中，资源完成回调的参数是加载的资源路径
            return false;
        }

        return true;
    }
}

/// <summary>
/// AssetBundle
/// </summary>
public class AsyncTask_Assetbundle : AsyncTask
{
    public string url;
    public AssetBundleRequest request;

    public override bool Update()
    {
        if (request.isDone)
        {
            lf.Call(url);                       //Lua异步中，资源完成回调的参数是加载的资源路径
            return false;
        }

        return true;
    }
}

/// <summary>
/// 关卡加载
/// </summary>
public class AsyncTask_Level : AsyncTask
{
    public string name;
    public AsyncOperation handle;

    public override bool Update()
    {
        if (handle.isDone)
        {
            // Unlike the resource tasks, the callback receives the AsyncOperation itself rather
            // than a path.
            lf.Call(handle);                    //Lua异步中，关卡加载回调的参数是加载操作对象
            return false;
        }
        return true;
    }
}

/// <summary>
/// 资源管理
/// </summary>
public class ResourceMgr : Singleton<ResourceMgr>
{
    public const char PATH_SYMBOLE = '/';       //资源路径分割符号

    /// <summary>
    /// Static and shared by all callers; the async load methods add tasks, Update removes them once
    /// finished, and ClearAsyncLoad drops them all at once.
    /// </summary>
    static List<AsyncTask> asyncList = new List<AsyncTask>();

    /// <summary>
    /// Maps each asset name found in a bundle index to the bundle that serves it; several names
    /// usually point to the same bundle.
    /// </summary>
    private Dictionary<string, AssetBundle> assetbundles    = new Dictionary<string, AssetBundle>();
    /// <summary>
    /// Every bundle opened by _LoadPackage, including those without a usable index, so Clear can
    /// unload all of them.
    /// </summary>
    private List<AssetBundle> assetbundleHolds              = new List<AssetBundle>();
    /// <summary>
    /// Keyed by lower-cased url; entries hold objects weakly, so a collected object drops out of
    /// the cache and is reloaded from its bundle on next use.
    /// </summary>
    private Dictionary<string, WeakReference> caches        = new Dictionary<string, WeakReference>();


    /// <summary>
    /// 分析一个索引文件
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    private List<string> LoadAssetbundleIndex(string str)
    {
        // Elements with an empty File attribute are skipped; unparsable text or a root without
        // children yields an empty list.
        List<string> list       = new List<string>();

        SecurityElement root    = XmlReadHandle.ReadString(str);
        if (root != null && root.Children != null)
        {
            foreach (SecurityElement son in root.Children)
            {
                // 获取文件名
                string filename = XmlReadHandle.GetAttribute(son, "File");
                if (filename.Length > 0)
                {
                    list.Add(filename);
                }
            }
        }

        return list;
    }


    /// <summary>
    /// 加载所有AssetBundle
    /// </summary>
    public void LoadAllPackage()
    {
        // Clear runs here and again inside _LoadAllPackage through UnloadAllPackage, and the
        // battle scene list is cleared both before and after loading.
        Clear();
        _LoadAllPackage();
        Singleton<BattleSceneManager>.Ins.Clear();
    }

    /// <summary>
    /// 卸载所有AssetBundle
    /// </summary>
    public void UnloadAllPackage()
    {
        Clear();

        //清理战斗系统资源捕获列表
        Singleton<BattleSceneManager>.Ins.Clear();
    }

    /// <summary>
    /// 加载一个AssetBundle包
    /// </summary>
    private bool _LoadPackage(string _filename)
    {
        string filename = VfsHelper.NormalizePath(_filename);
        GameLog.Procedure("ResourceMgr: prepare load " + filename);

        AssetBundle assetBundle     = AssetBundle.CreateFromFile(filename);
        if (assetBundle == null)
        {
            Debug.LogError(string.Format("ResourceMgr load assetbundle:{0} fail, assetbundle = null!", filename));
            return false;
        }

        // The bundle is held before the index checks, so even a bundle that fails below is
        // unloaded by the next Clear.
        assetbundleHolds.Add(assetBundle);

        // 如果不存在索引，这不要紧，我们允许不存在，那么就没有加载该包的任何资源
        if (!assetBundle.Contains("index"))
        {
            return true;
        }
            
        TextAsset ta    = assetBundle.Load("index") as TextAsset;
        if (ta == null)
        {
            Debug.LogError(string.Format("ResourceMgr load assetbundle:{0} fail, index content invalid!", filename));
            return false;
        }

        // 分析该索引文件
        List<string> subItems          = LoadAssetbundleIndex(ta.text);

        // 现在可以卸载了，因为已经将数据解析出来了
        Resources.UnloadAsset(ta);
        foreach (string subItem in subItems)
        {
            // Indexer assignment lets a later bundle take over a name from an earlier one; this is
            // how patch bundles, loaded last, override internal and localized assets.
            assetbundles[subItem]      = assetBundle;
        }

        GameLog.Procedure(string.Format("ResourceMgr load assetbundle: {0}", filename));
        return true;
    }

    private bool IsCurrentVersionPatchFile(string filename)
    {
        VersionData verData = new VersionData();
        // The patch file name without extension must parse as version data and match the binary
        // version; otherwise the patch is ignored.
        if (!verData.Load(Path.GetFileNameWithoutExtension(filename))) return false;

        if (!GlobeVar.binaryVersion.BinaryEqual(verData)) return false;

        return true;
    }

    private void LoadPatchFiles()
    {
        if(!Directory.Exists(DirDefine.DOCUMENT_PATCH_DIR)) return;

        string[] files          = Directory.GetFiles(DirDefine.DOCUMENT_PATCH_DIR);
        if(files == null) return;

        List<string> validPatchFiles = new List<string>();

        foreach(string filename in files)
        {
            if (IsCurrentVersionPatchFile(filename))
            {
                validPatchFiles.Add(filename);
            }
        }

        // Sorted before loading because a later patch overrides an earlier one for the same asset
        // name.
        validPatchFiles.Sort(PatchFileUpdate.SortePatchFiles);

        // 加载所有AssetBundle
        for (int i = 0; i < validPatchFiles.Count; i++)
        {
            // A patch that fails to load is skipped and the rest still load.
            _LoadPackage(validPatchFiles[i]);
        }
    }

    /// <summary>
    /// 加载系统目录中的文件
    /// </summary>
    /// <returns></returns>
    public bool LoadInternalFiles()
    {
        // 加载内部包
        BDFileInfo[] files              = BDFileDef.GetFilesByType(BDFileInfo.TYPE_ASSETBUNDLE);
        for (int i = 0; i < files.Length; i++)
        {
            string filename             = Path.Combine(DirDefine.DOCUMENT_DIR, files[i].documentPathname);
            // Stops at the first failing internal bundle, leaving the bundles loaded so far
            // registered.
            if (!(this._LoadPackage(filename)))
            {
                Debug.LogError(  string.Format("Load Res AB[{0}] Fail!", filename) );
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 加载本地化Res文件
    /// </summary>
    /// <returns></returns>
    public bool LoadI18NResourceBundles()
    {
        // 加载本地化资源包
        BDFileInfo[] files = BDFileDef.GetFilesByType(BDFileInfo.TYPE_ASSETBUNDLE_I18N, BDFileInfo.TYPE_WORDIMAGE);
        for (int i = 0; i < files.Length; i++)
        {
            string filename         = Path.Combine(DirDefine.DOCUMENT_DIR, files[i].documentPathname);
            string extName          = Path.GetExtension(filename);
            string prefix           = filename.Substring(0, filename.Length - extName.Length);
            // Example: "Doc/ui.ab" with language code "en" first tries "Doc/ui_en.ab", then falls
            // back to "Doc/ui.ab".
            string postfix          = I18NHelper.GetCurrentLanguageCode();

            // 本地化AB需要加后缀
            if (!(this._LoadPackage(string.Format("{0}_{1}{2}", prefix, postfix, extName))))
            {
                Debug.LogWarning(string.Format("Load I18N Res AB[{0}_{1}] Fail! Use Default", filename, I18NHelper.GetCurrentLanguageCode()));

                // 如果没有该语言的特定资源，使用默认资源
                if (!(this._LoadPackage(filename)))
                {
                    Debug.LogError(string.Format("Load I18N Res AB[{0}] Fail!", filename));
                }
            }
        }

        // Always returns true; failures of both the language bundle and the default bundle are
        // only logged.
        return true;
    }
	
	/// <summary>
	/// 加载所有AssetBundle
	/// </summary>
    private void _LoadAllPackage()
    {
        GameLog.Procedure("ResourceMgr: load allPackage..");

        // Internal bundles load first, localized bundles second and patches last, so for a shared
        // asset name the patch wins, then the localized bundle.
        UnloadAllPackage();

        // 加载内部包
        LoadInternalFiles();

        // 加载本地化资源包
        LoadI18NResourceBundles();

        // 加载补丁AB
        LoadPatchFiles();
	}
	
	/// <summary>
	/// 加载Object
	/// </summary>
	/// <param name="url"></param>
	/// <returns></returns>
	public static UnityEngine.Object Load(string url)
	{
        bool isError            = false;
        // Three outcomes: a bundle object is returned; the name is indexed but the bundle load
        // fails (isError, no fallback); or the name is not indexed and Resources.Load is tried.
        UnityEngine.Object obj  = Singleton<ResourceMgr>.Ins.LoadBundleObj(url, out isError);
		if(obj)
		{
			return obj;
		}

        // 不需要加载检查，如果找不到，在LoadBundleObj中已经报错了
        if (isError)
        {
            Debug.LogError(string.Format("Res[{0}] AB Load Fail", url));
            return null;
        }
		
		//如果从assetbundle没有找到则从主包中查找
		obj                 = Resources.Load(url);
        if (obj == null)
        {
            Debug.LogError(string.Format("Res[{0}] MainRescource Load Fail", url));
        }
		return obj;
	}
	
	/// <summary>
	/// 预加载Prefab
	/// </summary>
	/// <param name="url"></param>
    public static void Preload(string url)                          
    {
		UnityEngine.Object prefab   = ResourceMgr.Load(url);
	
		if(prefab == null)
		{
			return;
		}

		// Load places the prefab in the weak cache; the instance made from it is destroyed at
		// once.
		UnityEngine.Object go           = UnityEngine.Object.Instantiate(prefab);
		if(go)
		{
			UnityEngine.Object.Destroy(go);
		}
    }
	
	/// <summary>
	/// 清理内存
	/// </summary>
	void Clear()
    {
        foreach (AssetBundle internalBundle in assetbundleHolds)
        {
            // Unload(true) also destroys objects already loaded from the bundle, so objects handed
            // out earlier become invalid.
            internalBundle.Unload(true);
        }

        assetbundleHolds.Clear();
		caches.Clear();
		assetbundles.Clear();

        ResCacheMgr.Clear();
	}
	
	/// <summary>
	/// 加载Bundle Object
	/// </summary>
	/// <param name="_url"></param>
	/// <returns></returns>
    UnityEngine.Object LoadBundleObj(string _url, out bool occurError)
    {
        // Lookups use the lower-cased url, so only index entries written in lower case can be
        // found here.
        string url              = _url.ToLower();
        occurError              = false;

        WeakReference wr;
        if (caches.TryGetValue(url, out wr))
        {
            // A dead reference is removed and the asset is reloaded from its bundle below.
            if (wr.IsAlive) return wr.Target as UnityEngine.Object;
            caches.Remove(url);
        }


        AssetBundle bundle;
        if (!assetbundles.TryGetValue(url, out bundle))
        {
            // Not indexed in any bundle: occurError stays false, so Load falls back to Resources.
            return null;
        }

        UnityEngine.Object obj  = bundle.Load(url);
        if (obj == null)
        {
            Debug.LogError(string.Format("Load_BundleObj:{0} Fail, bundleName={1}!", url, bundle.name));
            occurError      = true;
            return null;
        }

        // Add cannot meet an existing key here, because any cached entry for this url was either
        // returned or removed above.
        caches.Add(url, new WeakReference(obj));
        return obj;
    }
	
	/// <summary>
	/// 清理内存
	/// </summary>
	/// <param name="flag"></param>
	public static void CleanMemory(uint flag)
	{
		// Bit 1 unloads unused Unity assets and bit 2 forces a garbage collection; a flag of 3
		// does both and 0 does nothing.
		Singleton<ResourceMgr>.Ins._CleanMemory(flag);
	}
	
	/// <summary>
	/// 清理内存
	/// </summary>
	/// <param name="flag"></param>
	public void _CleanMemory(uint flag)
    {		
		// 卸载Unity缓存
		if((flag & 1) != 0)
		{	
			Resources.UnloadUnusedAssets();
		}
		
		// 垃圾收集
		if((flag & 2) != 0)
		{	
			GC.Collect();
		}		
    }
	
    /// <summary>
	/// 更新所有的资源操作，并会释放完成的资源操作对象
	/// </summary>
	public static void Update()
    {
        int count   = asyncList.Count;
		if(count == 0)
		{
			return;
		}
        // Walking from the end lets RemoveAt drop finished tasks without skipping the next
        // element.
        for (int i = count - 1; i >= 0; i--)
        {
            AsyncTask op    = asyncList[i];
            if (!op.Update())
            {
                // A task is removed right after its callback ran, so each callback runs once.
                asyncList.RemoveAt(i);
            }
        }
	}
	
	/// <summary>
	/// 清理异步加载操作
	/// </summary>
	public static void ClearAsyncLoad()
	{
		// Requests already started keep running in Unity, but their Lua callbacks are no longer
		// called.
		asyncList.Clear();
	}
	
	/// <summary>
	/// 加载异步资源
	/// </summary>
	/// <param name="url"></param>
	/// <returns></returns>
    private bool _LoadResourceAsync(string url, LuaFunction lf)
    {
        if (lf == null || string.IsNullOrEmpty(url))
        {
            return false;
        }

        AssetBundle bundle;
        // The url is used as given, not lower-cased as in Load, so an indexed name matches only in
        // its exact case; unindexed names go to Resources.LoadAsync.
        if (assetbundles.TryGetValue(url, out bundle))
        {
            AsyncTask_Assetbundle task = new AsyncTask_Assetbundle();
            task.lf = lf;
            task.url = url;
            task.request = bundle.LoadAsync(url, typeof(UnityEngine.Object));
            asyncList.Add(task);
        }
        else
        {
            AsyncTask_Resource resTask = new AsyncTask_Resource();
            resTask.lf = lf;
            resTask.url = url;
            resTask.request = UnityEngine.Resources.LoadAsync(url);
            asyncList.Add(resTask);
        }
        // True only means a request was queued; the outcome arrives through the callback.
        return true;
    }

    public static bool LoadResourceAsync(string url, LuaFunction lf)
    {
        return Singleton<ResourceMgr>.Ins._LoadResourceAsync(url, lf);
    }

    /// <summary>
	/// 异步加载场景
	/// </summary>
	/// <param name="levelName"></param>
	/// <returns></returns>
    public static bool LoadLevelAsync(string levelName, LuaFunction lf)
    {
        if (lf == null || string.IsNullOrEmpty(levelName))
        {
            return false;
        }

        AsyncTask_Level op  = new AsyncTask_Level();
        op.lf               = lf;
        op.name             = levelName;
        // Any non-empty level name is passed to Unity; true means the task was queued.
        op.handle           = Application.LoadLevelAsync(levelName);
        asyncList.Add(op);
        return true;
    }

    /// <summary>
    /// 带有本地化自我分辨功能的贴图切换
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="resPath"></param>
    /// <returns></returns>
    public static bool SetTexture2D(GameObject obj, string resPath, bool setByLang)
    {
        if (obj == null)
        {
            return false;
        }

        // 获取UITexture贴图
        UITexture uiText    = obj.GetComponent<UITexture>();
        if (uiText == null)
        {
            return false;
        }

        // 现在的文本素材也需要进行语言化
        if (setByLang)
        {
            string lang     = I18NHelper.GetCurrentLanguageCode();
            // Example: with language code "en", "btn/ok" becomes "WordImage_en/btn/ok" after
            // normalization.
            string imgDir   = string.Format("WordImage_{0}", lang);

            resPath         = VfsHelper.NormalizePath( Path.Combine(imgDir, resPath) );
        }

        // 加载Texture 2D
        Texture2D texture   = Load(resPath) as Texture2D;
        if (texture == null)
        {
            return false;
        }

        uiText.mainTexture      = texture;
        return true;
    }

    /// <summary>
    /// 使用遮罩切换贴图
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="resPath"></param>
    /// <param name="maskPostfix"></param>
    /// <returns></returns>
    public static bool SetTexture2DWithMask(GameObject obj, string resPath, string maskPostfix)
    {
        if (obj == null)
        {
            return false;
        }

        // 获取UITexture贴图
        UITexture uiText = obj.GetComponent<UITexture>();
        if (uiText == null)
        {
            return false;
        }

        // 加载Texture 2D
        Texture2D texture = Load(resPath) as Texture2D;
        if (texture == null)
        {
            return false;
        }
        
        // 设置遮罩，需要拿到材质依赖
        if (maskPostfix.Length > 0)
        {
            Material m      = uiText.material;
            if (null != m && m.HasProperty("_MaskTex"))
            {
                // The mask path is the main path plus the postfix, e.g. "tex/hero" with "_mask"
                // gives "tex/hero_mask"; if it fails to load, the material keeps its previous
                // mask.
                Texture2D maskTexture = Load(resPath + maskPostfix) as Texture2D;
                if (maskTexture != null)
                {
                    m.SetTexture("_MaskTex", maskTexture);
                    uiText.material = null;
                    uiText.material = m;
                }
            }
        }

        uiText.mainTexture      = texture;
        return true;
    }
	
	/// <summary>
	/// 替换Mesh的贴图
	/// </summary>
	/// <param name="obj"></param>
	/// <param name="resPath"></param>
	/// <returns></returns>
    public static bool SetMeshTex2D(GameObject obj, string resPath, string defaultPath)
    {
        if (obj == null)                    return false;

        // 获取Mesh的MeshRender
        MeshRenderer meshRender     = obj.GetComponent<MeshRenderer>();
        if(meshRender == null)              return false;
		
        // 加载Texture 2D
        Texture2D texture           = Load(resPath) as Texture2D;
        if(texture == null)                 return false;

		// Renderer.material gives this renderer its own material instance, so the change does not
		// reach other objects sharing the original material.
		meshRender.material.mainTexture = texture;	
		return true;		
	}
	
	/// <summary>
	/// 复制贴图
	/// </summary>
	/// <param name="source"></param>
	/// <param name="target"></param>
    public static void CopyTexToOthObject(GameObject source, GameObject target)
    {
        if (source == null || target == null)
        {
            return;
        }

        UITexture uiTextSource      = source.GetComponent<UITexture>();
        UITexture uiTextTarget      = target.GetComponent<UITexture>();
        if (uiTextSource != null && uiTextTarget != null)
        {
            // Only the main texture is copied, and only when both objects carry a UITexture.
            uiTextTarget.mainTexture    = uiTextSource.mainTexture;
        }
	}
	
	/// <summary>
	/// 设置Sprite
	/// </summary>
	/// <param name="obj"></param>
	/// <param name="atlas"></param>
	/// <param name="spriteName"></param>
	/// <returns></returns>
    public static bool SetSprite(GameObject obj, string atlas, string spriteName)
    {
        if (null == obj)                    return false;
		
        // 获取UISprite
        UISprite uiSprite           = obj.GetComponent<UISprite>();	
        if (null == uiSprite)               return false;

        // 首先，在原始路径下查找该sprite，如果没有则查找多语言中的sprite
        // WordAtlas / WordAtlas_1 / WordAtlas_2 / ... / ... / WordAtlas_9
        for (int ei = 0; ei < 10; ei++)
        {
            string path                 = string.Empty;

            if (ei == 0)
            {
                path                    = atlas;
            }
            else
            {
                int pos                 = atlas.LastIndexOf("/");
                string before           = atlas.Substring(0, pos);
                string after            = atlas.Substring(pos);
                // Example: "UI/WordAtlas/WordAtlas" with ei = 2 gives before "UI/WordAtlas" and
                // after "/WordAtlas", so the path becomes "UI/WordAtlas_2/WordAtlas".
                path                    = string.Format("{0}_{1}{2}", before, ei, after);
            }

            // 加载图集
            GameObject goAtlas      = Load(path) as GameObject;
            // The search ends with false at the first atlas variant that cannot be loaded or lacks
            // a UIAtlas, so variants are only searched up to the first gap in numbering.
            if (null == goAtlas)            return false;

            // 获取该图集的组件
            UIAtlas uAtlas          = goAtlas.GetComponent<UIAtlas>();
            if (null == uAtlas)             return false;

            // 验证该Atlas下的Sprite是否存在
            if (null != uAtlas.GetSprite(spriteName))
            {
                uiSprite.atlas          = uAtlas;
                uiSprite.spriteName     = spriteName;
                break;
            }
        }

        // Also reached when none of the ten atlases contains the sprite; the widget then keeps its
        // previous sprite.
        return true;
    }

    #region 动态贴图支持

    /// <summary>
    /// 生成文本的MD5签名
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    public static string GenerateTextMD5(string text)
    {
        // Null or empty text gives an empty string instead of a hash.
        if (String.IsNullOrEmpty(text)) return String.Empty;

        byte[] textBytes        = System.Text.Encoding.UTF8.GetBytes(text);
        byte[] hashBytes        = new MD5CryptoServiceProvider().ComputeHash(textBytes);

        StringBuilder builder   = new StringBuilder(hashBytes.Length);
        for (int i = 0; i < hashBytes.Length; ++i)
        {
            // Each of the 16 MD5 bytes becomes two lower-case hex digits, giving a 32-character
            // name part.
            builder.Append(hashBytes[i].ToString("x2"));
        }
        return builder.ToString();
    }

    /// <summary>
    /// 构造缓存文件的本地名称
    /// </summary>
    /// <param name="dynamicResName"></param>
    /// <returns></returns>
    private static string makeDynamicResLocalName(string dynamicResName)
    {
        string extname          = string.Empty;

        // The extension is whatever follows the last dot in the whole name; a name with no dot, or
        // with its only dot at index 0, gets no extension.
        int pos                 = dynamicResName.LastIndexOf(".");
        if (pos > 0)
        {
            extname             = "." + dynamicResName.Substring(pos + 1);
        }

        // Ticks are 100 ns units, so dividing by 10,000,000 gives whole seconds since the Unix
        // epoch, producing names such as "<md5>_<seconds>.png".
        long curTime            = (DateTime.UtcNow.Ticks - (new DateTime(1970, 1, 1)).Ticks) / 10000000;

        return string.Format("{0}_{1}{2}", GenerateTextMD5(dynamicResName), curTime, extname);
    }

    /// <summary>
    /// 使用动态资源名找到一个本地缓存文件
    /// </summary>
    /// <param name="path"></param>
    /// <param name="dynamicResName"></param>
    /// <returns></returns>
    private static string findCachedResLocalFile(string path, string dynamicResName)
    {
        // 对于非HTTP的直接使用资源原来名称
        if (string.IsNullOrEmpty(dynamicResName) || !dynamicResName.ToLower().StartsWith("http")) return dynamicResName;

        string localname                                    = GenerateTextMD5(dynamicResName);
        string extname                                      = string.Empty;

        int pos                                             = dynamicResName.LastIndexOf(".");
        if (pos > 0)
        {
            extname                                         = "." + dynamicResName.Substring(pos + 1);
        }

        DirectoryInfo dirInfo                               = new DirectoryInfo(path);
        if (null == dirInfo || !dirInfo.Exists)             return null;

        FileInfo[] files                                    = dirInfo.GetFiles();
        foreach (FileInfo fileInfo in files)
        {
            // A file matches on the text before its first underscore and on extension, ignoring
            // case; the timestamp part is ignored and the first match in directory order is
            // returned.
            int lpos                                        = fileInfo.Name.IndexOf("_");
            if (lpos > 0)
            {
                string tmpNameMD5                           = fileInfo.Name.Substring(0, lpos);
                if (tmpNameMD5.Equals(localname) && fileInfo.Extension.ToLower().Equals(extname.ToLower()))
                {
                    Debug.Log(string.Format("Find Local Cache[{0}] for Dynamic Res[{1}]", fileInfo.Name, dynamicResName));
                    return fileInfo.FullName;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// 使用动态贴图
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="dynamicResName"></param>
    /// <returns></returns>
    public static bool SetDynamicTexture2D(GameObject obj, string dynamicResName, bool autoActive)
    {
        if (null == obj)                                    return false;

        // 获取UITexture贴图
        UITexture uiTexture                                 = obj.GetComponent<UITexture>();
        if (null == uiTexture)                              return false;

        // 首先获取是否存在本地文件，只是根据MD5进行搜索，而不适用URL
        string localCacheFilename                           = findCachedResLocalFile(DirDefine.DYNAMIC_TEXTURE_DIR, dynamicResName);
        // A cache hit is decoded synchronously and shown at once; otherwise the method returns
        // true before the download has finished.
        if (!String.IsNullOrEmpty(localCacheFilename))
        {
            byte[] bytes                                    = File.ReadAllBytes(localCacheFilename);
            if (bytes == null || bytes.Length == 0)         return false;

            // LoadImage replaces the 1x1 size with the size of the decoded image.
            Texture2D texture                               = new Texture2D(1, 1);
            if (null == texture || !texture.LoadImage(bytes)) return false;

            uiTexture.mainTexture                           = texture;
            if (autoActive) NGUITools.SetActiveSelf(obj, true);
        }
        else
        {
            // 那么就下载这个资源，并且立即保存本地，这样可以恢复断点下载
            DownloadManager.Ins.Download(dynamicResName, delegate(string error, string url, WWW www)
            {
                if(null == error && null != www)
                {
                    BaseHelper.MakDirValid(DirDefine.DYNAMIC_TEXTURE_DIR);

                    // Each download gets a new name carrying the current time; older copies for
                    // the same url are left for deleteTimeoutLocalCache to remove by age.
                    string localFilename                        = makeDynamicResLocalName(dynamicResName);
                    string fullName                             = Path.Combine(DirDefine.DYNAMIC_TEXTURE_DIR, localFilename);
                    BaseHelper.ForceDeleteFile(fullName);

                    File.WriteAllBytes(fullName, www.bytes);

                    // Checked inside the callback because the download finishes later; Unity's
                    // null comparison reports a destroyed object as null.
                    if (null != obj && null != uiTexture)
                    {
                        uiTexture.mainTexture                   = www.textureNonReadable;

                        // 这行代码强制设到了模型上时激活模型
                        if (autoActive) NGUITools.SetActiveSelf(obj, true);
                    }
                }
            }, true);
        }

        return true;
    }

    /// <summary>
    /// 删除过期的本地缓存资源，这里预示着本地缓存的资源是不能持续长时间保存在本地的
    /// </summary>
    /// <param name="path"></param>
    /// <param name="maxDelta"></param>
    private static int deleteTimeoutLocalCache(string path, int maxDelta)
    {
        DirectoryInfo dirInfo                               = new DirectoryInfo(path);
        if (null == dirInfo || !dirInfo.Exists)             return 0;

        long curTime                                        = (DateTime.UtcNow.Ticks - (new DateTime(1970, 1, 1)).Ticks) / 10000000;

        // 首先，该缓存路径肯定是md5_1435133331.png这样子的，
        // 每次去掉扩展名(.png)，并且搜索第一个'_'的位置并+1即拿到了文件系统的时间
        List<string> timeoutFilenames                       = new List<string>();

        FileInfo[] files                                    = dirInfo.GetFiles();
        foreach (FileInfo fileInfo in files)
        {
            int lpos                                        = fileInfo.Name.IndexOf("_");
            int rpos                                        = fileInfo.Name.LastIndexOf(".");
            if (lpos > 0 && rpos > 0)
            {
                // For "md5_1435133331.png" the underscore is at 3 and the dot at 14, so the ten
                // characters between them are taken as the timestamp.
                string sFiletime                            = fileInfo.Name.Substring(lpos + 1, rpos - lpos - 1);

                long filetime                               = 0;
                // Names without a numeric timestamp are never deleted.
                if (Int64.TryParse(sFiletime, out filetime))
                {
                    if (curTime - filetime > maxDelta)
                    {
                        // Paths are collected first and deleted only after the directory scan.
                        timeoutFilenames.Add(fileInfo.FullName);
                    } 
                }
            }
        }

        foreach (string filename in timeoutFilenames)
        {
            BaseHelper.ForceDeleteFile(filename);
        }

        // Counts every file found expired and passed to deletion.
        return timeoutFilenames.Count;
    }

    /// <summary>
    /// 清理所有超时的动态贴图资源，单位是秒
    /// </summary>
    /// <param name="timeout"></param>
    /// <returns></returns>
    public static int DeleteDynamicTextureCache(int timeout)
    {
        // timeout is in seconds; a cached file is removed once its timestamp is more than timeout
        // seconds older than now.
        return deleteTimeoutLocalCache(DirDefine.DYNAMIC_TEXTURE_DIR, timeout);
    }

    #endregion
}

/*
 * Reads files from stream packages loaded from the document directory, routing each request by the
 * first segment of its path. LoadAllPackage unloads everything, then opens every stream-type file
 * listed in BDFileDef. Each one is registered under its file name without extension. ReadText and
 * ReadBytes map "name/rest" to the package registered as "name" and delegate the read to it. Reads
 * made before loading, or for an unknown package, return empty text or null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// VFS数据块
/// </summary>
public struct VFSNode
{
    /// <summary>
    /// Start position and length of a data block, both as 64-bit values.
    /// </summary>
    public long offset;
    public long size;

    public VFSNode(long _offset, long _size)
    {
        offset  = _offset;
        size    = _size;
    }
}

/// <summary>
/// VFS文件系统管理
/// </summary>
public class VFSManager : Singleton<VFSManager> 
{
    private Dictionary<string, VFSPackage> packages     = new Dictionary<string, VFSPackage>();

    /// <summary>
    /// 从一个资源包文件名中获取包名
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    public string GetRootPackageName(string filename)
    {
        // Example: "ui/login/bg.png" gives "ui"; a path without '/' yields an empty name that no
        // read can resolve.
        int pos     = filename.IndexOf('/');
        if (pos == -1)
        {
            return string.Empty;
        }
        else
        {
            return filename.Substring(0, pos);
        }
    }

    /// <summary>
    /// 读取文本形式的内容
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    public string ReadText(string filename)
    {
        string packageName      = GetRootPackageName(filename);
        if(packageName.Length   == 0)                           return string.Empty;

        VFSPackage package;
        if(!packages.TryGetValue(packageName, out package))     return string.Empty;

        // The full path, package name included, is passed on to the package.
        return package.ReadText(filename);
    }

    public byte[] ReadBytes(string filename)
    {
        string packageName      = GetRootPackageName(filename);
        if(packageName.Length   == 0)                           
        {
            Debug.LogWarning(string.Format("Read Fail, packageName={0}", packageName));
            return null;
        }

        VFSPackage package;
        if(!packages.TryGetValue(packageName, out package))     
        {
            Debug.LogWarning(string.Format("Read Fail, can't found package: {0}", packageName));
            return null; 
        }

        return package.ReadBytes(filename);
    }

    /// <summary>
    /// 装载一个包
    /// </summary>
    /// <param name="path"></param>
    /// <param name="filename"></param>
    private bool LoadPackage(string path, string filename)
    {
        GameLog.Procedure(string.Format("VFSManager : LoadPackage {0}", filename));

        string fullname             = Path.Combine(path, filename);
        if (!File.Exists(fullname))
        {
            Debug.LogError(string.Format("VFSManager, file not exists: {0}", fullname));
            return false;
        }

        FileStream fs               = null;
        try
        {
            fs                      = File.OpenRead(fullname);
        }
        catch(Exception exp)
        {
            Debug.LogError( string.Format("VFSManager, load package fail: {0}, info={1}", fullname, exp.ToString()) );
            return false;
        }

        if(fs == null)
        {
            Debug.LogError( string.Format("VFSManager, load package fail: {0}", fullname) );
            return false;
        }

        // 获取包名
        string packageName          = Path.GetFileNameWithoutExtension(filename);
        // A second file with the same name without extension is skipped like a failed load.
        if (packages.ContainsKey(packageName))
        {
            Debug.LogError(string.Format("VFSManager, package name already loaded: {0}", fullname));
            fs.Close();
            return false;
        }
        // The open stream goes to the package, and this method does not close it; only the
        // duplicate-name path above closes it.
        VFSPackage package          = new VFSPackage();
        package.Load(fs);

        packages.Add(packageName, package);

        return true;
    }
    
    /// <summary>
    /// 加载所有包，默认是发布文目录下的所有文件
    /// </summary>
    public void LoadAllPackage()
    {
        GameLog.Procedure("VFSManager : LoadAllPackage");

        UnloadAllPackage();

        // A failed package is logged and the remaining files still load.
        BDFileInfo[] files          = BDFileDef.GetFilesByType(BDFileInfo.TYPE_STREAM);
        for(int i = 0; i < files.Length; i++)
        {
            LoadPackage(DirDefine.DOCUMENT_DIR, files[i].documentPathname);
        }
    }

    /// <summary>
    /// 卸载所有的包
    /// </summary>
    public void UnloadAllPackage()
    {
        GameLog.Procedure("VFSManager : UnloadAllPackage");

        foreach(KeyValuePair<string, VFSPackage> kvps in packages)
        {
            VFSPackage package      = kvps.Value;
            package.Unload();
        }

        // Each package has been told to unload before the map is emptied, so a following
        // LoadAllPackage starts from no registered packages.
        packages.Clear();
    }
}

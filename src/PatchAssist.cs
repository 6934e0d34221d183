/*
 * Plans a chain of patches from a config XML in which each child describes one step with prev,
 * next, size and url1, url2… attributes. _GetNextConfig picks, among steps that start at the
 * current version, the largest next version not beyond a target. GetNextConfig tries a
 * major-version target first. GetPatchTasks repeats this until the target is reached and turns
 * each step into a PatchFileTask. RemoveAllMinFiles deletes cached patch files that are not major
 * versions.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Security;
using UnityEngine;

public static class PatchAssist
{
    //--------------------------------------------------
    public static Boolean _GetNextConfig(SecurityElement root, VersionData currentVersion, VersionData target, out SecurityElement nextNode, out VersionData nextVersion)
    {
        SecurityElement _nextNode = null;
        VersionData _nextVersion = null;

        if (null != root.Children)
        {
            foreach (SecurityElement node in root.Children)
            {
                VersionData prevVersion = new VersionData();
                if (!prevVersion.Load(XmlReadHandle.GetAttribute(node, "prev")))
                {
                    continue;
                }
                
                VersionData nv = new VersionData();
                if (!nv.Load(XmlReadHandle.GetAttribute(node, "next")))
                {
                    continue;
                }

                // Steps with unparsable versions or another start version are ignored. Of the
                // rest, the largest next not above target wins: from V1 towards V3 with steps to
                // V2, V3 and V4, V4 is skipped and V3 is chosen.
                if (!prevVersion.Equal(currentVersion))
                {
                    continue;
                }

                if (nv.Great(target))
                {
                    continue;
                }
                

                if (_nextVersion == null)
                {
                    _nextVersion = nv;
                    _nextNode = node;
                }
                else if (nv.Great(_nextVersion))
                {
                    _nextVersion = nv;
                    _nextNode = node;
                }
            }
        }

        nextVersion = _nextVersion;
        nextNode = _nextNode;

        return _nextVersion != null;
    }

    public static Boolean GetNextConfig(VersionData current, SecurityElement root, VersionData target, out SecurityElement nextNode, out VersionData nextVersion)
    {
        VersionData fvTarget = new VersionData();
        fvTarget.SetValue(target);
        fvTarget.NormalizeToMajorVersion();
        
        // The normalised target is tried first and accepted only if the result is a major version;
        // otherwise the exact target is used. Both branches require progress past current, so a
        // step whose next does not exceed prev cannot loop GetPatchTasks.
        if (_GetNextConfig(root, current, fvTarget, out nextNode, out nextVersion)
            && nextVersion.Great(current) && nextVersion.IsMajorVersion())
        {
            return true;
        }
        else if (_GetNextConfig(root, current, target, out nextNode, out nextVersion)
            && nextVersion.Great(current))
        {
            return true;
        }

        return false;
    }

    public static List<PatchFileTask> GetPatchTasks(VersionData source, VersionData target, SecurityElement root)
    {
        var ret = new List<PatchFileTask>();
        // source is moved forward with SetValue, so the caller's object ends at the last version
        // reached.
        while (true)
        {
            SecurityElement nextNode;
            VersionData nextVersion;
            if (!GetNextConfig(source, root, target, out nextNode, out nextVersion))
            {
                break;
            }

            var patch = new PatchFileTask();
            patch.version = nextVersion;

            Int64 fsize = 0;
            String sizeText = XmlReadHandle.GetAttribute(nextNode, "size");
            if (!String.IsNullOrEmpty(sizeText))
            {
                Int64 value = 0;
                if (Int64.TryParse(sizeText, out value))
                {
                    fsize = value;
                }
            }

            // Mirror attributes url1 to url99 are read until the first missing one. All mirrors
            // share the step's size, which is 0 when the attribute is absent or unparsable.
            for (Int32 i = 1; i < 100; ++i)
            {
                String url = XmlReadHandle.GetAttribute(nextNode, string.Format("url{0}", i));
                if (String.IsNullOrEmpty(url))
                {
                    break;
                }

                patch.pushUrl(url, fsize);
            }

            ret.Add(patch);
            if (nextVersion.Equal(target))
            {
                return ret;
            }

            source.SetValue(nextVersion);
        }

        // 没有找到路径
        ret.Clear();
        return ret;
    }

    // 移除所有的功能性补丁文件
    public static Boolean RemoveAllMinFiles()
    {
        if (!Directory.Exists(DirDefine.DOCUMENT_PATCH_DIR))
        {
            return true;
        }

        string[] files = Directory.GetFiles(DirDefine.DOCUMENT_PATCH_DIR);
        foreach (String oldPatchFile in files)
        {
            String fileName = Path.GetFileNameWithoutExtension(oldPatchFile);

            VersionData ver = new VersionData();
            if (!ver.Load(fileName))
            {
                continue;
            }

            // Files whose names don't parse as a version are kept, and so are major-version files.
            // Both return paths give true.
            if (ver.IsMajorVersion())
            {
                continue;
            }

            BaseHelper.ForceDeleteFile(oldPatchFile);
        }

        return true;
    }
}

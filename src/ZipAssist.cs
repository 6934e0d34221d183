using System;
using System.IO;
using UnityEngine;

/// <summary>
/// 解压补丁包
/// </summary>
public static class ZipAssist
{
    /// <summary>
    /// Extracts every entry of the zip at zipPath to its own path under destDir, making folders and
    /// overwriting files. False for a missing or broken archive; nothing is written when the
    /// archive fails its test.
    /// </summary>
    public static Boolean Uncompress(String zipPath, String destDir)
    {
        if (!File.Exists(zipPath))
        {
            return false;
        }

        try
        {
            using (ICSharpCode.SharpZipLib.Zip.ZipFile zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(zipPath))
            {
                if (!zip.TestArchive(true))
                {
                    Debug.LogError(string.Format("ZipAssist, broken archive: {0}", zipPath));
                    return false;
                }

                foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in zip)
                {
                    String target = Path.Combine(destDir, entry.Name);

                    if (entry.IsDirectory)
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    if (!entry.IsFile)
                    {
                        continue;
                    }

                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (Stream input = zip.GetInputStream(entry))
                    using (FileStream output = File.Create(target))
                    {
                        input.CopyTo(output);
                    }
                }
            }
        }
        catch (Exception exp)
        {
            Debug.LogError(string.Format("ZipAssist, uncompress fail: {0}, info={1}", zipPath, exp.Message));
            return false;
        }

        return true;
    }
}

/*
 * Holds one patch step: its version, plus the mirror URLs with their size, which PickUrl hands out
 * round-robin.
 */
using System;
using System.Security;
using System.Collections.Generic;
using UnityEngine;

public class PatchFileTask
{
    private class PatchFileInfo
    {
        public String url = String.Empty;
        public Int64 size;
    }

    private List<PatchFileInfo> urlList = new List<PatchFileInfo>();
    private Int32 urlIndex = 0;
    public VersionData version = new VersionData();

    /// <summary>
    /// Returns the next mirror and its size, wrapping to the first after the last. With no mirrors
    /// it returns an empty URL and size 0.
    /// </summary>
    public String PickUrl(ref Int64 size)
    {
        String url = String.Empty;
        size = 0;

        if (urlList.Count > 0)
        {
            if (urlIndex >= urlList.Count)
            {
                urlIndex = 0;
            }

            PatchFileInfo finfo = urlList[urlIndex];
            url = finfo.url;
            size = finfo.size;
            ++urlIndex;
        }

        return url;
    }

    public String GetPickState()
    {
        // Shows the index of the next pick over the count, e.g. "2/3" after two picks from three
        // mirrors and "1/3" after the fourth.
        return String.Format("{0}/{1}", urlIndex, urlList.Count);
    }

    public void pushUrl(String url, Int64 size)
    {
        var finfo = new PatchFileInfo();
        finfo.url = url;
        finfo.size = size;

        urlList.Add(finfo);
    }
}

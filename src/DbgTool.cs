/*
 * Logs the Unity objects that use the most runtime memory: it measures every loaded object, sorts
 * the list largest first, and writes the first count entries as one log message.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class DbgTool
{
    public static long Millisecond()
    {
        return DateTime.Now.Ticks;
    }

    public class MemInfo
    {
        public string name;
        public int size;
        public string typename;
    }
    public static void PrintMemoryInfo(int count)
    {
        List<MemInfo> list = new List<MemInfo>();
        UnityEngine.Object[] objects = UnityEngine.Object.FindObjectsOfType<UnityEngine.Object>();
        foreach (UnityEngine.Object o in objects)
        {
            MemInfo info = new MemInfo();
            info.size = Profiler.GetRuntimeMemorySize(o);
            info.name = o.name;
            info.typename = o.GetType().ToString();
            list.Add(info);
        }

        list.Sort(delegate(MemInfo x, MemInfo y)
        {
            // The arguments are swapped (y against x), so the sort runs in descending order of
            // size.
            return y.size.CompareTo(x.size);
        });

        StringBuilder sb = new StringBuilder();
        // The loop stops at count or at the end of the list; a count of zero or less logs an empty
        // message.
        for (int i = 0; i < list.Count && i < count; i++)
        {
            string str = string.Format("{0}. {1} = {2}, ({3})\r\n", i, list[i].name, list[i].size, list[i].typename);
            sb.Append(str);
        }
        Debug.Log(sb.ToString());
    }
}

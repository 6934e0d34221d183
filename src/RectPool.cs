using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The latest points pushed, at most MAX_COUNT; when full, a push drops the oldest.
/// </summary>
public class RectPool
{
    private const int MAX_COUNT = 10;
    private Queue<Vector3> points = new Queue<Vector3>();

    public void Push(Vector3 point)
    {
        if (points.Count >= MAX_COUNT)
        {
            points.Dequeue();
        }
        points.Enqueue(point);
    }

    public void Clear()
    {
        points.Clear();
    }

    /// <summary>
    /// Sets point to the mean of the kept points; false, with point untouched, when there are none.
    /// </summary>
    public bool Average(ref Vector3 point)
    {
        if (points.Count == 0)
        {
            return false;
        }

        Vector3 sum = Vector3.zero;
        foreach (Vector3 p in points)
        {
            sum += p;
        }
        point = sum / points.Count;
        return true;
    }
}

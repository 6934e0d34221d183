/*
 * Strips a floor object down to its child named Root. It then static-batches each of Root's direct
 * children that has more than two children of its own, skipping one named DynamicObject.
 * UseFloorMerge turns the whole pass off.
 */
using UnityEngine;

public static class FloorMerge
{
    private const string DynamicObjectName = "DynamicObject";
    private const string RootName = "Root";

    public static bool UseFloorMerge = true;

    private static void MergeNode( GameObject obj )
    {
        if (obj.name == DynamicObjectName)
            return;

        if (obj.transform.childCount <= 2)
            return;

        StaticBatchingUtility.Combine( obj );
    }

    public static void Merge( GameObject floorObj )
    {
        if (!UseFloorMerge)
            return;

        int childCount = floorObj.transform.childCount;
        // Unity defers Destroy until the end of the frame, so the children being walked stay in
        // place while this loop runs.
        for (int i = childCount - 1; i >= 0; --i)
        {
            GameObject obj = floorObj.transform.GetChild(i).gameObject;
            if (obj.name != RootName)
            {
                GameObject.Destroy( obj );
            }
        }

        GameObject rootObj = GameObjectHelper.FindChildByName( floorObj, RootName );
        if (rootObj != null)
        {
            int rootCount = rootObj.transform.childCount;
            for (int i = 0; i < rootCount; ++i)
            {
                GameObject obj = rootObj.transform.GetChild(i).gameObject;
                MergeNode( obj );
            }
        }
    }
}

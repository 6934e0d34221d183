/*
 * Indexes a GameObject and all its descendants by name so attach points can be fetched later by
 * string; Load fills the shared dictionary recursively and Get reads it.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttachPointSet
    {
        public AttachPointSet()
        {

        }

        public void Load(GameObject node)
        {
            // A later node with an already-seen name replaces the earlier entry, so the last one
            // visited in this depth-first walk wins.
            attachPoints[node.name] = node;
            for (int i = 0, n = node.transform.childCount; i < n; ++i )
            {
                this.Load(node.transform.GetChild(i).gameObject);
            }
        }

        public GameObject Get(string name)
        {
            GameObject go = null;
            if (attachPoints.TryGetValue(name, out go))
                return go;

            return null;
        }

        private Dictionary<string, GameObject> attachPoints = new Dictionary<string, GameObject>();
    }

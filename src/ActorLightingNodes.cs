/*
 * Wraps each added material in an ActorLightingNode and passes SetColor and RestoreColor to every
 * node in the order they were added.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActorLightingNodes
{
    // Store objects in a list
    private List<ActorLightingNode> nodes = new List<ActorLightingNode>();

    public ActorLightingNodes() { }

    /// <summary>
    /// Duplicates are not checked, so adding one material twice creates two nodes.
    /// </summary>
    public void Add(Material m)
    {
        nodes.Add(new ActorLightingNode(m));
    }

    /// <summary>
    /// True until the first Add.
    /// </summary>
    public bool IsEmpty()
    {
        return nodes.Count == 0;
    }

    public void SetColor(Color color)
    {
        for (int i = 0; i < nodes.Count; ++i)
        {
            nodes[i].SetColor(color);
        }
    }

    public void RestoreColor()
    {
        for (int i = 0; i < nodes.Count; ++i)
        {
            nodes[i].RestoreColor();
        }
    }
}

/*
 * Temporarily tints the emission of the skinned materials on tagged objects. Create walks the
 * whole hierarchy and returns null when nothing is found; ActorControl then skips highlighting.
 * Show sets a colour and an expiry time. Update restores the stored colours once real time passes
 * that time, and a time of zero marks the highlight as inactive.
 */
using UnityEngine;

public struct ActorLightingNode {
    public const string _Emission = "_Emission";

    public Material mat;
    public Color color;

    /// <summary>
    /// Saves the material's current emission colour so RestoreColor can put it back.
    /// </summary>
    public ActorLightingNode(Material m) {
        mat = m;
        color = mat.GetColor(_Emission);
    }

    public void SetColor(Color c) {
        mat.SetColor(_Emission, c);
    }

    public void RestoreColor() {
        mat.SetColor(_Emission, color);
    }
}

public class ActorHighLighting {
    private const float NOLIGHTHING = 0f;

    ActorLightingNodes nodes;

    float timePoint;

    ActorHighLighting(ActorLightingNodes lightingNodes) {
        nodes = lightingNodes;
    }

    public void Update() {
        if (timePoint == NOLIGHTHING) {
            return;
        }

        // Real time is used, so time scaling or pausing does not lengthen the highlight.
        if (Time.realtimeSinceStartup > timePoint) {
            Hide();
        }
    }

    public void Show(float time, float r, float g, float b)
    {
        timePoint = Time.realtimeSinceStartup + time;
        nodes.SetColor(new Color(r, g, b));
    }

    public void Hide()
    {
        timePoint = NOLIGHTHING;
        nodes.RestoreColor();
    }

    /// <summary>
    /// Recurses into every child, including children of untagged objects; only tagged objects with
    /// an emissive skinned material are added.
    /// </summary>
    static private void GatherSkinnedMaterial(GameObject obj, ref ActorLightingNodes mats) {
        if (obj.GetComponent<ActorHighLightingTag>() != null) {
            var skinMeshRender = obj.GetComponent<SkinnedMeshRenderer>();
            if (skinMeshRender != null &&
                skinMeshRender.material != null &&
                skinMeshRender.material.HasProperty(ActorLightingNode._Emission)) {
                mats.Add(skinMeshRender.material);
            }
        }

        for (int i = 0; i < obj.transform.childCount; i++) {
            GatherSkinnedMaterial(obj.transform.GetChild(i).gameObject, ref mats);
        }
    }

    static public ActorHighLighting Create(GameObject obj) {
        ActorLightingNodes mats = new ActorLightingNodes();
        GatherSkinnedMaterial(obj, ref mats);
        if (mats.IsEmpty()){
            return null;
        }

        return new ActorHighLighting(mats);
    }
}

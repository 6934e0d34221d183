/*
 * Swaps the main texture of this MeshRenderer's material for one loaded through ResourceMgr during
 * Awake, from meshTexPath or, with loadByLang, from resName under the current language's
 * WordImage_ folder.
 */
using UnityEngine;
using System.IO;

[RequireComponent(typeof(MeshRenderer))]
public class DynamicLoadMeshTexture : MonoBehaviour
{
	public string meshTexPath;
    public string resName = null;

    [HideInInspector]
    public bool loadByLang = false;

	private void Awake()
	{
		MeshRenderer render = gameObject.GetComponent<MeshRenderer>();
		if (render == null)
		{
			return;
		}

		// sharedMaterial is the asset used by every renderer that references it, so all of them
		// show the new texture.
		Material material = render.sharedMaterial;
		if (material != null)
		{
			Texture2D texture = LoadMatTexture();
			if (texture != null)
			{
				material.mainTexture = texture;
			}
		}
	}

    private Texture2D LoadMatTexture()
    {
        string path = string.Empty;

        if (loadByLang)
        {
            string langCode = I18NHelper.GetCurrentLanguageCode();
            string resTag = string.Format("WordImage_{0}", langCode);
            path = VfsHelper.NormalizePath(Path.Combine(resTag, resName));
        }
        else
        {
            path = meshTexPath;
        }


        return ResourceMgr.Load(path)  as Texture2D;
    }
}

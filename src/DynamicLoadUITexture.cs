/*
 * Sets this UITexture's texture during Awake from a ResourceMgr load; the texture is left as it
 * was when nothing loads.
 */
using UnityEngine;
using System.IO;

[RequireComponent(typeof(UITexture))]
public class DynamicLoadUITexture : MonoBehaviour
{
    public string path;
    public string resName = null;

    [HideInInspector]
    public bool loadByLang = false;

    private void Awake()
    {
        UITexture uiTex = gameObject.GetComponent<UITexture>();
        if (uiTex != null)
        {
            Texture2D tex = LoadTexture();
            if (tex != null)
            {
                uiTex.mainTexture = tex;
            }
        }
    }

    private Texture2D LoadTexture()
    {
        string texPath = string.Empty;
        // With loadByLang the path is resName under WordImage_ plus the current language code, and
        // resName must not be null; otherwise path is used as given.
        if (loadByLang)
        {
            string langCode = I18NHelper.GetCurrentLanguageCode();
            string resTag = string.Format("WordImage_{0}", langCode);
            texPath = VfsHelper.NormalizePath(Path.Combine(resTag, resName));
        }
        else
        {
            texPath = path;
        }

        return ResourceMgr.Load(texPath) as Texture2D;
    }
}

/*
 * Swaps the main texture of the bitmap font on this object's UILabel for one loaded through
 * ResourceMgr during Awake. If the font, its material or the loaded texture is missing, nothing
 * changes.
 */
using UnityEngine;
using System.IO;

[RequireComponent(typeof(UILabel))]
public class DynamicLoadFont : MonoBehaviour
{
    public string fontTexPath = null;
    public string resName = null;

    [HideInInspector]
    public bool loadByLang = false;

	private void Awake()
    {
        UILabel label = gameObject.GetComponent<UILabel>();
        if (label == null)
        {
            return;
        }

        UIFont font = label.bitmapFont;
        if (font != null && font.material != null)
        {
            Texture2D texture = LoadMatTexture();
            if (texture != null)
            {
                font.material.mainTexture = texture;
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
            // Builds WordImage_ plus the language code, then resName inside it; Path.Combine
            // throws on a null resName, so it must be set whenever loadByLang is on.
            path = VfsHelper.NormalizePath(Path.Combine(resTag, resName));
        }
        else
        {
            path = fontTexPath;
        }

        return ResourceMgr.Load(path) as Texture2D;
    }
}

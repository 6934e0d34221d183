/*
 * Switches this object's UITexture between a normal and a gray material, replacing the whole
 * material rather than only its shader, and logs an error when the UITexture is absent.
 */
using UnityEngine;

public class GrayTextureMask : MonoBehaviour
{
    public Material normal;
    public Material gray;

    public void setGray()
    {
        UITexture texture = GetComponent<UITexture>();
        if (texture != null)
            texture.material = gray;
        else
            Debug.LogError("UITexture不存在");
    }

    public void setNormal()
    {
        UITexture texture = GetComponent<UITexture>();
        if (texture != null)
            texture.material = normal;
        else
            Debug.LogError("UITexture不存在");
    }
}

/*
 * Switches the shader of this object's UITexture between the normal and gray shaders; without a
 * UITexture either call does nothing.
 */
using UnityEngine;

public class GrayTexture : MonoBehaviour
{
    public Shader normal;
    public Shader gray;

    public void setGray()
    {
        UITexture texture = GetComponent<UITexture>();
        if (texture != null)
        {
            texture.shader = gray;
        }
    }

    public void setNormal()
    {
        UITexture texture = GetComponent<UITexture>();
        if (texture != null)
        {
            texture.shader = normal;
        }
    }
}

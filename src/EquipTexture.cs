/*
 * Switches this object's UITexture between the gray and normal shaders set in the inspector,
 * looking the component up on each call and logging an error when it is absent.
 */
using UnityEngine;

public class EquipTexture : MonoBehaviourX 
{
    public Shader normal;
    public Shader gray;

    UITexture texture;
	void Start ()
    {

	}
    void Update()
    {

    }

    public void setGray()
    {
        texture = GetComponent<UITexture>();
        if (texture != null)
            texture.shader = gray;
        else
            Debug.LogError("UITexture不存在");
    }
    public void setNormal()
    {
        texture = GetComponent<UITexture>();
        if (texture != null)
            texture.shader = normal;
        else
            Debug.LogError("UITexture不存在");
    }
}

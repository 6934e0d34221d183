/*
 * Loads the asset at assetPath on Start and instantiates it as a child of this object, renaming it
 * to specifyName when one is given. Load failure and a result that is not a GameObject are logged
 * as errors; an empty assetPath does nothing.
 */
using UnityEngine;

public class DynamicLoadPrefab : MonoBehaviour
{
	public string assetPath;
    public string specifyName;
    public bool normalTrans = true;

	void Start()
	{
        if (!string.IsNullOrEmpty(assetPath))
        {
            Object loadObj = ResourceMgr.Load(assetPath);
            if (loadObj != null)
            {
                GameObject ins = Instantiate(loadObj) as GameObject;
                if (ins != null)
                {
                    ins.transform.parent = gameObject.transform;
                    if (!string.IsNullOrEmpty(specifyName))
                    {
                        ins.name = specifyName;
                    }

                    // Assigning transform.parent keeps the world pose, so this reset puts the
                    // instance at the parent's origin with unit scale; with normalTrans off it
                    // keeps the prefab's world placement.
                    if (normalTrans)
                    {
                        ins.transform.localPosition = Vector3.zero;
                        ins.transform.localRotation = Quaternion.identity;
                        ins.transform.localScale = Vector3.one;
                    }
                }
                else
                {
                    Debug.LogError("InsDPrefabFail:" + assetPath);
                }
            }
            else
            {
                Debug.LogError("LoadDPrefabFail:" + assetPath);
            }
        }
	}
}

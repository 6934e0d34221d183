/*
 * Combines this object's child meshes for static batching once, at Start.
 */
using UnityEngine;

public class BatchRender : MonoBehaviour
{
    void Start()
    {
         StaticBatchingUtility.Combine(this.gameObject);
    }
}

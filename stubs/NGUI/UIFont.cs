// Stand-in for NGUI (the UI library): UIFont, the component on a bitmap font prefab; it keeps the
// font's material.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	[SerializeField] Material mMat;

	public Material material
	{
		get { return mMat; }
		set { mMat = value; }
	}
}

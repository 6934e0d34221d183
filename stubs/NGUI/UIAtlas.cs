// Stand-in for NGUI (the UI library): UIAtlas, the component on an atlas prefab. No texture is
// packed: the stand-in atlas only knows the names of its sprites (a prefab lists them in
// spriteNames, separated by ';').
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public string[] spriteNames = new string[0];

	/// <summary>The sprite of that name, or null when the atlas has none.</summary>
	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name) || spriteNames == null) return null;
		foreach (string s in spriteNames) if (s == name) return new UISpriteData(s);
		return null;
	}
}

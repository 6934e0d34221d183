// Stand-in for NGUI (the UI library): UISpriteData, one sprite of an atlas (only its name: no
// atlas is packed).
public class UISpriteData
{
	public string name;

	public UISpriteData(string name) { this.name = name; }
}

/// <summary>
/// Describes a packaged file by a type code and its internal path. The document path name appends
/// ".bytes", so "ui/main" gives "ui/main.bytes".
/// </summary>
public class BDFileInfo
{
	public const int TYPE_STREAM = 1;
	public const int TYPE_ASSETBUNDLE = 2;
	public const int TYPE_ASSETBUNDLE_I18N = 3;
	public const int TYPE_SCENES = 4; 
    public const int TYPE_WORDIMAGE = 5;

	public string internalAssetPath;
	public string documentPathname;
	public int fileType;
	public BDFileInfo(int fileType, string internalAssetPath)
	{
		this.fileType = fileType;
		this.internalAssetPath = internalAssetPath;
		this.documentPathname = string.Format("{0}.bytes", internalAssetPath);
	}
}

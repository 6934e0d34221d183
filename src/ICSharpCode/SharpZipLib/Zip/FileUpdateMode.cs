/*
 * Archive update mode: Safe as the zero default, or Direct.
 */
namespace ICSharpCode.SharpZipLib.Zip
{
	public enum FileUpdateMode
	{
		Safe,
		Direct
	}
}

/*
 * Deflate strategy choices: Default, Filtered or HuffmanOnly, numbered 0 to 2.
 */
namespace ICSharpCode.SharpZipLib.Zip.Compression
{
	public enum DeflateStrategy
	{
		Default,
		Filtered,
		HuffmanOnly
	}
}

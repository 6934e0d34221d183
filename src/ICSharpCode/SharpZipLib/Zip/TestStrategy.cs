/*
 * Whether archive testing stops at the first error or collects all of them.
 */
namespace ICSharpCode.SharpZipLib.Zip
{
	public enum TestStrategy
	{
		FindFirstError,
		FindAllErrors
	}
}

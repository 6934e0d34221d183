/*
 * Handler signature for directory failures, receiving the sender and ScanFailureEventArgs.
 */
namespace ICSharpCode.SharpZipLib.Core
{
	public delegate void DirectoryFailureHandler(object sender, ScanFailureEventArgs e);
}

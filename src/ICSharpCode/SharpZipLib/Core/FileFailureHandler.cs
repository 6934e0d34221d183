/*
 * Handler signature for file failures, receiving the sender and ScanFailureEventArgs.
 */
namespace ICSharpCode.SharpZipLib.Core
{
	public delegate void FileFailureHandler(object sender, ScanFailureEventArgs e);
}

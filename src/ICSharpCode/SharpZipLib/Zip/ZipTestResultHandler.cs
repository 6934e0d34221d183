/*
 * Callback receiving a test status and a message text.
 */
namespace ICSharpCode.SharpZipLib.Zip
{
	public delegate void ZipTestResultHandler(TestStatus status, string message);
}

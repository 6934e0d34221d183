/*
 * Supplies a single data stream without any entry arguments.
 */
using System.IO;

namespace ICSharpCode.SharpZipLib.Zip
{
	public interface IStaticDataSource
	{
		Stream GetSource();
	}
}

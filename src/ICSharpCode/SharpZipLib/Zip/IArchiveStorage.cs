/*
 * Archive update storage: reports its mode, supplies temporary, final, copied or direct-update
 * streams, and disposes.
 */
using System.IO;

namespace ICSharpCode.SharpZipLib.Zip
{
	public interface IArchiveStorage
	{
		FileUpdateMode UpdateMode
		{
			get;
		}

		Stream GetTemporaryOutput();

		Stream ConvertTemporaryToFinal();

		Stream MakeTemporaryCopy(Stream stream);

		Stream OpenForDirectUpdate(Stream stream);

		void Dispose();
	}
}

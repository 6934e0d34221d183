/*
 * Round-trips 200 copies of a short UTF-8 text through BZip2, checking that the bytes come back
 * unchanged and that the boolean argument decides whether the streams are closed afterwards.
 */
extern alias AssemblyCSharp;
using System.IO;
using System.Text;
using Xunit;
using BZip2 = AssemblyCSharp::ICSharpCode.SharpZipLib.BZip2.BZip2;

namespace Game.Tests
{
	public class BZip2Tests
	{
		[Fact]
		public void CompressThenDecompressGivesTheDataBackAndOnlyTheOwnerClosesTheStreams()
		{
			byte[] data = Encoding.UTF8.GetBytes(new StringBuilder().Insert(0, "version 1.0.2.3;", 200).ToString());
			MemoryStream source = new MemoryStream(data), packed = new MemoryStream();
			BZip2.Compress(source, packed, false, 9);
			Assert.True(source.CanRead && packed.CanWrite);
			Assert.True(packed.Length < data.Length);

			MemoryStream unpacked = new MemoryStream();
			// Passing true closes unpacked, so CanWrite turns false, yet ToArray still returns the
			// bytes of a closed MemoryStream.
			BZip2.Decompress(new MemoryStream(packed.ToArray()), unpacked, true);
			Assert.False(unpacked.CanWrite);
			Assert.Equal(data, unpacked.ToArray());
		}
	}
}

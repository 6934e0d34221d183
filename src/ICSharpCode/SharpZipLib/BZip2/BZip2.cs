/*
 * Wraps SharpZipLib's BZip2 streams in two one-shot helpers. Decompress reads compressed data
 * through a BZip2InputStream and copies it out, and Compress copies plain input into a
 * BZip2OutputStream over the output. Both copy in 4096-byte chunks with StreamUtils.Copy.
 * isStreamOwner decides whether the other stream, the one not wrapped, is closed afterwards.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Core;

namespace ICSharpCode.SharpZipLib.BZip2 {
    public static class BZip2
    {
        public static void Decompress(Stream inStream, Stream outStream, bool isStreamOwner)
        {
            if (inStream == null || outStream == null) {
                throw new System.Exception ("Null Stream");
            }

            try {
                using (BZip2InputStream bzipInput = new BZip2InputStream(inStream)) {
                    bzipInput.IsStreamOwner = isStreamOwner;
                    StreamUtils.Copy(bzipInput, outStream, new byte[4096]);
                }
            }
            finally {
                // The finally block runs even when the copy throws, so an owned output stream is
                // closed on failure too.
                if (isStreamOwner) {
                    outStream.Close();
                }
            }
        }

        public static void Compress(Stream inStream, Stream outStream, bool isStreamOwner, int level)
        {
            if (inStream == null || outStream == null) {
                throw new System.Exception ("Null Stream");
            }

            try {
                using (BZip2OutputStream bzipOutput = new BZip2OutputStream(outStream, level) ) {
                    bzipOutput.IsStreamOwner = isStreamOwner;
                    StreamUtils.Copy(inStream, bzipOutput, new byte[4096]);
                }
            }
            finally {
                // The finally block runs even when the copy throws, so an owned input stream is
                // closed on failure too.
                if (isStreamOwner) {
                    inStream.Close();
                }
            }
        }
    }
}

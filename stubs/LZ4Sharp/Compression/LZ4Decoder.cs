// Stands in for the Compression namespace (LZ4Decoder): see README.md. Hands the work on to K4os.Compression.LZ4.Streams.
using System.IO;
using K4os.Compression.LZ4.Streams;

namespace Compression
{
    public static class LZ4Decoder
    {
        /// <summary>The content of the LZ4 frame the stream holds, decoded whole, so it can seek.</summary>
        public class DecompressionStream : MemoryStream
        {
            public DecompressionStream(Stream compressed)
            {
                compressed.Position = 0;
                using (var decoder = LZ4Stream.Decode(compressed, leaveOpen: true))
                {
                    decoder.CopyTo(this);
                }
                Position = 0;
            }
        }
    }
}

// Stands in for the Compression namespace (LZ4Header, the head of an LZ4 frame): see README.md.
using System;
using System.IO;

namespace Compression
{
    /// <summary>The head of an LZ4 frame: its magic number and the largest block it holds.</summary>
    public class LZ4Header
    {
        private const uint Magic = 0x184D2204;

        /// <summary>The largest block of the frame, in bytes (64 KB to 4 MB).</summary>
        public int BlockLen { get; private set; }

        /// <summary>Reads a frame's head from the stream; null when the stream holds no LZ4 frame.</summary>
        public static LZ4Header ReadFromStream(Stream stream)
        {
            var head = new byte[6];
            if (stream.Read(head, 0, head.Length) < head.Length || BitConverter.ToUInt32(head, 0) != Magic)
                return null;
            int blockSizeId = (head[5] >> 4) & 0x7;
            return new LZ4Header { BlockLen = blockSizeId < 4 ? 0 : 1 << (8 + 2 * blockSizeId) };
        }
    }
}

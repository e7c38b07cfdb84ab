// Stands in for LZ4Sharp (LZ4DecompressorFactory): see README.md. Hands the work on to K4os.Compression.LZ4.
using K4os.Compression.LZ4;

namespace LZ4Sharp
{
    public static class LZ4DecompressorFactory
    {
        public static ILZ4Decompressor CreateNew()
        {
            return new BlockDecompressor();
        }

        private class BlockDecompressor : ILZ4Decompressor
        {
            public int DecompressKnownSize(byte[] compressed, byte[] decompressed, int decompressedSize)
            {
                int decoded = LZ4Codec.Decode(compressed, 0, compressed.Length, decompressed, 0, decompressedSize);
                if (decoded != decompressedSize)
                    throw new System.IO.InvalidDataException("LZ4 block does not decode to " + decompressedSize + " bytes");
                return decoded;
            }
        }
    }
}

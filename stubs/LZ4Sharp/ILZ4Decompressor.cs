// Stands in for LZ4Sharp (ILZ4Decompressor): see README.md.
namespace LZ4Sharp
{
    public interface ILZ4Decompressor
    {
        /// <summary>Decodes a raw LZ4 block into the first decompressedSize bytes of decompressed.</summary>
        int DecompressKnownSize(byte[] compressed, byte[] decompressed, int decompressedSize);
    }
}

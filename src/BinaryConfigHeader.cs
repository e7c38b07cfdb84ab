/*
 * Writes and checks the fixed three-byte marker that opens a binary config stream. Write emits the
 * marker, and Read pulls that many bytes without comparing them. DataStartsWith compares those
 * bytes with the marker and puts the stream back at its starting position on every outcome, so the
 * stream must be seekable and nothing is consumed.
 */
using System.IO;

public static class BinaryConfigHeader
{
    // Bytes 66 73 78 "B I N"
    private static readonly byte[] Header = new byte[] { 0x42, 0x49, 0x4E };

    public static void Write(BinaryWriter writer)
    {
        writer.Write(Header);
    }

    public static byte[] Read(Stream reader)
    {
        var data = new byte[Header.Length];
        reader.Read(data, 0, Header.Length);
        return data;
    }

    public static bool DataStartsWith(Stream stream)
    {
        long pos = stream.Position;
        var data = Read(stream);
        if (data.Length < Header.Length)
        {
            stream.Position = pos;
            return false;
        }
        for (int i = 0; i < Header.Length; i++)
        {
            if (data[i] != Header[i])
            {
                stream.Position = pos;
                return false;
            }
        }
        stream.Position = pos;
        return true;
    }
}

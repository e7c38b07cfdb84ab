// Stands in for NGUI (NGUIText): see README.md.
using UnityEngine;

/// <summary>
/// Text helpers: colours written as hex, and the dynamic font of the label last laid out.
/// </summary>
public static class NGUIText
{
    /// <summary>The true-type font of the label whose text was last set.</summary>
    public static Font dynamicFont;

    /// <summary>Reads six hex digits (RRGGBB) from offset as an opaque colour.</summary>
    public static Color ParseColor(string text, int offset = 0)
    {
        int r = (HexToDecimal(text[offset]) << 4) | HexToDecimal(text[offset + 1]);
        int g = (HexToDecimal(text[offset + 2]) << 4) | HexToDecimal(text[offset + 3]);
        int b = (HexToDecimal(text[offset + 4]) << 4) | HexToDecimal(text[offset + 5]);
        return new Color(r / 255f, g / 255f, b / 255f, 1f);
    }

    /// <summary>The value of one hex digit; 15 for a character that is not one.</summary>
    static int HexToDecimal(char ch)
    {
        if (ch >= '0' && ch <= '9') return ch - '0';
        if (ch >= 'a' && ch <= 'f') return ch - 'a' + 10;
        if (ch >= 'A' && ch <= 'F') return ch - 'A' + 10;
        return 0xF;
    }
}

// Stands in for NGUI (UISpriteData): see README.md.

/// <summary>
/// Where one sprite lies in its atlas's texture, and its borders, in pixels.
/// </summary>
[System.Serializable]
public class UISpriteData
{
    public string name = "Sprite";
    public int width;
    public int height;
    public int borderLeft;
    public int borderRight;
    public int borderTop;
    public int borderBottom;
}

using UnityEngine;

/// <summary>
/// Asset that supplies label fonts, either for a given id or a default.
/// </summary>
public abstract class FontProvider : ScriptableObject
{
    public abstract Font GetFont(string id);
    public abstract Font GetFont();
}

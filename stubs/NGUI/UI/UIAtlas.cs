// Stands in for NGUI (UIAtlas): see README.md.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A texture holding many sprites, and the list of where each one lies.
/// </summary>
public class UIAtlas : MonoBehaviour
{
    public Material spriteMaterial;
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        return spriteList.Find(s => s.name == name);
    }
}

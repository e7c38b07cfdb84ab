using UnityEngine;

/// <summary>
/// One render texture that RenderTextureManager creates and shares between the effects' passes.
/// </summary>
public class UberRenderTexture
{
    internal RenderTexture renderTexture;
}

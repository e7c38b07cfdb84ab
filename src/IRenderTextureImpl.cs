/*
 * Internal render-texture backend that binds to materials, globals or as render target and exposes
 * buffers and size.
 */
using UnityEngine;

internal interface IRenderTextureImpl
{
    void ApplyToMaterial(Material mat, string paramName, string paramNameST);

    void ApplyToGlobal(string paramName, string paramNameST);

    void SetAsDestination();

    RenderBuffer ColorBuffer();

    RenderBuffer DepthBuffer();

    int Width();

    int Height();
}

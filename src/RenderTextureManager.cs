using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the render textures the post effects draw into, and draws a material over a target.
/// </summary>
public class RenderTextureManager
{
    internal List<UberRenderTexture> _uberTextures = new List<UberRenderTexture>();

    internal void CreateAllRenderTextures()
    {
        for (int i = 0; i < _uberTextures.Count; i++)
        {
            _uberTextures[i].renderTexture.Create();
        }
    }

    internal void DestroyAllRenderTextures()
    {
        for (int i = 0; i < _uberTextures.Count; i++)
        {
            RenderTexture rt = _uberTextures[i].renderTexture;
            rt.Release();
            Object.DestroyImmediate(rt);
        }
        _uberTextures.Clear();
    }

    /// <summary>
    /// Draws source through the material's pass into destination (the screen when it holds no texture).
    /// </summary>
    internal static void Blit(RenderTextureWrapper source, RenderTextureWrapper destination, Material material, int pass)
    {
        destination.SetAsDestination();
        material.SetTexture("_MainTex", source.renderTexture);
        material.SetPass(pass);
        DrawScreenQuad();
    }

    internal static void DrawScreenQuad()
    {
        GL.PushMatrix();
        GL.LoadOrtho();
        GL.Begin(GL.TRIANGLE_STRIP);
        GL.TexCoord2(0.0f, 0.0f);
        GL.Vertex3(0.0f, 0.0f, 0.0f);
        GL.TexCoord2(1.0f, 0.0f);
        GL.Vertex3(1.0f, 0.0f, 0.0f);
        GL.TexCoord2(0.0f, 1.0f);
        GL.Vertex3(0.0f, 1.0f, 0.0f);
        GL.TexCoord2(1.0f, 1.0f);
        GL.Vertex3(1.0f, 1.0f, 0.0f);
        GL.End();
        GL.PopMatrix();
    }
}

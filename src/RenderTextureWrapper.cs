using UnityEngine;

/// <summary>
/// One target of the post-process program: a render texture, or the screen when the texture is
/// null (the program's destination may be either).
/// </summary>
public class RenderTextureWrapper
{
    RenderTexture _renderTexture;

    public RenderTextureWrapper(RenderTexture renderTexture)
    {
        _renderTexture = renderTexture;
    }

    public RenderTexture renderTexture
    {
        get { return _renderTexture; }
    }

    public void SetAsDestination()
    {
        RenderTexture.active = _renderTexture;
    }

    public int Width()
    {
        return null != _renderTexture ? _renderTexture.width : Screen.width;
    }

    public int Height()
    {
        return null != _renderTexture ? _renderTexture.height : Screen.height;
    }
}

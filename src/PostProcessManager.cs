using UnityEngine;

/// <summary>
/// Runs the post-process program of the current configuration on this object's camera.
/// </summary>
[RequireComponent(typeof(Camera))]
public class PostProcessManager : MonoBehaviour
{
    public Shader composeShader;
    public PostProcessConfiguration defaultConfiguration;

    PostProcessProgram _program;
    RenderTexture _sourceTexture;

    public PostProcessConfiguration CurrentConfiguration { get; set; }

    /// <summary>
    /// The given camera draws into a texture of screen size, which this camera post-processes.
    /// </summary>
    public void AttachCameraToPostProcess(Camera sourceCamera)
    {
        _sourceTexture = new RenderTexture(Screen.width, Screen.height, 24);
        sourceCamera.targetTexture = _sourceTexture;
    }

    void OnEnable()
    {
        if (null == CurrentConfiguration)
        {
            CurrentConfiguration = defaultConfiguration;
        }
    }

    void Update()
    {
        if (null == CurrentConfiguration)
        {
            return;
        }
        if (null == _program)
        {
            _program = new PostProcessProgram(composeShader, CurrentConfiguration, camera);
        }
        _program.Update(CurrentConfiguration);
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (null == _program)
        {
            return;
        }
        RenderTextureWrapper src = new RenderTextureWrapper(null != _sourceTexture ? _sourceTexture : source);
        // No depth texture is rendered for the effects.
        _program.Execute(CurrentConfiguration, src, null, new RenderTextureWrapper(destination));
    }

    void OnDisable()
    {
        if (null != _program)
        {
            _program.DestroyResources();
            _program = null;
        }
    }
}

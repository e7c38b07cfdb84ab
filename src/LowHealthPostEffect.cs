/*
 * Toggles the low-health look of the post-process compose pass: Show and Hide flip a pair of
 * global shader keywords in opposite directions, so after either call exactly one of the two is
 * enabled, and PatchCompose copies the saturation vector and opacity from
 * LowHealthPostEffectSettings into the compose material.
 */
using UnityEngine;

public class LowHealthPostEffect : PostEffect
{
    public override void Show()
    {
        base.Show();
        Shader.EnableKeyword("LOW_HEALTH_ENABLED");
        Shader.DisableKeyword("LOW_HEALTH_DISABLED");
    }
    
    public override void Hide()
    {
        base.Hide();
        Shader.DisableKeyword("LOW_HEALTH_ENABLED");
        Shader.EnableKeyword("LOW_HEALTH_DISABLED");
    }
    
    public override void Init(PostEffectSettings settings, Camera postProcessManagerCamera, RenderTextureManager renderTextureManager)
    {

    }
    
    public override void PatchCompose(PostEffectSettings settings, Material composeMaterial)
    {
        var lowHealthSettings = settings as LowHealthPostEffectSettings;
        composeMaterial.SetVector("_LowHealthSaturation", lowHealthSettings.LowHealthSaturation);
        composeMaterial.SetFloat("_LowHealthOpacity", lowHealthSettings.LowHealthOpacity);
    }
}

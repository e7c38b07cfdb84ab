/*
 * Copies the bloom values of a BloomPostEffectSettings into the compose material's shader
 * properties, so the compose pass draws bloom with them.
 */
using UnityEngine;

/// <summary>
/// Bloom, applied through the compose material from BloomPostEffectSettings.
/// </summary>
public class BloomPostEffect : PostEffect
{
    public override void PatchCompose(PostEffectSettings settings, Material composeMaterial)
    {
        // A settings object of any other type makes s null, so the first SetFloat below throws.
        var s = settings as BloomPostEffectSettings;
        composeMaterial.SetFloat("_BloomBlackThreshold", s.blackThreshold);
        composeMaterial.SetFloat("_BloomBlurSpread", s.blurSpread);
        composeMaterial.SetFloat("_BloomIntensity", s.intensity);
        composeMaterial.SetVector("_BloomSaturation", s.saturation);
    }
}

using UnityEngine;

/// <summary>
/// Full-screen blur, applied through the compose material from BlurPostEffectSettings.
/// </summary>
public class BlurPostEffect : PostEffect
{
    public override void PatchCompose(PostEffectSettings settings, Material composeMaterial)
    {
        var s = settings as BlurPostEffectSettings;
        composeMaterial.SetFloat("_BlurSpread", s.blurSpread);
    }
}

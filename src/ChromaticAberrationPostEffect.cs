using UnityEngine;

/// <summary>
/// Chromatic aberration, applied through the compose material from ChromaticAberrationPostEffectSettings.
/// </summary>
public class ChromaticAberrationPostEffect : PostEffect
{
    public override void PatchCompose(PostEffectSettings settings, Material composeMaterial)
    {
        var s = settings as ChromaticAberrationPostEffectSettings;
        composeMaterial.SetFloat("_Aberration", s.aberration);
    }
}

/*
 * Holds the aberration amount for ChromaticAberrationPostEffect and copies it, after the base
 * fields, onto another settings object of this type.
 */
using UnityEngine;

/// <summary>
/// Values for ChromaticAberrationPostEffect; GetPostEffectType pairs them with it.
/// </summary>
[AddComponentMenu("Helios/PostProcess/ChromaticAberrationPostEffectSettings")]
[ExecuteInEditMode]
public class ChromaticAberrationPostEffectSettings : PostEffectSettings
{
    public float aberration;

    public override System.Type GetPostEffectType()
    {
        return typeof(ChromaticAberrationPostEffect);
    }

    public override void Clone(PostEffectSettings other)
    {
        base.Clone(other);
        // Any other type makes to null, so the copy below throws.
        ChromaticAberrationPostEffectSettings to = other as ChromaticAberrationPostEffectSettings;
        to.aberration = aberration;
    }
}

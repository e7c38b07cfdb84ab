/*
 * Holds the blur spread for BlurPostEffect and copies it, after the base fields, onto another
 * BlurPostEffectSettings.
 */
using UnityEngine;

/// <summary>
/// Values for BlurPostEffect; GetPostEffectType pairs them with it.
/// </summary>
[AddComponentMenu("Helios/PostProcess/BlurPostEffectSettings")]
[ExecuteInEditMode]
public class BlurPostEffectSettings : PostEffectSettings
{
    public float blurSpread;

    public override System.Type GetPostEffectType()
    {
        return typeof(BlurPostEffect);
    }

    public override void Clone(PostEffectSettings other)
    {
        base.Clone(other);
        // A settings object of another type makes to null, and the assignment below throws.
        BlurPostEffectSettings to = other as BlurPostEffectSettings;
        to.blurSpread = blurSpread;
    }
}

/*
 * Holds the bloom values edited on a component and names BloomPostEffect as the effect that reads
 * them. Clone copies the values onto another settings object of the same type.
 */
using UnityEngine;

/// <summary>
/// Values for BloomPostEffect; GetPostEffectType pairs them with it.
/// </summary>
[AddComponentMenu("Helios/PostProcess/BloomPostEffectSettings")]
[ExecuteInEditMode]
public class BloomPostEffectSettings : PostEffectSettings
{
    public enum BlurQuality
    {
        Simple
    }

    public enum BloomSize
    {
        Tiny
    }

    public BlurQuality blurQuality;
    public BloomSize bloomSize;
    public float blackThreshold;
    public float blurSpread;
    public float intensity;
    public Vector4 saturation;

    public override System.Type GetPostEffectType()
    {
        return typeof(BloomPostEffect);
    }

    public override void Clone(PostEffectSettings other)
    {
        // The base copies its own fields first. other must be a BloomPostEffectSettings; otherwise
        // to is null and the first assignment throws.
        base.Clone(other);
        BloomPostEffectSettings to = other as BloomPostEffectSettings;
        to.blurQuality = blurQuality;
        to.bloomSize = bloomSize;
        to.blackThreshold = blackThreshold;
        to.blurSpread = blurSpread;
        to.intensity = intensity;
        to.saturation = saturation;
    }
}

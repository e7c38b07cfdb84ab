/*
 * Holds the inspector-editable values for the low-health effect, a saturation vector and an
 * opacity that defaults to 1, and names LowHealthPostEffect as the effect type these settings
 * drive.
 */
using UnityEngine;

[AddComponentMenu("Helios/PostProcess/LowHealthPostEffectSettings")]
[ExecuteInEditMode]
public class LowHealthPostEffectSettings : PostEffectSettings
{
    public Vector4 LowHealthSaturation;
    public float LowHealthOpacity = 1.0f;
    
    public override void Clone(PostEffectSettings other)
    {

    }
    
    public override System.Type GetPostEffectType()
    {
        return typeof(LowHealthPostEffect);
    }
    
    public override void Blend(PostEffectSettings fromSettings, PostEffectSettings toSettings, float lerpTime)
    {

    }
}

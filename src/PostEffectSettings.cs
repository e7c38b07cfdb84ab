using System;
using UnityEngine;

/// <summary>
/// Awake and OnDestroy reach the configuration on the same object, so the component is required
/// there.
/// </summary>
[RequireComponent(typeof(PostProcessConfiguration))]
[ExecuteInEditMode]
public abstract class PostEffectSettings : MonoBehaviour
{
	//This function returns the PostEffect subclass type this setting relates to.
	//the returned type needs to derived from PostEffect class
    public abstract Type GetPostEffectType();

    private void Awake()
    {
        PostProcessConfiguration ppr = GetComponent<PostProcessConfiguration>();
        // This only marks the configuration dirty. The settings are read again on its next lookup.
        ppr.AddSettings(this);
    }

    private void OnDestroy()
    {
        PostProcessConfiguration ppr = GetComponent<PostProcessConfiguration>();
        ppr.RemoveSettings(this);
    }

    private void OnEnable()
    {
    }

    public virtual void Clone(PostEffectSettings other)
    {
        // The base class copies only the enabled flag. Subclasses must copy their own fields.
        other.enabled = enabled;
    }

    //lerpTime from 0.0f to 1.0f
    public virtual void Blend(PostEffectSettings fromSett, PostEffectSettings toSett, float lerpTime)
    {
        // Keeps the effect on while either end of the blend is on, so it does not vanish in the
        // middle of a transition.
        enabled = fromSett.enabled || toSett.enabled;
    }
}

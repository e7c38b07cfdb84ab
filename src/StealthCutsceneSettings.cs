/*
 * Stealth cutscene asset. It adds AI clips, decoration objects, a scene-centre offset, and fade
 * and time-scale curves with their colours to the base settings.
 */
using System.Collections.Generic;
using UnityEngine;

public class StealthCutsceneSettings : DefaultCutsceneSettings
{
    public List<AnimationClip> aiAnimations = new List<AnimationClip>();
    public List<CutsceneDecorationObject> decorationObjects = new List<CutsceneDecorationObject>();
    public Color fadeEffectColor;
    public Color fadeEffectColorInverted;
    public AnimationCurve fadeCurve;
    public Vector3 sceneCenterOffset;
    public AnimationCurve timeScaleCurve;
    public float finishUnfadeLength;
}

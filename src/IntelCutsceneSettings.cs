/*
 * Intel cutscene asset. On top of the base settings it adds a flash card prefab with a spawn time
 * and dummy name, a scene-centre offset, fade and time-scale curves, AI clips and decoration
 * objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class IntelCutsceneSettings : DefaultCutsceneSettings
{
    public GameObject flashCard;
    public Color fadeEffectColor;
    public Color fadeEffectColorInverted;
    public AnimationCurve fadeCurve;
    public Vector3 sceneCenterOffset;
    public AnimationCurve timeScaleCurve;
    public float timeToSpawnFlashCard;
    public string flashDummyName;
    public float finishUnfadeLength;
    public List<AnimationClip> aiAnimations = new List<AnimationClip>();
    public List<DefaultCutsceneSettings.CutsceneDecorationObject> decorationObjects = new List<DefaultCutsceneSettings.CutsceneDecorationObject>();
}

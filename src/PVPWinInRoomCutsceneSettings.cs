/*
 * Settings for the PVP in-room win cutscene. Beyond the base asset it lists AI clips, decoration
 * objects, prefabs to attach to named player dummies, and scene objects paired with animation
 * names. It also holds fade and time-scale curves, two weapon placement flags and the name of the
 * scene-centre object.
 */
using System.Collections.Generic;
using UnityEngine;

public class PVPWinInRoomCutsceneSettings : DefaultCutsceneSettings
{
    public List<AnimationClip> aiAnimations = new List<AnimationClip>();
    public List<DefaultCutsceneSettings.CutsceneDecorationObject> decorationObjects = new List<DefaultCutsceneSettings.CutsceneDecorationObject>();
    public List<DefaultCutsceneSettings.CutsceneObjectOnPlayerDummy> playerDummyAndObjects = new List<DefaultCutsceneSettings.CutsceneObjectOnPlayerDummy>();
    /// <summary>
    /// The initializer uses the short nested type name, which resolves through the base class
    /// DefaultCutsceneSettings.
    /// </summary>
    public List<DefaultCutsceneSettings.CutsceneAnimatedObject> sceneAnimatedObjects = new List<CutsceneAnimatedObject>();
    public Color fadeEffectColor;
    public Color fadeEffectColorInverted;
    public AnimationCurve fadeCurve;
    public AnimationCurve timeScaleCurve;
    public float finishUnfadeLength;
    public bool playerWithWeaponOnHands;
    public bool playerWithWeaponOnSpine;
    public string sceneCenterObjectName;
}

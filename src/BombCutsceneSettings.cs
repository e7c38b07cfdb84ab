/*
 * Asset data read by BombObjectiveSequence: the explosion prefab, two explosion start times and
 * node-relative offsets, fade and time-scale curves, and the particle playback speed.
 */
using UnityEngine;

public class BombCutsceneSettings : DefaultCutsceneSettings
{
    public GameObject explosionEffect;
    public Color fadeEffectColor;
    public Color fadeEffectColorInverted;
    public AnimationCurve fadeCurve;
    public AnimationCurve timeScaleCurve;
    public float timeToStartExplosionEffect;
    public Vector2 explosionOffset;
    public float timeToStartExplosion2Effect;
    public Vector2 explosion2Offset;
    public float finishUnfadeLength;
    public float speedExplosion;
}

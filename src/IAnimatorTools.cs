/*
 * Animator helper contract: triggers by parameter hash, layer-weight tweens and look-at toggling,
 * with durations passed as timeFor01.
 */
using System;
using UnityEngine;

public interface IAnimatorTools
{
    Animator animator { get; }

    void SetTrigger(int parameterHash);

    void SetTrigger(int parameterHash, int value);

    void TweenLayerWeight(int layer, float target, float timeFor01);

    void EnableLookAt(Func<Vector3> LookAtTarget, float timeFor01, bool strong);

    void DisableLookAt(float timeFor01);
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers on the object's Animator: triggers, layer weights moved over time, and a look-at
/// target followed with a weight that fades in and out. DISABLE switches every look-at off.
/// </summary>
public class AnimatorTools : MonoBehaviour, IAnimatorTools
{
    public static bool DISABLE = false;

    private class LayerTween
    {
        public float target;
        public float speed;
    }

    private readonly Dictionary<int, LayerTween> _layerTweens = new Dictionary<int, LayerTween>();

    private Animator _animator;
    private Func<Vector3> _lookAtTarget;
    private float _lookAtWeight;
    private float _lookAtWeightTarget;
    private float _lookAtSpeed;
    private bool _lookAtStrong;

    public Animator animator
    {
        get
        {
            if (_animator == null)
                _animator = GetComponentInChildren<Animator>();
            return _animator;
        }
    }

    public void SetTrigger(int parameterHash)
    {
        animator.SetTrigger(parameterHash);
    }

    /// <summary>
    /// The value goes into the integer parameter of the same hash.
    /// </summary>
    public void SetTrigger(int parameterHash, int value)
    {
        animator.SetInteger(parameterHash, value);
    }

    /// <summary>
    /// timeFor01 is the time a change of the whole 0..1 range takes; 0 sets the weight at once.
    /// </summary>
    public void TweenLayerWeight(int layer, float target, float timeFor01)
    {
        if (timeFor01 <= 0f)
        {
            _layerTweens.Remove(layer);
            animator.SetLayerWeight(layer, target);
            return;
        }
        _layerTweens[layer] = new LayerTween { target = target, speed = 1f / timeFor01 };
    }

    public void EnableLookAt(Func<Vector3> LookAtTarget, float timeFor01, bool strong)
    {
        _lookAtTarget = LookAtTarget;
        _lookAtStrong = strong;
        TweenLookAt(1f, timeFor01);
    }

    public void DisableLookAt(float timeFor01)
    {
        TweenLookAt(0f, timeFor01);
    }

    private void TweenLookAt(float target, float timeFor01)
    {
        _lookAtWeightTarget = target;
        _lookAtSpeed = timeFor01 > 0f ? 1f / timeFor01 : float.PositiveInfinity;
        if (float.IsPositiveInfinity(_lookAtSpeed))
            _lookAtWeight = target;
    }

    private void Update()
    {
        if (animator == null)
            return;
        var finished = new List<int>();
        foreach (var pair in _layerTweens)
        {
            float weight = Mathf.MoveTowards(animator.GetLayerWeight(pair.Key), pair.Value.target, pair.Value.speed * Time.deltaTime);
            animator.SetLayerWeight(pair.Key, weight);
            if (weight == pair.Value.target)
                finished.Add(pair.Key);
        }
        foreach (var layer in finished)
            _layerTweens.Remove(layer);

        if (!float.IsPositiveInfinity(_lookAtSpeed))
            _lookAtWeight = Mathf.MoveTowards(_lookAtWeight, _lookAtWeightTarget, _lookAtSpeed * Time.deltaTime);
        if (DISABLE)
            _lookAtWeight = 0f;
        if (_lookAtWeight == 0f && _lookAtWeightTarget == 0f)
            _lookAtTarget = null;
    }
}

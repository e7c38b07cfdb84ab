/*
 * Plays weapon animations on a wrapped Animation component, mapping each state to a clip name and
 * stretching playback so that one clip lasts the requested interval.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponAnimationPlayer : IWeaponAnimationPlayer
{
    private Animation _anim;


    Dictionary<WeaponAnimationState, string> AnimStatesNames = new Dictionary<WeaponAnimationState, string>
        {
            {WeaponAnimationState.Shoot, "Shoot"}
        };

    public WeaponAnimationPlayer(Animation obj)
    {
        _anim = obj;
    }

    public void Play(WeaponAnimationState state)
    {
        Play(state, 1f);
    }

    public void Play(WeaponAnimationState state, float interval)
    {
        if (_anim[AnimStatesNames[state]] != null)
        {
            // Speed is clip length divided by interval. For example, a 0.5 s clip with an interval
            // of 0.25 plays at speed 2 and finishes in 0.25 s.
            _anim[AnimStatesNames[state]].speed = _anim[AnimStatesNames[state]].length / interval;
            _anim.Play(AnimStatesNames[state]);
        }
    }
}

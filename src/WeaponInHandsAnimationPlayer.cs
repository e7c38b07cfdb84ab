/*
 * Implements the weapon animation player interface with a constructor and two Play overloads that
 * ignore their state and interval arguments.
 */
using UnityEngine;

public class WeaponInHandsAnimationPlayer : IWeaponAnimationPlayer
{
    public WeaponInHandsAnimationPlayer()
    {
    }

    public void Play(WeaponAnimationState state)
    {
    }

    public void Play(WeaponAnimationState state, float interval)
    {
    }
}

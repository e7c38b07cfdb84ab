/// <summary>
/// Plays weapon animation states, optionally with an interval; Shoot is the only state.
/// </summary>
public interface IWeaponAnimationPlayer
{
    void Play(WeaponAnimationState state);

    void Play(WeaponAnimationState state, float interval);
}

public enum WeaponAnimationState
{
    Shoot = 0,
}

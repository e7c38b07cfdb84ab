/// <summary>
/// Weapon exposing a settable flag for crosshair visibility.
/// </summary>
public interface IWeaponWithHidableCrosshair
{
    bool crosshairIsVisible { get; set; }
}

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// The place of a weapon type the player has no weapon of: only the type's icon shows.
    /// </summary>
    public class WeaponPlateEmpty : BaseWeaponPlate
    {
    }
}

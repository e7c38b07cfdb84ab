namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// The tier plate that evolves a weapon. Beside an upgrade-all plate, the upgrades view moves
    /// its buy button aside.
    /// </summary>
    public class WeaponEvolvePlate : TierUpgradePlate
    {
    }
}

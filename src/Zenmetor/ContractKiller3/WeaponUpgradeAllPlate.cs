namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// The plate that buys every upgrade of a weapon's tier at once. Beside an evolve plate, the
    /// upgrades view moves its buy button aside.
    /// </summary>
    public class WeaponUpgradeAllPlate : TierUpgradePlate
    {
    }
}

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Marks the units of a mission (enemies, turrets, drones and the player).
    /// </summary>
    public interface IUnit
    {
    }
}

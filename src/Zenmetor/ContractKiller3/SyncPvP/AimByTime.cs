namespace Zenmetor.ContractKiller3.SyncPvP
{
    /// <summary>
    /// How an AimingSimulator moves to its point: evenly, arriving after time seconds.
    /// </summary>
    public class AimByTime
    {
        public float time;
    }
}

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Prefab shown for a mission node on the map.
    /// </summary>
    public class MissionIconRef : EntityRef
    {
        public string prefab_path;
    }
}

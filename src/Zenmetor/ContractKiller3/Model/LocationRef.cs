namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Place of a mission node on the chapter map.
    /// </summary>
    public class LocationRef : EntityRef
    {
        public float x;
        public float y;
    }
}

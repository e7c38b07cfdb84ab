namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Opens a chapter before its unlock date.
    /// </summary>
    public class EarlyUnlockItemRef : EntityRef
    {
        public string chapter_id;
    }
}

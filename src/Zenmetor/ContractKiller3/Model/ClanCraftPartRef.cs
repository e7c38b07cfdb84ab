namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Also referred to as CraftPart
    /// </summary>
    public class ClanCraftPartRef : CraftPartRef, IClanItem
    {        
    }
}

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// The shown name of a weapon parameter; its id is the UpgradeType's name.
    /// </summary>
    public class WeaponParameterRef : EntityRef, ILocRef
    {
        [LocalizableField]
        public string lid { get; set; }
    }
}

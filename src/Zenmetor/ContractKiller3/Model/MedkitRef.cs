/*
 * Countable, always-addable ref holding a health amount and a cooldown.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class MedkitRef : EntityRef, IAlwaysAddableRef, ICountableRef
    {
        public float health;
        public float cooldown;
    }
}

/*
 * Throwable weapon ref adding an affected radius to the shared throwable data.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class LawRocketWeaponRef : ThrowableWeaponRef, IAlwaysAddableRef, ICountableRef
    {
        public float affected_radius;
    }
}

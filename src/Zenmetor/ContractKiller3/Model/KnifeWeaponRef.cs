/*
 * Throwable weapon ref with no fields of its own, only its interfaces.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class KnifeWeaponRef : ThrowableWeaponRef, IAlwaysAddableRef, ICountableRef
    {
    }
}

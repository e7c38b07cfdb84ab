/*
 * Throwable weapon data with an affected radius and a type string for ITypeRef.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class GrenadeWeaponRef : ThrowableWeaponRef, IAlwaysAddableRef, ICountableRef, ITypeRef
    {
        public float affected_radius;
        public string type { get; set; }
    }
}

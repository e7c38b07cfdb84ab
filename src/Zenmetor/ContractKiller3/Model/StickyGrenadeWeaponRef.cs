/*
 * Adds a sticky sound id string to the grenade weapon data.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class StickyGrenadeWeaponRef : GrenadeWeaponRef
    {
        public StickyGrenadeWeaponRef()
        {

        }

        public string sticky_sound_id;
    }
}

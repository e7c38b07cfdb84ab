/*
 * Links a weapon type to a localizable id; PlayerWeaponRef picks one by matching weapon_type.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class PlayerWeaponTypeRef : EntityRef, ILocRef
	{
		public PlayerWeaponTypeRef()
		{

		}

		public WeaponType weapon_type;
        
		[LocalizableField]
		public string lid { get; set; }
	}
}

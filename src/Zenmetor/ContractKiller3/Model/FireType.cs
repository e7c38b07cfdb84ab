/*
 * Weapon fire modes; SingleShot and single are separate members.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public enum FireType
	{
		auto,
		burst,
		charge,
		SingleShot,
		single,
		semiAuto
	}
}

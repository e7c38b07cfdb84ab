/*
 * Shot animation variants: a plain shot, a shot with bolt, or a shot with reload.
 */
namespace Zenmetor.ContractKiller3
{
	public enum ShotAnimationType
	{
		Shot,
		ShotAndBolt,
		ShotAndReload
	}
}

/*
 * AI behaviour kinds, named in lowercase, from normal to humanoid.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public enum AIBehaviourType
	{
		normal,
		sniper,
		rocketeer,
		juggernaut,
		humanoid
	}
}

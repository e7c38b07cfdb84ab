/*
 * Outcome of applying damage: ignored, damaged, or destroyed.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public enum DamageResult
	{
		Ignored,
		Damaged,
		Destructed
	}
}

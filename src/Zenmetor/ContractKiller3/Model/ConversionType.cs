/*
 * Conversion kinds; sc is 0 and hc is 1 implicitly, and the rest have the explicit values 6, 11
 * and 13.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public enum ConversionType
	{
		sc,
		hc,
		tc = 6,
		time = 11,
		fc = 13
	}
}

/*
 * Three-way filter value; Any is 0, so it is both the first option and the default.
 */
namespace Zenmetor.ContractKiller3.Model
{
public enum MonetizationType
{
	Any,
	Yes,
	No
}
}

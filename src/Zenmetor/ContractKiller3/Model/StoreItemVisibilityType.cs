/*
 * Where a store item may appear; ALWAYS is 0 and therefore the default.
 */
namespace Zenmetor.ContractKiller3.Model
{
public enum StoreItemVisibilityType
{
	ALWAYS,
	ONLY_IN_STORE,
	ONLY_IN_CRAFT
}
}

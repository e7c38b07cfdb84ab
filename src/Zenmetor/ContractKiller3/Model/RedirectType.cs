/*
 * Redirect targets DEALS, PVP and PVE, numbered 0 to 2; the default is DEALS.
 */
namespace Zenmetor.ContractKiller3.Model
{
public enum RedirectType
{
	DEALS,
	PVP,
	PVE
}
}

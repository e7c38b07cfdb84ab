/*
 * Hex field layout flag with OddHigher and OddLower; an unset value is Unknown (0).
 */
namespace Zenmetor.ContractKiller3.Model.ClanWars;

public enum HexFieldOrientation
{
	Unknown,
	OddHigher,
	OddLower
}

/*
 * Cell kinds for the ClanWars hex field; an unset value reads as Default, which is 0.
 */
namespace Zenmetor.ContractKiller3.Model.ClanWars;

public enum CellType
{
	Default,
	Entrance,
	Empty,
	CENTER,
	BASIC
}

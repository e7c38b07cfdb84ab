/*
 * Mission objective kinds numbered 0 to 9 in declared order; an unset value reads as KillBoss.
 */
namespace Zenmetor.ContractKiller3.Model
{
public enum ObjectiveType
{
	KillBoss,
	KillBossOnly,
	KillMinionsThenBoss,
	KillBossThenMinions,
	KillBossWithHeadshot,
	KillAll,
	PlantBomb,
	DestroyObject,
	StealthSneak,
	KillSyncPvpOpponent
}
}

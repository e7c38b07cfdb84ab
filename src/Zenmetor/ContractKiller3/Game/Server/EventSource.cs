/*
 * Tags where a reward, purchase or other change came from, for example IAP, store, PvP, clan wars
 * or a cheat; None is 0 and so the default.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
	public enum EventSource
	{
		None,
		IAP,
		TODO,
		Tutorial,
		Game,
		Store,
		VIP,
		Bracket,
		PVP,
		PVPBracket,
		CVA,
		Craft,
		MysteryBox,
		FbInvite,
		FbLogin,
		PushNot,
		ClanWarSeason,
		ClanWarBattle,
		ClanStore,
		EndlessMode,
		Conversion,
		Cheat,
		StealVault,
		StealSupply,
		RateMe,
		Subscription,
		Invasion,
		InvasionMilestone,
		PvpEvent,
		InvasionEvent,
		EventReward,
		InvasionEventReward
	}
}

/*
 * Client-side play rules. It swaps in client versions of the personal and invasion rules and
 * resolves store items through Env.play. It announces energy after subscriptions refresh and
 * limits double CVA mission rewards. It also caches the highest evolved tier for each weapon type.
 * Assigning an evolution-tier upgrade to a weapon drops the cache entry for that weapon's type, so
 * the next query recomputes it from base.
 */
namespace Zenmetor.ContractKiller3.Game
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Zenmetor.ContractKiller3.Game.Server;
	using Zenmetor.ContractKiller3.Model;
	using Zenmetor.StringInterning;

	public class ClientPlayRules : PlayRules
	{
		/// <summary>
		/// Cache keyed by weapon type. A missing key means the value is computed by base on the
		/// next request.
		/// </summary>
		private Dictionary<WeaponType, int> _maxEvolvedWeaponTier = new Dictionary<WeaponType, int>();

		public ClientPlayRules(IReference iReference, StoreRules storeRules, GameState gameState, IPlayRulesCallbackReceiver callbackReceiver)
			: base(iReference, storeRules, gameState, callbackReceiver)
		{
		}
		
		protected override PersonalRules CreatePersonalRules()
		{
			return new ClientPersonalRules(this);
		}
		
		protected override InvasionRules CreateInvasionRules(StoreRules storeRule, IReference iReference)
		{
			return new ClientInvasionRules(this, storeRule, iReference);
		}
		
		public override void RefreshSubs(List<SubscriptionState> renewals, DateTime now)
		{
			base.RefreshSubs(renewals, now);
			
			// Runs after base has applied the renewals, so listeners get the updated energy bar
			// count.
			GameMessenger.Get<MessageEnergyChanged>().Send(gameState.PlayerData.EnergyBars);
		}
		
		public override StoreItemRef GetStoreItemOf(InternedString id)
		{
			return Env.play.GetStoreItemFor(id);
		}
		
		public override void GiveCVADoubleMissionReward(string missionId)
		{
			// A null set applies no filter and base always runs. Otherwise, only missions listed
			// in the set are doubled.
			if (gameState.doubleRewardCVAMissions != null && !gameState.doubleRewardCVAMissions.Contains(missionId))
			{
				// Can only double for newly completed missions not completed ones.
				return;
			}
			
			base.GiveCVADoubleMissionReward(missionId);
		}
		
		public override int GetMaxEvolvedWeaponTier(WeaponType weaponType)
		{
			// Don't recalculate every call for no change
			// It is reset when any weapon changes tier
			int weaponTier;
			if (_maxEvolvedWeaponTier.TryGetValue(weaponType, out weaponTier))
			{
				return weaponTier;
			}
			
			weaponTier = base.GetMaxEvolvedWeaponTier(weaponType);
			// Add cannot hit a duplicate key here, because the lookup above has just missed.
			_maxEvolvedWeaponTier.Add(weaponType, weaponTier);

			return weaponTier;

		}
		
		public override void AssignWeaponUpgrade(string item_id, UpgradeType upgradeType, string upgrade_id)
		{
			if (upgradeType == UpgradeType.weapon_parameter_evolution_tier)
			{
				var weaponRef = reference.Get<PlayerWeaponRef>(item_id);
				// Drops only the cached tier for this weapon's type. Other weapon types keep their
				// cached values.
				_maxEvolvedWeaponTier.Remove(weaponRef.typeRef.weapon_type);
			}
			
			base.AssignWeaponUpgrade(item_id, upgradeType, upgrade_id);
		}
		
		private void PlayNotInGameplay(Action action)
		{
			// Runs the action once the trigger condition holds. The condition needs the screens to
			// exist, the session to be started and no gameplay to be running. It also needs both
			// tutorials to allow dialogs; a null tutorial counts as allowing them.
			var sequence = new ActionSequence(
				new ActionTrigger(()=>
			                  {
					return ScreensManager.Instance != null &&
							Env.flags.Has(EnvFlags.SessionStarted) &&
							! Env.flags.Has(EnvFlags.GameplayRunning) &&
							(Env.eliteModeTutorial == null || Env.eliteModeTutorial.CanShowDialogs) &&
							(Env.mduTutorial == null || Env.mduTutorial.CanShowDialogs);
				}),
				new ActionCall(action)
			);
			
			sequence.Start();
		}
	}
}

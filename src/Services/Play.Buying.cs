/*
 * Handles store purchases and the progression checks around them. TryToBuy may first ask for
 * confirmation when paying in the HC currency, then runs the closure built by AgreeToBuy: the buy
 * callback runs directly when the balance covers the price, a shortfall can be covered through a
 * conversion dialog, and otherwise failure is reported and an insufficiency dialog is shown. The
 * Buy*, EvolveTrap and FuseToItem methods change local state through rules first and then send the
 * matching server command, ignoring its response; EvolveRobot applies its change only inside the
 * server callback. The remaining members answer lookups from reference data and game state, such
 * as the lazily built store-item cache, level progress, trap evolution, base tier and PVP
 * difficulty.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.StringInterning;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Services
{
	public partial class Play : Service, IUserLevelProvider, IClanInventoryListener, IPlayRulesCallbackReceiver
	{
		/// <summary>
		/// Builds the purchase step without running it, so TryToBuy can run it at once or hand it
		/// to a confirmation dialog as the OK action. The callback's last argument is false when
		/// the balance already covers the price, and true only after the player accepts conversion.
		/// </summary>
		private Action AgreeToBuy(EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItem, string currency, long price, bool askForConversion, Action<StoreItemRef, string, long, bool> buy, Action onFail, bool findingOpponent)
		{
			return delegate
			{
				// Tier coefficients are looked up when the closure runs, not when it is built, and
				// feed only the converted price shown in the dialog.
				TierCoefficientsRef tierCoeffForItem = this.GetTierCoeffForItem(buyingItem, mainItem);
				if (this.rules.HasEnoughCurrency(currency, price))
				{
					buy.InvokeEvent(sItem, currency, price, false);
				}
				else
				{
					// Only the shortfall reported by the rules is offered for conversion, and
					// always into the default conversion currency.
					string defaultConversionCurrency = this.rules.GetCurrencyRules().GetDefaultConversionCurrency();
					long lackOfCurrency = this.rules.GetLackOfCurrency(currency, price);
					// If askForConversion is false, or the rules refuse this conversion, control
					// falls to the failure branch that shows the insufficiency UI.
					if (askForConversion && this.rules.IsConvertionAvailable(currency, defaultConversionCurrency, lackOfCurrency))
					{
						this.ShowCurrencyConvertDialog(currency, lackOfCurrency, this.rules.GetConvertedValue(currency, tierCoeffForItem, defaultConversionCurrency, lackOfCurrency), findingOpponent, delegate(bool ok)
						{
							if (ok)
							{
								buy.InvokeEvent(sItem, currency, price, true);
							}
							else
							{
								// Declining conversion reports failure to the caller and the
								// messenger but, unlike the branch below, shows no insufficiency
								// dialog.
								onFail.InvokeEvent();
								GameMessenger.Get<MessageBuyOperationFailed>().Send();
							}
						});
					}
					else
					{
						onFail.InvokeEvent();
					
						GameMessenger.Get<MessageBuyOperationFailed>().Send();
						this.ShowInsufficiencyOf(currency, findingOpponent);
					}
				}
			};
		}
		/// <summary>
		/// Stored as 1 or 0; Save flushes PlayerPrefs at once so the choice survives even if the
		/// app exits before Unity's usual save.
		/// </summary>
		public void SetHcConfirm(bool confirm)
		{
			PlayerPrefs.SetInt("hc_confirm_enabled", (!confirm) ? 0 : 1);
			PlayerPrefs.Save();
		}
		public bool GetHcConfirm()
		{
			// Treated as off when the key has never been set.
			return PlayerPrefs.GetInt("hc_confirm_enabled", 0) != 0;
		}
		/// <summary>
		/// All three must hold: the currency is the HC currency, the reference config enables the
		/// feature under the same key (off by default), and the player's own preference is on.
		/// </summary>
		public bool NeedHcConfirmDialog(string currency)
		{
			bool needDialog = currency == this.rules.GetCurrencyRules().GetHCCurrency().id;
			needDialog = (needDialog && RefUtils.GetBoolOrDefault(Env.play.reference, "hc_confirm_enabled", false));
			return needDialog && this.GetHcConfirm();
		}
		/// <summary>
		/// Uses the store item's entity as both buyingItem and mainItem; a null sItem passes null
		/// for both.
		/// </summary>
		public void TryToBuy(StoreItemRef sItem, string currency, long price, bool askForConversion, Action<StoreItemRef, string, long, bool> buy, Action onFail, bool findingOpponent = false)
		{
			this.TryToBuy((sItem != null) ? sItem.item : null, (sItem != null) ? sItem.item : null, sItem, currency, price, askForConversion, buy, onFail, findingOpponent);
		}
		/// <summary>
		/// Cancelling the confirmation only sends MessageBuyOperationFailed; onFail is not called
		/// on that path.
		/// </summary>
		public void TryToBuy(EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItem, string currency, long price, bool askForConversion, Action<StoreItemRef, string, long, bool> buy, Action onFail = null, bool findingOpponent = false)
		{
			if (this.NeedHcConfirmDialog(currency))
			{
				StandardDialog.CreateOKCancel(Strings.GetString("LID_HC_CONFIRM_TITLE"), Strings.GetString("LID_HC_CONFIRM_TEXT"), this.AgreeToBuy(buyingItem, mainItem, sItem, currency, price, askForConversion, buy, onFail, findingOpponent), delegate
				{
					GameMessenger.Get<MessageBuyOperationFailed>().Send();
				});
			}
			else
			{
				// Without a dialog the same closure is built and invoked at once, so both paths
				// share one purchase flow.
				this.AgreeToBuy(buyingItem, mainItem, sItem, currency, price, askForConversion, buy, onFail, findingOpponent)();
			}
		}
		/// <summary>
		/// Picks the "not enough" UI: the vault currency has its own dialog, currencies with a
		/// notEnoughMsgBody show an OK dialog with their localized title and body, and every other
		/// currency opens the bank, with the default conversion currency also triggering
		/// InsufficientFundsHC.
		/// </summary>
		public void ShowInsufficiencyOf(string currencyId, bool findingOpponent = false)
		{
			if (currencyId == this.rules.GetCurrencyRules().GetVaultCurrency())
			{
				NotEnoughTCDialog.Create(findingOpponent);
				return;
			}
			CurrencyRef currencyRef = Env.play.reference.Get<CurrencyRef>(currencyId);
			if (!string.IsNullOrEmpty(currencyRef.notEnoughMsgBody))
			{
				StandardDialog.CreateOK(Strings.GetString(currencyRef.notEnoughMsgTitle), Strings.GetString(currencyRef.notEnoughMsgBody), null);
			}
			else
			{
				TopBoard.OpenBank();
				if (currencyId == this.rules.GetCurrencyRules().GetDefaultConversionCurrency())
				{
					Env.playhaven.InsufficientFundsHC();
				}
			}
		}
		public void ShowCurrencyConvertDialog(string currency, long count, long hcPrice, bool findingOpponent, Action<bool> onClose)
		{
			CurrencyConversionDialog.Create(currency, count, hcPrice, findingOpponent, onClose);
		}
		public string GetLocalizedName(StoreItemRef item)
		{
			return Strings.GetString(item.Get_lid());
		}
		public string GetWeaponTypeIconPath(WeaponType type)
		{
			return "GUI/Menu/Prefabs/WeaponTypeIcons/" + type;
		}
		public string GetAlternateWeaponTypeIconPath(WeaponType type)
		{
			return "GUI/Menu/Prefabs/AlternateWeaponTypeIcons/" + type;
		}
		/// <summary>
		/// The icon field depends on the runtime type; any other entity type gives null.
		/// </summary>
		public string GetFuseIconPath(EntityRef entity)
		{
			if (entity is CraftPartRef)
			{
				return (entity as CraftPartRef).icon_path;
			}
			if (entity is SupportDroneWeaponRef)
			{
				return (entity as SupportDroneWeaponRef).store_icon;
			}
			return null;
		}
		/// <summary>
		/// Craft parts and unknown types give an empty string. Support drone weapons prefer the
		/// pack of the store item that sells them and fall back to their own pack_id when no store
		/// item exists.
		/// </summary>
		public string GetFuseIconPack(EntityRef entity)
		{
			if (entity is CraftPartRef)
			{
				return string.Empty;
			}
			if (entity is SupportDroneWeaponRef)
			{
				StoreItemRef storeItemFor = Env.play.GetStoreItemFor(entity);
				return (storeItemFor == null) ? (entity as SupportDroneWeaponRef).pack_id : storeItemFor.Get_icon_pack_id();
			}
			return string.Empty;
		}
		public bool HasEnoughCurrencyForFuse(EntityRef item, int inventoryIndex, List<FuseItemData> fuseItems, string currency)
		{
			long itemsFusePriceForLevelUp = this.rules.GetItemsFusePriceForLevelUp(item, inventoryIndex, fuseItems, currency);
			return this.rules.HasEnoughCurrency(currency, itemsFusePriceForLevelUp);
		}
		public StoreItemRef GetStoreItemFor(EntityRef entityRef)
		{
			return this.GetStoreItemFor(entityRef.id);
		}
		/// <summary>
		/// The cache is filled on the first lookup. Each entry is either one StoreItemRef or a list
		/// when several store items sell the same entity; from a list the first is returned, and an
		/// id with no entry gives null.
		/// </summary>
		public StoreItemRef GetStoreItemFor(InternedString id)
		{
			if (this._storeItemByItemId == null)
			{
				this.CacheStoreItems();
			}
			object cached;
			this._storeItemByItemId.TryGetValue(id, out cached);
			if (cached == null)
			{
				return null;
			}
			return (!(cached is StoreItemRef)) ? ((List<StoreItemRef>)cached)[0] : ((StoreItemRef)cached);
		}
		/// <summary>
		/// Always returns a list: a single entry is wrapped in a new one-element list, while a
		/// multi-item entry returns the cached list instance itself.
		/// </summary>
		public List<StoreItemRef> GetStoreItemsFor(InternedString id)
		{
			if (this._storeItemByItemId == null)
			{
				this.CacheStoreItems();
			}
			object cached = this._storeItemByItemId[id];
			if (cached is StoreItemRef)
			{
				return new List<StoreItemRef>
				{
					(StoreItemRef)cached
				};
			}
			return (List<StoreItemRef>)cached;
		}
		public List<StoreItemRef> GetStoreItemsInCategoryFor(EntityRef entityRef, InternedString category_id)
		{
			// Scans every store item on each call, matching entity id and category and skipping
			// hidden items.
			return this.reference.GetAll<StoreItemRef>().FindAll((StoreItemRef i) => i.item.id == entityRef.id && i.Get_category_id() == category_id && !i.Get_hidden());
		}
		public string GetWeaponTypeLid(WeaponType type)
		{
			List<PlayerWeaponTypeRef> all = this.reference.GetAll<PlayerWeaponTypeRef>();
			// Expects a PlayerWeaponTypeRef to exist for the queried type, since the result is
			// dereferenced directly.
			PlayerWeaponTypeRef playerWeaponTypeRef = all.Find((PlayerWeaponTypeRef typeRef) => typeRef.weapon_type == type);
			return playerWeaponTypeRef.lid;
		}
		/// <summary>
		/// Remaining hits are durability minus floored suffered damage, e.g. durability 10 and
		/// damage 3.7 give 10 - 3 = 7; armor with no inventory data reports full durability.
		/// </summary>
		public int GetArmorRemainingHits(ArmorRef armorRef)
		{
			int remainingHits = armorRef.durability;
			ArmorData armor = this.rules.gameState.Inventory.GetArmor(armorRef.id);
			if (armor != null)
			{
				remainingHits -= Mathf.FloorToInt(armor.SufferedDamage);
			}
			return remainingHits;
		}
		/// <summary>
		/// Returns 0 when no level ref exists, which GetLevelProgress reads as "no next level".
		/// </summary>
		public int GetLevelExp(int level)
		{
			PlayerLevelRef playerLevelRef = PlayRules.GetPlayerLevelRef(this.reference, level);
			if (playerLevelRef == null)
			{
				return 0;
			}
			return playerLevelRef.level_experience;
		}
		/// <summary>
		/// Fraction of the way through the current level, e.g. level start 100, next level 300 and
		/// player exp 200 give (200-100)/(300-100) = 0.5; with no next level it reports 1.
		/// </summary>
		public float GetLevelProgress()
		{
			int playerLevel = this.rules.GetPlayerLevel();
			int playerExpNew = this.rules.GetPlayerExpNew(playerLevel, this.rules.GetPlayerLevelPercent());
			int levelExp = this.GetLevelExp(playerLevel);
			int nextLevelExp = this.GetLevelExp(playerLevel + 1);
			if (nextLevelExp == 0)
			{
				return 1f;
			}
			return (float)(playerExpNew - levelExp) / (float)(nextLevelExp - levelExp);
		}
		public int CompareItemsByOrder(StoreItemRef item1, StoreItemRef item2)
		{
			return item1.Get_order().CompareTo(item2.Get_order());
		}
		/// <summary>
		/// IAPs are ordered by the order value of the store items they point to.
		/// </summary>
		public int CompareIAPsByItemOrder(IAPRef iap1, IAPRef iap2)
		{
			StoreItemRef storeItem1 = Env.play.reference.Get<StoreItemRef>(iap1.Get_store_item_id());
			StoreItemRef storeItem2 = Env.play.reference.Get<StoreItemRef>(iap2.Get_store_item_id());
			return this.CompareItemsByOrder(storeItem1, storeItem2);
		}
		/// <summary>
		/// Currency is consumed and the armor added locally before the server command goes out; the
		/// response handler is empty, so the reply does not change local state.
		/// </summary>
		public void BuyArmor(StoreItemRef item, string currency, long price, bool withConversion)
		{
			TierCoefficientsRef tierCoeffForItem = this.GetTierCoeffForItem(item, null);
			this.rules.ConsumeCurrency(item, currency, price, withConversion, tierCoeffForItem, null, null);
			this.rules.AddBoughtArmor(item, true, EventSource.Store, null);
			Env.cgs.SendCmd_buyArmor(new Cmd_buyArmor.Request.Parameters
			{
				itemId = item.id,
				currencyType = currency,
				currencyAmount = price,
				withConversion = withConversion
			}, delegate(Cmd_buyArmor.Response s)
			{
			});
		}
		/// <summary>
		/// Reads a "enabled;Rank" rule, defaulting to "true;ClanLeader". An unparsable first part
		/// counts as enabled, and the rank is read only when enabled and a second part is present.
		/// E.g. "false" yields false, and ";" leaves enabled with ClanLeader required.
		/// </summary>
		public bool GetCallToClanPermission()
		{
			bool enabled = true;
			ClanMemberState.Rank rank = ClanMemberState.Rank.ClanLeader;
			string pushNotificationRules = RefUtils.GetStringOrDefault(Env.play.rules.reference, "push_notification_rules", "true;ClanLeader");
			string[] ruleParts = pushNotificationRules.Split(new char[]
			{
				';'
			}, StringSplitOptions.RemoveEmptyEntries);
			if (ruleParts != null && ruleParts.Length > 0 && !string.IsNullOrEmpty(ruleParts[0]))
			{
				if (bool.TryParse(ruleParts[0], out enabled))
				{
					if (enabled && ruleParts.Length >= 2 && !string.IsNullOrEmpty(ruleParts[1]))
					{
						// Enum.Parse is case-sensitive and throws ArgumentException for a name not
						// in Rank.
						rank = (ClanMemberState.Rank)Enum.Parse(typeof(ClanMemberState.Rank), ruleParts[1]);
					}
				}
				else
				{
					enabled = true;
				}
			}
			// Permission also needs clan state to be present, and rests on the numeric order of
			// the Rank values.
			if (enabled && Env.clan.rules.state != null)
			{
				ClanMemberState currentMember = Env.clan.rules.GetCurrentMember();
				return currentMember.rank >= rank;
			}
			return false;
		}
		/// <summary>
		/// The evolve ref is fetched before rules.EvolveTrap advances the trap, so the consume
		/// analytics event records the step being paid for.
		/// </summary>
		public void EvolveTrap(StoreItemRef item, string currency, long price, bool conversion)
		{
			TrapRef trapRef = item.item as TrapRef;
			EvolveRef evolveRef = Env.play.rules.GetEvolveRef(trapRef);
			this.rules.ConsumeCurrency(currency, price, conversion);
			Env.gameAnalytics.ECO__EvolutionTrapItem_Step_Consume(evolveRef, item, currency, price);
			this.rules.EvolveTrap(trapRef);
			Env.gameAnalytics.ECO__EvolutionTrapItem_Step_Fuse(item);
			Env.cgs.SendCmd_evolveTrap(new Cmd_evolveTrap.Request.Parameters
			{
				itemId = item.id,
				currencyType = currency,
				currencyAmount = price,
				withConversion = conversion
			}, delegate(Cmd_evolveTrap.Response response)
			{
			});
		}
		/// <summary>
		/// A trap is ready when its level is positive and within evolves.Count and the owned count
		/// reaches that step's itemsCount, e.g. level 2 of 3 evolves, itemsCount 5 and 5 owned give
		/// true.
		/// </summary>
		public bool HasTrapEvolving(TrapRef trapRef)
		{
			int trapLevel = this.rules.GetTrapLevel(trapRef);
			if (trapLevel > 0 && trapLevel <= trapRef.evolves.Count)
			{
				EvolveRef evolveRef = this.rules.GetEvolveRef(trapRef);
				if (evolveRef.Get_itemsCount() <= this.rules.GetTrapCount(trapRef))
				{
					return true;
				}
			}
			return false;
		}
		public bool HasTrapsEvolving()
		{
			List<TrapRef> all = this.reference.GetAll<TrapRef>();
			using (List<TrapRef>.Enumerator enumerator = all.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					TrapRef current = enumerator.Current;
					if (this.HasTrapEvolving(current))
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Traps with no entry in trapLevels report level 0.
		/// </summary>
		public int GetTrapLevel(string trapId)
		{
			int result = 0;
			return (!this.rules.gameState.trapLevels.TryGetValue(trapId, out result)) ? 0 : result;
		}
		/// <summary>
		/// Checks eligibility first, using tier-1 coefficients, and calls onComplete even when the
		/// checks fail. The same captured time serves both the check and Evolve, and the modal wait
		/// dialog stays up until the server replies.
		/// </summary>
		public void EvolveRobot(RobotRef robotRef, StoreItemRef item, string currency, long price, bool conversion, Action onComplete)
		{
			DateTime now = Env.serverTime.UtcNow;
			RobotRules roboRul = Env.play.rules.GetRobotRules();
			if (!roboRul.CanBeEvolved(robotRef.id) || !this.rules.CanBuyItem(item.id, item.item.id, item.item.id, currency, price, true, now, this.rules.GetCoeffsByTier(1f)))
			{
				onComplete.InvokeEvent();
				return;
			}
			DialogWait.ShowModal();
			Env.cgs.SendCmd_evolveRobot(new EvolveRobotCmdParams
			{
				robotId = robotRef.id,
				currency = currency,
				conversion = conversion,
				price = price
			}, delegate(DefaultResponse _)
			{
				// Read before Evolve advances the robot, so analytics records the step just
				// completed.
				RobotEvolveRef curEvolveRef = roboRul.GetCurEvolveRef(robotRef.id);
				roboRul.Evolve(robotRef.id, currency, price, conversion, now);
				Env.gameAnalytics.ECO__RobotEvolve(robotRef.id, curEvolveRef);
				DialogWait.HideModal();
				onComplete.InvokeEvent();
			});
		}
		/// <summary>
		/// Returns null when no effect id is stored.
		/// </summary>
		public PlayerWeaponEffectRef GetEvolvedWeaponEffect()
		{
			InternedString effectId = this._evolvedWeaponEffect.Get();
			return (!InternedString.IsNullOrEmpty(effectId)) ? this.reference.Find<PlayerWeaponEffectRef>(effectId) : null;
		}
		public void BuyBodySkin(StoreItemRef store, string currency, long price, bool withConversion)
		{
			TierCoefficientsRef tierCoeffForItem = this.GetTierCoeffForItem(store, null);
			this.rules.ConsumeCurrency(store, currency, price, withConversion, tierCoeffForItem, null, null);
			this.rules.AddBoughtBodySkin(store, true, EventSource.Store, null);
			Env.cgs.SendCmd_buyBodySkin(new Cmd_buyBodySkin.Request.Parameters
			{
				itemId = store.id,
				currencyType = currency,
				currencyAmount = price,
				withConversion = withConversion
			}, delegate(Cmd_buyBodySkin.Response s)
			{
			});
		}
		/// <summary>
		/// Anything that is not a PlayerWeaponRef goes to the support drone path.
		/// </summary>
		public void BuyWeapon(StoreItemRef store, string currency, long price, bool withConversion)
		{
			if (store.item is PlayerWeaponRef)
			{
				this.BuyPlayerWeapon(store, currency, price, withConversion);
			}
			else
			{
				this.BuySupportDroneWeapon(store, currency, price, withConversion);
			}
		}
		public void BuyPlayerWeapon(StoreItemRef store, string currency, long price, bool withConversion)
		{
			TierCoefficientsRef tierCoeffForItem = this.GetTierCoeffForItem(store, null);
			this.rules.ConsumeCurrency(store, currency, price, withConversion, tierCoeffForItem, null, null);
			this.rules.AddBoughtWeapon(store, true, EventSource.Store, null);
			Env.cgs.SendCmd_buyWeapon(new Cmd_buyWeapon.Request.Parameters
			{
				itemId = store.id,
				currencyType = currency,
				currencyAmount = price,
				withConversion = withConversion
			}, null);
		}
		public void BuySupportDroneWeapon(StoreItemRef store, string currency, long price, bool withConversion)
		{
			TierCoefficientsRef tierCoeffForItem = this.GetTierCoeffForItem(store, null);
			this.rules.ConsumeCurrency(store, currency, price, withConversion, tierCoeffForItem, null, null);
			this.rules.AddBoughtSupportDroneWeapon(store, true, EventSource.Store, null);
			Env.cgs.SendCmd_buySupportDroneWeapon(new Cmd_buySupportDroneWeapon.Request.Parameters
			{
				itemId = store.id,
				currencyType = currency,
				currencyAmount = price,
				withConversion = withConversion
			}, delegate(Cmd_buySupportDroneWeapon.Response s)
			{
			});
		}
		/// <summary>
		/// The price is recomputed from the rules, as in HasEnoughCurrencyForFuse, rather than
		/// passed in. The "as" cast hands ConsumeCurrency null when the item is not a StoreItemRef,
		/// and the rules' fuse result is returned after the server command and analytics.
		/// </summary>
		public int FuseToItem(EntityRef item, int inventoryIndex, List<FuseItemData> fuseItems, string currency, bool conversion)
		{
			long itemsFusePriceForLevelUp = this.rules.GetItemsFusePriceForLevelUp(item, inventoryIndex, fuseItems, currency);
			TierCoefficientsRef tierCoeffForItemFuse = Env.play.GetTierCoeffForItemFuse(item);
			this.rules.ConsumeCurrency(item as StoreItemRef, currency, itemsFusePriceForLevelUp, conversion, tierCoeffForItemFuse, null, null);
			int result = this.rules.FuseToItem(item.id, inventoryIndex, fuseItems);
			Env.cgs.SendCmd_fuseItem(new Cmd_fuseItem.Request.Parameters
			{
				itemId = item.id,
				itemInventoryIndex = inventoryIndex,
				items = fuseItems,
				currency = currency,
				withConversion = conversion
			}, delegate(Cmd_fuseItem.Response s)
			{
			});
			Env.gameAnalytics.ECO__FuseItem(item, inventoryIndex, fuseItems, currency);
			return result;
		}
		/// <summary>
		/// Combines the equipped room set and unit set with that unit set's upgrades, resolved to
		/// reference entries.
		/// </summary>
		public BaseDescriptor GetEquippedBaseDescriptor()
		{
			string baseRoomSet = this.rules.gameState.Inventory.GetBaseRoomSet();
			string equippedBaseUnitSet = this.rules.gameState.Inventory.GetEquippedBaseUnitSet();
			UpgradesData upgrades = this.rules.gameState.Inventory.GetUpgrades(equippedBaseUnitSet);
			List<BaseUpgradeRef> upgradesRef = InventoryUtils.GetUpgradesRef<BaseUpgradeRef>(this.reference, upgrades);
			return new BaseDescriptor(baseRoomSet, equippedBaseUnitSet, upgradesRef);
		}
		/// <summary>
		/// Takes the base_parameter_tier upgrade with the highest parent_levels_count (ties keep
		/// the first) and returns 1 plus its value, e.g. 2.5 gives 3.5; with no such upgrade the
		/// result is 1.0.
		/// </summary>
		public double GetMaxBaseTier()
		{
			double result = 1.0;
			BaseUpgradeRef baseUpgradeRef = null;
			using (List<BaseUpgradeRef>.Enumerator enumerator = this.reference.GetAll<BaseUpgradeRef>().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					BaseUpgradeRef current = enumerator.Current;
					if (current.parameter_id == UpgradeType.base_parameter_tier)
					{
						if (baseUpgradeRef == null || current.parent_levels_count > baseUpgradeRef.parent_levels_count)
						{
							baseUpgradeRef = current;
							result = 1.0 + current.parameter_value;
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Uses the larger of the best Assault stars and the best Heavy stars scaled by
		/// heavyMMMultiplayer, e.g. 3 and 4 × 0.5 give max(3, 2) = 3.
		/// </summary>
		public bool IsShortRangePVPHardForYou()
		{
			float assaultTier = this.GetMaxTierFromWeapons(WeaponType.Assault);
			float heavyTier = this.GetMaxTierFromWeapons(WeaponType.Heavy) * this.rules.consts.heavyMMMultiplayer;
			return this.IsPVPTierHardForYou(Mathf.Max(assaultTier, heavyTier));
		}
		public bool IsLongRangePVPHardForYou()
		{
			float sniperTier = this.GetMaxTierFromWeapons(WeaponType.Sniper);
			float energyTier = this.GetMaxTierFromWeapons(WeaponType.Energy) * this.rules.consts.energyMMMultiplayer;
			return this.IsPVPTierHardForYou(Mathf.Max(sniperTier, energyTier));
		}
		/// <summary>
		/// Highest star count among owned weapons of the type, or 0 when none are owned.
		/// </summary>
		private float GetMaxTierFromWeapons(WeaponType wType)
		{
			float maxTier = 0f;
			List<PlayerWeaponRef> listWeaponsOfType = InventoryUtils.GetListWeaponsOfType(this.reference, this.rules.gameState.Inventory, wType);
			using (List<PlayerWeaponRef>.Enumerator enumerator = listWeaponsOfType.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					PlayerWeaponRef current = enumerator.Current;
					if (current.stars > maxTier)
					{
						maxTier = current.stars;
					}
				}
			}
			return maxTier;
		}
		/// <summary>
		/// Never hard while a walled-garden bot is active. Otherwise the requirement with the
		/// highest tier not above the given tier is chosen, e.g. tiers 1, 3 and 5 with tier 4 pick
		/// 3, and it counts as hard when its requirementHP exceeds the equipped base's
		/// player_health; no requirement at or below the tier gives false.
		/// </summary>
		public bool IsPVPTierHardForYou(float tier)
		{
			PVPWalledGardenBotRef currentWalledGardenBot = Env.play.rules.GetCurrentWalledGardenBot();
			if (currentWalledGardenBot != null)
			{
				return false;
			}
			List<BaseRequirementRef> all = this.reference.GetAll<BaseRequirementRef>();
			List<BaseRequirementRef> list = all.FindAll((BaseRequirementRef l) => l.tier <= tier);
			if (list.Count > 0)
			{
				BaseRequirementRef baseRequirementRef = null;
				using (List<BaseRequirementRef>.Enumerator enumerator = list.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						BaseRequirementRef current = enumerator.Current;
						if (baseRequirementRef == null || current.tier > baseRequirementRef.tier)
						{
							baseRequirementRef = current;
						}
					}
				}
				return baseRequirementRef.requirementHP > this.GetEquippedBaseDescriptor().player_health;
			}
			return false;
		}
		/// <summary>
		/// Follows the same order as the other purchases: consume currency, add the item locally,
		/// then send the command with an empty handler.
		/// </summary>
		public void BuyBaseUnitSet(StoreItemRef store, string currency, long price, bool withConversion)
		{
			TierCoefficientsRef tierCoeffForItem = this.GetTierCoeffForItem(store, null);
			this.rules.ConsumeCurrency(store, currency, price, withConversion, tierCoeffForItem, null, null);
			this.rules.AddBoughtBaseUnitSet(store);
			Env.cgs.SendCmd_buyBaseUnitSet(new Cmd_buyBaseUnitSet.Request.Parameters
			{
				itemId = store.id,
				currencyType = currency,
				currencyAmount = price,
				withConversion = withConversion
			}, delegate(Cmd_buyBaseUnitSet.Response s)
			{
			});
		}
	}
}

/*
 * Keeps the local clan inventory in step with the server on the client. At construction it
 * subscribes to server pushes and decodes three push subjects: item bought, map changed and item
 * crafted. Each is applied through base-class methods, and if handling a push throws, the whole
 * inventory is resynced from the server. Player actions such as equipping a base map or buying a
 * clan item send a server command under a modal wait dialog and change local state only on an
 * accepting response. Overridden add and equip methods also send messenger events and clan chat
 * notices.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;
using Zenmetor.Localization;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3.Game
{
    public class ClientClanInventoryRules : ClanInventoryRules
    {
        public ClientClanInventoryRules(PlayRules playRules, ClanRules clanRules, ClanWarsDefenderRules defenderRules,
                                      StoreRules storeRules, IClanInventoryListener clanInventoryListener)
            : base(playRules, clanRules, defenderRules, storeRules, clanInventoryListener)
        {
            // This subscription keeps the instance referenced by Env.serverPushes until ShutDown
            // removes the handler.
            Env.serverPushes.pushProcessed += OnPushReceived;
        }

        public void ShutDown()
        {
            Env.serverPushes.pushProcessed -= OnPushReceived;
        }

        private void OnPushReceived(ServerPushPacket packet)
        {
            // Pushes are dropped entirely until the clan service marks them as accepted.
            if (Env.clan.pushesAccepted == false) return;
            // Pushes sent before the last full inventory state update are stale and skipped; for
            // example, a push with sendTime 100 is ignored when the last update is at 120.
            if (packet.sendTime < Env.clan.lastClanInventoryStateUpdate) return;
            try
            {
                // An empty body returns inside the try, so it does not trigger the resync in the
                // catch block.
                if (String.IsNullOrEmpty(packet.body)) return;
                switch (packet.subject)
                {
                    case "ClanInventoryChanged_Push":
                        {
                            ClanInventoryAddItemBody addItemBody = JSONCodec.Decode<ClanInventoryAddItemBody>(packet.body, "Zenmetor.ContractKiller3.Game.Server.");
                            // AddBoughtClanItem picks the map path or the countable path from the
                            // runtime type of the resolved reference.
                            AddBoughtClanItem(_playRules.reference.Get<EntityRef>(addItemBody.itemId), addItemBody.amount);
                            break;
                        }
                    case "ClanMapChanged_Push":
                        {
                            ClanInventoryEquipMapBody equipMapBody = JSONCodec.Decode<ClanInventoryEquipMapBody>(packet.body, "Zenmetor.ContractKiller3.Game.Server.");
                            // The server's defender setups are stored first. The map is then
                            // equipped through the override, which also sends MessageItemEquipped,
                            // before UI listeners are notified.
                            GetClanInventory().SetMapDefendersSetup(equipMapBody.defenders);
                            EquipMapToBase(equipMapBody.equippedMapId);
                            LangUtils.InvokeEvent(Env.clan.clanInventoryUpdated);
                            break;
                        }
                    case "ClanInventoryCraft_Push":
                        ClanInventoryCraftItemBody craftItemBody = JSONCodec.Decode<ClanInventoryCraftItemBody>(packet.body, "Zenmetor.ContractKiller3.Game.Server.");
                        // Only store items with a recipe_id count as craft results, and the first
                        // one whose item id matches is used.
                        StoreItemRef item = _playRules.reference.GetAll<StoreItemRef>().Find(i => i.item.id == craftItemBody.itemId && !string.IsNullOrEmpty(i.recipe_id));
                        if (item != null)
                        {
                            CraftRecipeRef recipeRef = _playRules.reference.Get<CraftRecipeRef>(item.recipe_id);

                            // When every ingredient is present, the store rules consume the full
                            // recipe.
                            if (_storeRules.IsEnoughIngredients(recipeRef))
                            {
                                _storeRules.ConsumeIngredients(recipeRef);
                            }
                            else
                            {
                                // Otherwise each ingredient is consumed only up to what the clan
                                // holds, so a partial stock is drained without going negative.
                                foreach (CraftRecipeRef.Ingredient ingredient in recipeRef.ingredients)
                                {
                                    // Worked example: a recipe needs 5 parts and the clan holds 3,
                                    // so 3 are consumed. With 0 held, consumed is 0 and the call
                                    // is skipped.
                                    long consumed = Math.Min(GetClanInventory().GetCountableItemsCount(ingredient.craftPartId), ingredient.amount);
                                    if (consumed > 0) GetClanInventory().ConsumeCountableItem(ingredient.craftPartId, consumed);
                                }
                            }
                            // The crafted item is added with both flags false and Craft as its
                            // event source.
                            _storeRules.AddStoreItemGeneric(item, false, false, EventSource.Craft);
                        }
                        // This runs even when no matching craftable store item was found.
                        LangUtils.InvokeEvent(Env.clan.clanInventoryUpdated);
                        break;
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and the inventory is fetched again from the server, so a
                // partly applied push does not persist.
                Zenmetor.Crittercism.Crittercism.LogHandledException(e);
                SyncClanInventory();
            }
        }

        /// <summary>
        /// Maps go through the AddBoughtBaseMap override. Countables go through the Impl path,
        /// which skips the clan chat notice that the public AddBoughtCountable sends. Other
        /// reference types are ignored.
        /// </summary>
        private void AddBoughtClanItem(EntityRef item, long amount)
        {
            if (item is ClanWarFieldRef) AddBoughtBaseMap(item.id, EventSource.ClanStore);
            else if (item is ICountableRef) AddBoughtCountableImpl(item.id, (int)amount, EventSource.ClanStore);
        }

        /// <summary>
        /// Shows a modal and disables the netflow auto resolver while the equip command is in
        /// flight. The response callback restores both after every error branch.
        /// </summary>
        public void EquipMapToBase(string mapId, Action onSuccessFinish, Action<ClanWarRules.ErrorCode> onFail)
        {
            DialogWait.ShowModal();
            Env.netflow.DisableAutoResolver();
            // Passed to warning dialogs so that, after the warning, the clan status is
            // force-refreshed behind a modal that hides on success or failure.
            Action updateClanState = delegate
            {
                DialogWait.ShowModal();
                Env.clan.ForceUpdateStatus(DialogWait.HideModal, DialogWait.HideModal);
            };
            Env.cgs.SendCmd_equipClanBaseMap(new Cmd_equipClanBaseMap.Request.Parameters() { itemId = mapId }, delegate(Cmd_equipClanBaseMap.Response s)
            {
                switch (s.error)
                {
                    case ClanWarRules.ErrorCode.NO_ERROR:
                        // Local state changes only after the server accepts. The single-argument
                        // override updates the base and notifies listeners, then the server's
                        // defender setups replace the local ones.
                        EquipMapToBase(mapId);
                        _clanState.clanInventory.SetMapDefendersSetup(s.mapDefendersSetups);
                        LangUtils.InvokeEvent(onSuccessFinish);
                        break;
                    case ClanWarRules.ErrorCode.NOT_IN_CLAN:
                        ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_HAVE_NO_CLAN_ALREADY, updateClanState);
                        LangUtils.InvokeEvent(onFail, s.error);
                        break;
                    case ClanWarRules.ErrorCode.INVALID_ACCESS_LEVEL:
                        ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_EQUIP_CLAN_BASE_MAP_INVALID_ACCESS_LEVEL, updateClanState);
                        LangUtils.InvokeEvent(onFail, s.error);
                        break;
                    // An already-equipped map is treated as success after the warning, which
                    // realigns local state with the server.
                    case ClanWarRules.ErrorCode.ALREADY_EQUIPPED:
                        ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_EQUIP_CLAN_BASE_MAP_ALREADY_EQUIPPED);
                        EquipMapToBase(mapId);
                        _clanState.clanInventory.SetMapDefendersSetup(s.mapDefendersSetups);
                        LangUtils.InvokeEvent(onSuccessFinish);
                        break;
                    // A locked base fails without showing any dialog.
                    case ClanWarRules.ErrorCode.BASE_LOCKED:
                        LangUtils.InvokeEvent(onFail, s.error);
                        break;
                    // For any unlisted error, both the clan state and the inventory are resynced,
                    // since local state may have diverged.
                    default: // UNKNOWN
                        ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.MAP_EQUIP_UNKNOWN_ERROR);
                        SyncClan();
                        SyncClanInventory();
                        LangUtils.InvokeEvent(onFail, s.error);
                        break;
                }
                // This runs for every branch, so the auto resolver and modal are never left in
                // their in-flight state.
                Env.netflow.EnableAutoResolver();
                DialogWait.HideModal();
            });
        }

        public void BuyClanItem(StoreItemRef store, string currency, long price, bool withConversion)
        {
            DialogWait.ShowModal();
            // The buy command is sent from the callback handed to FlushOperationsQueue rather than
            // directly.
            Env.netflow.FlushOperationsQueue(() =>
                Env.cgs.SendCmd_buyClanItem(new Cmd_buyClanItem.Request.Parameters()
                {
                    itemId = store.id,
                    currencyType = currency,
                    currencyAmount = price,
                    withConversion = withConversion
                }, (s) =>
                {
                    switch (s.status)
                    {
                        case Cmd_buyClanItem.Response.Status.SUCCESS:
                            // On success, the currency is deducted locally using the tier-1
                            // coefficients. The item is added through the single-argument
                            // BuyClanItem, and the purchase is then reported to analytics.
                            TierCoefficientsRef tierRef = _playRules.GetCoeffsByTier(1f);
                            _playRules.ConsumeCurrency(store, currency, price, withConversion, tierRef, null, null);
                            BuyClanItem(store);

                            Env.gameAnalytics.ECO__ITEM_SOURCE(store, EventSource.ClanStore);
                            break;
                        case Cmd_buyClanItem.Response.Status.NOT_IN_CLAN:
                            Action updateClanState = delegate
                            {
                                DialogWait.ShowModal();
                                Env.clan.ForceUpdateStatus(DialogWait.HideModal, DialogWait.HideModal);
                            };
                            ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_HAVE_NO_CLAN_ALREADY, updateClanState);
                            break;
                        // The inventory is resynced when this warning is acted on. Statuses not
                        // listed here show nothing but still close the modal.
                        case Cmd_buyClanItem.Response.Status.CANT_ADD_ITEM:
                            ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_ADD_CLAN_ITEM_FAIL_TO_SYNCHRONIZE, SyncClanInventory);
                            break;
                    }
                    Env.netflow.EnableAutoResolver();
                    DialogWait.HideModal();
                })
            );
        }

        /// <summary>
        /// The analytics event fires only when the base accepted the item and withAnalytic is set.
        /// </summary>
        public override bool AddStoreItem(StoreItemRef storeItem, bool fromIap, bool withAnalytic, EventSource eventSource, string sourceOverride)
        {
            bool result = base.AddStoreItem(storeItem, fromIap, withAnalytic, eventSource, sourceOverride);
            if (result == false) return false;
            if (withAnalytic)
                Env.gameAnalytics.ECO__ITEM_SOURCE(storeItem, eventSource, sourceOverride, null, null);
            return true;
        }

        private void SyncClanInventory()
        {
            //Update clan inventory also gets clan map id and corresponding defender setup.
            Env.clan.SyncClan(Services.ClanService.SyncState.CLAN_INVENTORY, () => 
                Env.clan.SyncClan(new List<string>() { GetClanInventory().GetEquippedBaseMap() })
             );
        }

        private void SyncClan()
        {
            //Means - just update clan state.
            Env.clan.SyncClan(Services.ClanService.SyncState.CLAN_STATE);
        }

        public override void EquipMapToBase(string mapId)
        {
            base.EquipMapToBase(mapId);
            // Listeners are told after the base state changes, so they observe the new equipped
            // map.
            GameMessenger.Get<MessageItemEquipped>().Send(mapId);
            
        }

        protected override void AddBoughtBaseMap(string mapId, EventSource eventSource)
        {
            base.AddBoughtBaseMap(mapId, eventSource);
            GameMessenger.Get<MessageClanMapAdded>().Send(mapId);
        }

        /// <summary>
        /// This public path also posts a clan chat notice about the map part, whereas pushes use
        /// AddBoughtCountableImpl without chat.
        /// </summary>
        public override void AddBoughtCountable(string countableId, long amount, EventSource eventSource)
        {
            AddBoughtCountableImpl(countableId, amount, eventSource);
            SendClanChatOfAddMapPart(countableId);
        }

        private void AddBoughtCountableImpl(string countableId, long amount, EventSource eventSource)
        {
            base.AddBoughtCountable(countableId, amount, eventSource);
            GameMessenger.Get<MessageCountableAmountChanged>().Send(countableId, amount);
            
        }

        /// <summary>
        /// Posts a notice only when the part links to at least one store item and the first linked
        /// item is a clan war map.
        /// </summary>
        private void SendClanChatOfAddMapPart(string partId)
        {
            ClanCraftPartRef clanPart = _playRules.reference.Get<ClanCraftPartRef>(partId);
            if (clanPart != null && clanPart.linkedStoreItems.Count > 0)
            {
                StoreItemRef storeItem = clanPart.linkedStoreItems[0];
                ClanWarFieldRef field = storeItem.item as ClanWarFieldRef;
                if (field != null)
                {
                    string mapName = Strings.GetString(field.lid);
                    long curPartsCount = GetClanInventory().GetCountableItemsCount(clanPart.id);
                    int totalPartsCount = Env.play.GetSumIngedientsCount(storeItem.craftRecipe);
                    // Worked example: a recipe totals 10 parts and the clan holds 7, giving 3 left
                    // and the progress message. With 12 held, the result is -2, clamped to 0, so
                    // the last-part message is sent.
                    int leftPartsCount = (int)(totalPartsCount - curPartsCount);
                    leftPartsCount = Math.Max(0, leftPartsCount);
                    string clanMessage = String.Empty;
                    if (leftPartsCount > 0)
                    {
                        clanMessage = Strings.GetStringFormat("LID_CHAT_CLAN_MAP_PART_PURCHASE", Telbeto.Instance.playerInfo.nickName, mapName, leftPartsCount);
                    }
                    else
                    {
                        clanMessage = Strings.GetStringFormat("LID_CHAT_CLAN_MAP_LAST_PART_PURCHASE", Telbeto.Instance.playerInfo.nickName, mapName);
                    }
                    Env.chat.SendClanChatNotification(clanMessage, true);
                }
            }
        }

        /// <summary>
        /// Posts the map-complete notice, or nothing when the map id does not resolve to a map
        /// reference.
        /// </summary>
        public void SendClanChatOfAddMap(string mapId)
        {
            ClanWarFieldRef field = _playRules.reference.Get<ClanWarFieldRef>(mapId);
            if (field != null)
            {
                string mapName = Strings.GetString(field.lid);
                string clanMessage = Strings.GetStringFormat("LID_CHAT_CLAN_MAP_COMPLETE", Telbeto.Instance.playerInfo.nickName, mapName);
                Env.chat.SendClanChatNotification(clanMessage, true);
            }
        }
    }
}

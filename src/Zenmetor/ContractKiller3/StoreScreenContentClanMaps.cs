/*
 * Drives the store panel for clan war maps that are not flagged coming soon. It shows a map
 * preview with a zoom toggle and decides which of the buy, craft, redirect and equip controls to
 * show. Activation subscribes to leaderboard and watchdog-expiry messages, initialises the preview
 * and recomputes the controls; refreshes and those messages recompute them again. UpdateButtons
 * reads clan inventory and access once and passes the flags to helpers that must run in order,
 * because the button helpers read the _purchasedItem chosen first. Zoom state is held in
 * zoomButton.selected and applied through three UI animations.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.ClanWars.Visual;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.StringInterning;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	public class StoreScreenContentClanMaps : StoreScreenContent,
		Message.ISubscriber, MessageLeaderboardsUpdated.ISubscriber, MessageLocalWatchdogItemExpired.ISubscriber
	{
		public LabelLocalization ItemName;
		public LabelLocalization ItemDescription;

		public GameObject EquipButton;
		public GameObject EquippedPlate;

		public GameObject CraftButton;

		public GameObject RedirectButton;
		public LabelLocalization RedirectButtonLabel;

		public LabelLocalization InfoLabel;

		public GameObject LockedPlate;
		public LabelLocalization LockedLabel;
		public GameObject LockedPlateAdditional;
		public LabelLocalization LockedLabelAdditional;

		public Transform TopButtonPosition;
		public Transform BottomButtonPosition;
		public Transform CraftProgressOffset;

		public Transform CommonOffset;

		public Transform IconContainer;
		public GameObject overlayContainer;

		public GameObject cheatButtons;
		public TwoStatesTab zoomButton;
		public UIAnimationRotation rotateAnimation;
		public UIAnimationScaleAbsolute zoomAnimation;
		public UIAnimationMoveAbsolute mapMoveAnimation;

		public UIWidget previewArea;
		public CustomPanelClipRect scrollClipUpdater;
		public Camera modelCamera;
		public UIHintMessage hint;

		/// <summary>
		/// Set by GetRedirectInfo during UpdateRedirectInfo and invoked by OnRedirect; it is
		/// cleared at the start of every update, so a stale target is never kept.
		/// </summary>
		private Action _redirect;

		private CraftProgressPlate _craftProgressPlate;
		/// <summary>
		/// What OnBuy actually purchases: normally cwl itself, but UpdatePurchasedItem may swap in
		/// a store item for the map's first craft ingredient.
		/// </summary>
		private StoreItemRef _purchasedItem;

		private MapPreview _mapPreview;
		UIScrollView _mapScroll;

		public override bool IsForStoreItem(StoreItemRef storeItem)
		{
			return storeItem.item is ClanWarFieldRef && !storeItem.Get_coming_soon();
		}

		protected override void OnRefresh()
		{
			base.OnRefresh();

			UpdateCraftParts();
			UpdateButtons();
		}

		protected override void OnActivate()
		{
			base.OnActivate();

			// The preview and its scroll view are looked up once, including inactive children; the
			// zoom toggle starts selected, which means zoomed in.
			if(_mapPreview == null)
			{
				_mapPreview = GetComponentsInChildren<MapPreview>(true).FirstOrDefault();
				_mapScroll = _mapPreview.gameObject.GetComponent<UIScrollView>();
				zoomButton.SetSelected(true);
			}

			// These subscriptions are undone by UnsubscribeFromAll in OnDeactivate.
			GameMessenger.Get<MessageLeaderboardsUpdated>().Subscribe(this);
			GameMessenger.Get<MessageLocalWatchdogItemExpired>().Subscribe(this);

			Init(cwl.item as ClanWarFieldRef);
			ItemName.nonLocalizedText = Env.play.GetLocalizedName(cwl);
			ItemDescription.nonLocalizedText = Strings.GetString(cwl.Get_lid_info());
			UpdateCraftParts();
			UpdateButtons();
			cheatButtons.SetActive(false);

			StartCoroutine(ActivateCoroutine());
		}

		private IEnumerator ActivateCoroutine()
		{
			// Moves the overlay to the HUD layer, then turns it off for one frame and back on so
			// it is re-enabled under the new layer.
			NGUITools.SetLayer(overlayContainer, LayerMask.NameToLayer("HUD"));

			overlayContainer.SetActive(false);
			yield return null;
			overlayContainer.SetActive(true);
		}

		protected override void OnDeactivate()
		{
			// Resets the toggle so that Init on the next activation snaps the map back to the
			// zoomed-in state.
			zoomButton.SetSelected(true);

			base.OnDeactivate();
			GameMessenger.UnsubscribeFromAll(this);
		}

		protected override void OnBuy(string currency, long price)
		{
			// Buys _purchasedItem, which may be a craft part rather than the map; Buy runs as the
			// completion callback.
			Env.play.TryToBuy(_purchasedItem, currency, price, true, Buy);
		}

		protected void Buy(StoreItemRef storeItem, string currency, long price, bool withConversion)
		{
			Env.clan.inventoryRules.BuyClanItem(storeItem, currency, price, withConversion);
			Refresh();
			OnRefreshInvoked();

			// The broadcast carries the id of what was bought, so a craft-part purchase reports
			// the part's id.
			GameMessenger.Get<MessageItemBought>().Send(storeItem.id, currency);
		}

		private IEnumerator Start()
		{
			SetZoom(true, true);
			yield return YieldWaiters.WaitForEndOfFrame;
			// Waits to the end of the frame so the scroll view measures the map after the instant
			// zoom-in has been applied.
			_mapScroll.ResetPosition();
		}

		protected override void Awake()
		{
			base.Awake();

			_craftProgressPlate = CraftProgressPlate.Create(CraftProgressOffset);
		}

		protected void Update()
		{
			// Checked every frame, so losing clan membership while the screen is open sends the
			// player back.
			if(!Env.clan.rules.IsInClan())
			{
				ScreensManager.Instance.GoBack();
			}
		}

		private void Init(ClanWarFieldRef mapRef)
		{
			IconContainer.DestroyChildren();

			_mapPreview.Init(mapRef);

			SetZoom(zoomButton.selected, true);

		}

		private void UpdateCraftParts()
		{
			_craftProgressPlate.Init(cwl);
		}

		private void UpdateButtons()
		{
			if(!IsBundleContentAvailable())
			{
				HideAllControls();
				return;
			}

			InternedString itemId = cwl.item.id;

			bool isInClan = Env.clan.rules.IsInClan();
			// Outside a clan an empty inventory is used, so the map counts as not obtained and no
			// equip control appears.
			ClanInventoryData inventory = isInClan ? Env.clan.rules.GetClanState().clanInventory : new ClanInventoryData();

			bool hasEnoughAccess = isInClan && Env.clan.rules.ICanEquipClanMapBase(Env.clan.rules.GetCurrentMember());

			bool obtained = inventory.HasBaseMap(itemId);
			bool isEquipped = obtained && string.Equals(inventory.GetEquippedBaseMap(), itemId);
			bool canBeCraftedNow = Env.store.CanBeCraftedNow(cwl);

			UpdatePurchasedItem(obtained, canBeCraftedNow);

			UpdateBuyAndCraftButtons(itemId, obtained, isEquipped, canBeCraftedNow, hasEnoughAccess);

			UpdateEquipButton(itemId, obtained, isEquipped, hasEnoughAccess);
		}

		private void UpdatePurchasedItem(bool obtained, bool canBeCraftedNow)
		{
			_purchasedItem = cwl;

			// When the map is neither owned nor craftable yet, the code looks for a buyable store
			// item for the recipe's first ingredient in the map's category; if it finds none, cwl
			// stays as the buy target.
			if(!obtained && !canBeCraftedNow && cwl.craftRecipe != null)
			{
				List<StoreItemRef> itemsList = Env.play.GetStoreItemsInCategoryFor(Env.play.reference.Get<EntityRef>(cwl.craftRecipe.ingredients[0].craftPartId), cwl.Get_category_id());
				StoreItemRef item = itemsList.Find(si => Env.play.IsCraftPartStoreItemAvailableForBuy(si));

				if(item != null)
				{
					_purchasedItem = item;
				}
			}
		}

		/// <summary>
		/// Returns whether the redirect button is shown. A redirect is offered only when the map is
		/// not owned, not craftable now and not being bought as a part, and it is either craftable
		/// or has redirect enabled. When no redirect or part purchase applies, the info label gets
		/// a craft-status message.
		/// </summary>
		private bool UpdateRedirectInfo(bool obtained, bool equipped, bool canBeCrafted, bool canBeCraftedNow, bool purchaseCraftItem, bool hasEnoughAccess)
		{
			_redirect = null;

			bool suggestRedirect = false;

			if(!obtained && !canBeCraftedNow && !purchaseCraftItem)
			{
				if(canBeCrafted || cwl.Get_redirect_enabled())
				{
					string redirectButtonNameLid;
					suggestRedirect = GetRedirectInfo(_purchasedItem, out redirectButtonNameLid, out _redirect);
					RedirectButtonLabel.nonLocalizedText = redirectButtonNameLid;
				}
			}

			RedirectButton.SetActive(suggestRedirect);

			if(!suggestRedirect && !purchaseCraftItem)
			{
				string info = string.Empty;

				if(canBeCrafted)
				{
					if(canBeCraftedNow)
					{
						if(hasEnoughAccess)
						{
							info = Strings.GetString("LID_CRAFT_PART_ALL_PARTS_GATHERED_CRAFT_NOW");
						}
						else
						{
							info = Strings.GetString("LID_ONLY_CLAN_LEADER_CAN_CRAFT_MAP");
						}
					}
					else
					{
						info = Strings.GetString("LID_CRAFT_PART_UNAVAILABLE");
					}
				}

				// This overrides any craft text. For example, obtained=true, equipped=false and no
				// access yields the leader-only equip message.
				if(obtained && !equipped && !hasEnoughAccess)
				{
					info = Strings.GetString("LID_ONLY_CLAN_LEADER_CAN_EQUIP_MAP");
				}

				InfoLabel.nonLocalizedText = info;
			}
			else
			{
				InfoLabel.nonLocalizedText = string.Empty;
			}

			return suggestRedirect;
		}

		private void UpdateBuyAndCraftButtons(string itemId, bool obtained, bool equipped, bool canBeCraftedNow, bool hasEnoughAccess)
		{
			bool canBeCrafted = Env.store.CanBeCrafted(cwl);
			// True exactly when UpdatePurchasedItem replaced the map with a craft-part store item.
			bool purchaseCraftItem = _purchasedItem.item.id != itemId;

			bool suggestRedirect = UpdateRedirectInfo(obtained, equipped, canBeCrafted, canBeCraftedNow, purchaseCraftItem, hasEnoughAccess);

			// Buy buttons are generated only when the map is unowned, no redirect is shown, the
			// map is not crafted directly, and the store allows adding it.
			if(obtained)
			{
				HideBuyButtons();
			}
			else
			{
				if(suggestRedirect)
				{
					HideBuyButtons();
				}
				else if(canBeCrafted && !purchaseCraftItem)
				{
					HideBuyButtons();
				}
				else
				{
					if(Env.store.CanBeAdded(itemId, string.Empty))
					{
						GenerateBuyButtons();
					}
					else
					{
						HideBuyButtons();
					}
				}
			}

			// LockedPlate is reset here and may be turned back on by UpdateEquipButton, which runs
			// afterwards.
			LockedPlate.SetActive(false);
			LockedPlateAdditional.SetActive(_buyButtons != null && _buyButtons.isLocked);
			// The craft button is visible only to members with equip access when crafting the map
			// itself, and it is enabled only when all parts are gathered.
			CraftButton.SetActive(hasEnoughAccess && canBeCrafted && !purchaseCraftItem);

			SetButtonEnabled(CraftButton, canBeCraftedNow);
		}

		private void UpdateEquipButton(string itemId, bool obtained, bool equipped, bool hasEnoughAccess)
		{
			EquipButton.SetActive(false);
			EquippedPlate.SetActive(equipped);

			// Only an obtained map that is not yet equipped can get an equip button or lock
			// plates.
			if(!obtained || equipped)
				return;

			// Clan members without equip access get no equip control; the info label already
			// explains why.
			if(cwl.item is ClanWarFieldRef && Env.clan.rules.IsInClan() && !hasEnoughAccess)
				return;

			int clanLevelNeeded = Env.clan.inventoryRules.GetClanLevelToUnlockItem(itemId);
			bool isItemLocked = Env.clan.inventoryRules.IsItemLockedByClanLevel(itemId, cwl.inventoryIndex);
			// The label is formatted with the required clan level whether or not the item turns
			// out to be locked.
			string lockedLabelStr = Strings.GetStringFormat("LID_CLAN_LOCK_LEVEL", clanLevelNeeded);

			if(isItemLocked)
			{
				LockedPlate.SetActive(true);
				LockedPlateAdditional.SetActive(true);

				LockedLabel.nonLocalizedText = lockedLabelStr;
				LockedLabelAdditional.nonLocalizedText = lockedLabelStr;
			}
			else
			{
				if(!Env.store.CanItemBeEquipped(itemId, cwl.inventoryIndex))
					return;

				EquipButton.SetActive(true);
				SetButtonEnabled(EquipButton, true);
			}
		}

		private void HideAllControls()
		{
			EquippedPlate.SetActive(false);
			LockedPlate.SetActive(false);

			SetButtonEnabled(CraftButton, false);

			SetButtonEnabled(EquipButton, false);

			HideBuyButtons();
		}

		/// <summary>
		/// Scrolling and map markers are enabled only in the zoomed-in state.
		/// </summary>
		private void OnZoomAnimationFinished()
		{
			_mapScroll.enabled = zoomButton.selected;
			_mapPreview.SetShowMarkers(zoomButton.selected);
		}

		/// <summary>
		/// Computes the zoom-out targets. It measures the map's screen size with the rotation
		/// applied and no zoom, then sets a scale that fits the map inside previewArea. It applies
		/// that scale, then sets the move target so the map's center lands on the preview center.
		/// Finally it resets rotation and zoom to their first frames so the caller can either play
		/// or snap them.
		/// </summary>
		private void SetupZoomoutAnimations()
		{
			mapMoveAnimation.from = Vector2.zero;
			mapMoveAnimation.SetFirstFrame();
			zoomAnimation.SetFirstFrame();
			rotateAnimation.SetLastFrame();
			
			var transf = _mapScroll.transform;
			
			_mapScroll.UpdateScrollbars();
			var mapBounds = _mapScroll.bounds;
			var worldMapMin = transf.TransformPoint(mapBounds.min);
			var worldMapMax = transf.TransformPoint(mapBounds.max);
			
			worldMapMin = modelCamera.WorldToScreenPoint(worldMapMin);
			worldMapMax = modelCamera.WorldToScreenPoint(worldMapMax);
			var corners = previewArea.worldCorners;
			
			var worldPreviewMin = corners[0];
			var worldPreviewMax = corners[2];
			worldPreviewMin = UICamera.mainCamera.WorldToScreenPoint(worldPreviewMin);
			worldPreviewMax = UICamera.mainCamera.WorldToScreenPoint(worldPreviewMax);

			var uiSize = worldPreviewMax - worldPreviewMin;

			var mapSize = worldMapMax - worldMapMin;

			// The scale is the smaller preview side over the larger map side. For example, a
			// 400x300 px preview and a 1200x800 px map give 300/1200 = 0.25.
			var scaleFactor = Math.Min(uiSize.x, uiSize.y) / Mathf.Max(mapSize.x, mapSize.y);
			zoomAnimation.to = new Vector2(scaleFactor, scaleFactor);
			zoomAnimation.SetLastFrame();
			
			var center = Utils.GetCenterOfCorners(corners);
			var centerScreen = UICamera.mainCamera.WorldToScreenPoint(center);
			// Uses the map's depth so that ScreenToWorldPoint lands in the map's plane.
			centerScreen.z = mapMoveAnimation.cachedTransform.position.z;
			var centerOnMap = modelCamera.ScreenToWorldPoint(centerScreen);

			mapMoveAnimation.from = mapMoveAnimation.cachedTransform.localPosition;

			// Bounds are re-measured after SetLastFrame applied the new scale, so the center
			// offset uses the scaled map.
			_mapScroll.UpdateScrollbars();
			
			var mapCenter = transf.TransformPoint(_mapScroll.bounds.center);
			centerOnMap -= mapCenter;
			mapMoveAnimation.to = mapMoveAnimation.cachedTransform.parent.InverseTransformPoint(centerOnMap);

			rotateAnimation.SetFirstFrame();
			zoomAnimation.SetFirstFrame();
		}
		
		/// <summary>
		/// value true means zoomed in. With instant set, the animations are snapped to their end
		/// states; otherwise zoom-out plays forwards and zoom-in plays rotation and scale backwards
		/// while moving the map back to the origin.
		/// </summary>
		private void SetZoom(bool value, bool instant)
		{
			if(instant)
			{
				if(value)
				{
					rotateAnimation.SetFirstFrame();
					zoomAnimation.SetFirstFrame();
					mapMoveAnimation.to = Vector2.zero;
					mapMoveAnimation.SetLastFrame();
				}
				else
				{
					mapMoveAnimation.to = Vector2.zero;
					mapMoveAnimation.SetLastFrame();
					SetupZoomoutAnimations();
					rotateAnimation.SetLastFrame();
					zoomAnimation.SetLastFrame();
					mapMoveAnimation.SetLastFrame();
				}
				OnZoomAnimationFinished();
			}
			else
			{
				// Markers switch to the new state at once, while scrolling stays disabled until
				// onFinish fires.
				OnZoomAnimationFinished();
				_mapScroll.enabled = false;
				
				// Removing the handler before adding it keeps repeated presses from stacking
				// duplicate handlers.
				zoomAnimation.onFinish -= OnZoomAnimationFinished;
				zoomAnimation.onFinish += OnZoomAnimationFinished;
				
				
				if(value)
				{
					rotateAnimation.PlayBackwards();
					zoomAnimation.PlayBackwards();
					mapMoveAnimation.from = mapMoveAnimation.cachedTransform.localPosition;
					mapMoveAnimation.to = Vector2.zero;
					mapMoveAnimation.Play();
				}
				else
				{
					SetupZoomoutAnimations();
					rotateAnimation.Play();
					zoomAnimation.Play();
					mapMoveAnimation.Play();
				}
			}
		}

		public void OnZoomButtonPressed()
		{
			// Presses are ignored while the zoom animation plays, so the toggle and the animation
			// state cannot diverge.
			if(zoomAnimation.isPlaying)
				return;
			
			zoomButton.SetSelected(!zoomButton.selected);
			SetZoom(zoomButton.selected, false);
		}
		
		protected override void OnEquipPressed()
		{
			// Access is checked again at press time, since it may have changed after the buttons
			// were built.
			if(!Env.clan.rules.ICanEquipClanMapBase(Env.clan.rules.GetCurrentMember()))
			{
				ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_EQUIP_CLAN_BASE_MAP_INVALID_ACCESS_LEVEL);
				Refresh();
				return;
			}

			EquipIfPossible();
		}

		private void EquipIfPossible()
		{
			EquipIfPossible(cwl.item.id, cwl.inventoryIndex);
		}

		private void EquipIfPossible(string item_id, int inventory_index)
		{
			bool canBeEquipped = Env.store.CanItemBeEquipped(item_id, inventory_index);

			// On success the panel refreshes and posts a clan chat notice. Of the errors, only
			// BASE_LOCKED is shown to the player, as a hint.
			if(canBeEquipped && IsBundleContentAvailable())
			{	
				Env.clan.inventoryRules.EquipMapToBase(item_id,
					() =>
					{
						Refresh();
						OnRefreshInvoked();

						SendClanChatSwitchedNewMap(item_id);
					},
					err =>
					{
						if(err == ClanWarRules.ErrorCode.BASE_LOCKED)
						{
							hint.Show(Strings.GetString("LID_CANT_EQUIP_MAP_IS_LOCKED"));
						}
					}
				);
			}
		}

		private void SendClanChatSwitchedNewMap(string mapId)
		{
			// The notice is sent only if the id resolves to a clan war field; the message text
			// itself does not include the map.
			ClanWarFieldRef cwfRef = Env.play.reference.Get<ClanWarFieldRef>(mapId);
			if (cwfRef != null)
			{
				string msgLid = Strings.GetString("LID_CHAT_CLAN_SWITCHED_NEW_MAP");
				Env.chat.SendClanChatNotification(msgLid, true);
			}
		}

		protected override void OnCraftPressed()
		{
			// Crafting needs a recipe and enough ingredients. Afterwards the current screen,
			// assumed to be a StoreScreen, is reopened to show the new state.
			if(cwl.craftRecipe != null && Env.store.IsEnoughIngredients(cwl.craftRecipe))
			{
				Env.play.CraftItem(cwl);
				Env.clan.inventoryRules.SendClanChatOfAddMap(cwl.item.id);
				((ScreensManager.Instance.GetCurrentScreen() as StoreScreen)).Reopen(null);
			}
		}

		/// <summary>
		/// Clan maps have no countable quantity, so this hook does nothing.
		/// </summary>
		protected override void AddCountableItem(int count)
		{
		}

		public void OnRedirect()
		{
			LangUtils.InvokeEvent(_redirect);
		}

		#region MessageLeaderboardsUpdated.ISubscriber implementation
		public void OnLeaderboardsUpdated()
		{
			Refresh();
		}
		#endregion

		#region MessageLocalWatchdogItemExpired.ISubscriber implementation
		public void OnLocalWatchdogItemExpired (string itemId)
		{
			// Refreshes only when the expired watchdog id matches the chapter that locks this
			// item.
			if(cwl != null && string.Equals(cwl.Get_locked_by_chapter(), itemId))
				Refresh();
		}
		#endregion
	}
}

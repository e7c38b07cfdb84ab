using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;

using LocalizationStrings = Zenmetor.Localization.Strings;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The craft that the player tapped is done by the server as the tutorial completes; the store
	/// then shows the crafted drone weapon, its equip button blinks, and the story dialog that
	/// follows the equip ends the step when it is closed.
	/// </summary>
	public class DroneTutorialStep_WaitForDroneEquip : TutorialStep
	{
		private const string BACKGROUND_NAME = "Background";

		private bool _storyDialogClosed;

		private object _storedCollidersState;

		private UIWidget _equipButtonBackground;

		private StoreItemRef _craftedItem;

		protected override void OnStart()
		{
			_storyDialogClosed = false;
			_storedCollidersState = TutorialColliders.Disable();

			// The server consumes the parts and gives the drone weapon.
			Env.play.CompleteDroneTutorial();
		}

		protected override void OnUpdate()
		{
			if (_equipButtonBackground != null || !Env.play.rules.gameState.DroneTutorialCompleted)
				return;

			StoreScreen screen = ScreensManager.Instance.GetCurrentScreen() as StoreScreen;
			if (_craftedItem == null)
			{
				ShowCraftedDrone(screen);
				return;
			}

			// Once the list is built again, the crafted weapon is selected (the store selects the
			// equipped one first), then its equip button is pointed at.
			if (!screen.EnableUpdates)
				return;
			StoreScreenContent content = screen.GetCurrentStoreScreenContent() as StoreScreenContent;
			if (content != null && content.ItemRef.id == _craftedItem.id)
				PointToEquipButton(screen);
			else
				screen.SelectStoreItemAfterUpdate(_craftedItem.id);
		}

		protected override void OnFinish()
		{
			TutorialColliders.Restore(_storedCollidersState);

			UIAnimationPresets.StopTutorialBlinking(_equipButtonBackground, true);
			_equipButtonBackground = null;
		}

		protected override void OnCleanup()
		{
		}

		protected override bool IsComplete()
		{
			return _storyDialogClosed;
		}

		/// <summary>
		/// The crafted weapon is the last one given; the store's list is built again with it.
		/// </summary>
		private void ShowCraftedDrone(StoreScreen screen)
		{
			var weapons = Env.play.rules.gameState.Inventory.GetSupportDroneWeapons();
			SupportDroneWeaponData64 crafted = weapons[weapons.Count - 1];
			_craftedItem = Env.play.CreateStoreItemRefForInventorySDWeapon(crafted, Env.play.reference.Get<SupportDroneWeaponRef>(crafted.Id));

			screen.SetSelectionAllowed(true);
			screen.Reopen();
		}

		private void PointToEquipButton(StoreScreen screen)
		{
			// Colliders are taken again from the store as it is with the crafted weapon.
			TutorialColliders.Restore(_storedCollidersState);
			_storedCollidersState = TutorialColliders.Disable();

			screen.SetSelectionAllowed(false);
			hud.Elements.OnTutorialElementsUpdate();

			ShowAndUnlock(TutorialElements.ItemType.ModelRotator);
			ShowAndUnlock(TutorialElements.ItemType.Equip);

			TutorialElement equipButtonElement = hud.Elements.GetFirst(TutorialElements.ItemType.Equip);
			_equipButtonBackground = Utils.FindChildTransform(equipButtonElement.transform, BACKGROUND_NAME).GetComponent<UIWidget>();
			UIAnimationPresets.StartTutorialBlinking(_equipButtonBackground);

			hud.Arrow.PointAt(_equipButtonBackground, UIWidget.Pivot.TopLeft);

			screen.SetEquipOverride(OnEquip);
		}

		private void OnEquip(StoreScreenContent content)
		{
			UIAnimationPresets.StopTutorialBlinking(_equipButtonBackground, true);
			hud.Arrow.Hide();

			Env.play.EquipItem((string)content.ItemRef.item.id, content.ItemRef.inventoryIndex);
			content.Refresh();

			StoryDialog dialog = StoryDialog.Create("LID_STORY_DRONE_EQUIPPED_TITLE", "LID_STORY_DRONE_EQUIPPED_TEXT");
			dialog.SetOnCloseAction(() => _storyDialogClosed = true);
		}
	}
}

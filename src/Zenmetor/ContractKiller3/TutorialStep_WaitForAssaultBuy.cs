/*
 * Tutorial step that walks the player through buying the assault weapon in the store. Setup spans
 * three frames: OnStart disables the back button and colliders; the next frame selects the weapon;
 * the frame after that rebuilds the collider state, shows the buy and rotator elements, and
 * replaces the store's SC buy handler with OnSCBuy. OnSCBuy updates the shown currency itself,
 * plays a flame effect on the weapon content, and then marks completion. Cleanup clears the
 * store's equip override.
 */
namespace Zenmetor.ContractKiller3
{
    using System;
    using System.Linq;
    using UnityEngine;
    using static UnityEngine.Object;
    using StringInterning;
    using Model;
    using Game.Server;

    public class TutorialStep_WaitForAssaultBuy : TutorialStep
    {
        protected override void OnStart()
        {
            // The back button stays disabled after this step ends; nothing here turns it back on.
            ScreensManager.Instance.TopBoard.SetBackButtonEnabled(false);
            _storedCollidersState = TutorialColliders.Disable();
            _buyButtonPressed = false;
            // Deferred by a frame, presumably so the store screen exists before SelectWeapon looks
            // it up.
            DelayedCall.ExecuteOnNextFrame(SelectWeapon);
        }

        protected override void OnFinish()
        {
            TutorialColliders.Restore(_storedCollidersState);
            hud.Focus.ClearFocus();
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI1_BUY);
        }

        protected override void OnCleanup()
        {
            StoreScreen store = FindObjectOfType(typeof(StoreScreen)) as StoreScreen;
            if (store != null)
            {
                // The store may already be gone at cleanup, so the override is only cleared when a
                // StoreScreen is found.
                store.SetEquipOverride(null);
            }
        }

        protected override Boolean IsComplete()
        {
            return _buyButtonPressed;
        }

        private void OnSCBuy()
        {
            // The purchase goes through this override, so the shown balance is pushed here by
            // sending CurrencyAmountChangedMessage.
            UpdateCurrency();
            StoreScreen store = FindObjectOfType(typeof(StoreScreen)) as StoreScreen;
            StoreScreenContentWeapon weaponContent = 
                store.Contents.ToList().Find(s => s is StoreScreenContentWeapon) 
                    as StoreScreenContentWeapon;            
            if(weaponContent != null)
            {
                hud.Focus.ClearFocus();
                hud.Arrow.Hide();
                
                // Completion is set only when the flame effect invokes its callback, so the step
                // keeps running while the effect plays.
                weaponContent.PlayFlameEffect(delegate
                {
                    _buyButtonPressed = true;
                    weaponContent.EquipButton.SetActive(false);
                    weaponContent.EquippedPlate.SetActive(true);
                    weaponContent.HideAllBuyButtons();
                });
            }
            else
            {
                // If the store has no weapon content, the step completes at once and the SCBuy
                // element is hidden.
                _buyButtonPressed = true;
                Hide(TutorialElements.ItemType.SCBuy);
            }
        }

        private void SelectWeapon()
        {
            StoreScreen store = FindObjectOfType(typeof(StoreScreen)) as StoreScreen;
            store.SelectAfterUpdate(PlayRulesTutorial.GetAssaultWeaponId(Env.play.reference));
            // Another frame is waited so the store can apply the selection requested from
            // SelectAfterUpdate.
            DelayedCall.ExecuteOnNextFrame(SetupStoreScreen);
        }
        
        private void SetupStoreScreen()
        {
            // Restore and then disable again: this swaps the collider state saved in OnStart for
            // one taken after the store updated, and that newer state is the one OnFinish
            // restores.
            TutorialColliders.Restore(_storedCollidersState);
            
            _storedCollidersState = TutorialColliders.Disable();
            
            StoreScreen store = ScreensManager.Instance.GetCurrentScreen() as StoreScreen;
            // Turns off store selection so the player cannot move off the assault weapon.
            store.SetSelectionAllowed(false);
            // Refreshes the tutorial element registry so the store's current buy button can be
            // found by the ShowAndUnlock and GetFirst calls below.
            hud.Elements.OnTutorialElementsUpdate();
            
            ShowAndUnlock(TutorialElements.ItemType.ModelRotator);
            ShowAndUnlock(TutorialElements.ItemType.SCBuy);

            hud.Focus.FocusOn(TutorialElements.ItemType.SCBuy);
            hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.SCBuy), UIWidget.Pivot.TopLeft);
            OverwriteSCBuyHandler();
        }

        private void OverwriteSCBuyHandler()
        {
            StoreScreen store = FindObjectOfType(typeof(StoreScreen)) as StoreScreen;
            // Routes the store's SC buy action to OnSCBuy for the rest of this step.
            store.SetSCBuyOverride(OnSCBuy);
        }
        
        private void UpdateCurrency()
        {
            String assaultWeaponId = PlayRulesTutorial.GetAssaultWeaponId(Env.play.reference);
            Model.StoreItemRef item = 
                Env.play.reference.GetAll<Model.StoreItemRef>().Find(delegate(Model.StoreItemRef s) { return s.item_id == assaultWeaponId; });
            CurrencyRef currency = Env.play.rules.GetCurrencyRules().GetSCCurrency();
            long price = PlayRules.GetPrice(item, currency.id);
            // The result is clamped at zero. For example, a balance of 500 with a price of 800
            // gives -300, which is sent as 0.
            long amount = Env.play.rules.GetCurrencyRules().GetCurrencyAmount(currency.id) - price;
            if(amount < 0)
            {
                amount = 0;
            }
            GameMessenger.Get<CurrencyAmountChangedMessage>().Send(currency.id, amount);
        }
        
        private Boolean _buyButtonPressed;
        private object _storedCollidersState;
    }
}

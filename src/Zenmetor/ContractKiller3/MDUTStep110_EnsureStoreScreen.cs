using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    // Step 11: Ensure that we are in the store screen on the deals tab
    public class MDUTStep110_EnsureStoreScreen : MDUTutorialStep_BaseScreen<StoreScreen>
    {
        public MDUTStep110_EnsureStoreScreen(Model.MDUTutorialState requiredState) : base(requiredState) {}
        
        protected override Action<StoreScreen> GetScreenInitializer()
        {
            // The screen argument is ignored. The store's default category is set before the
            // screen is shown, which opens the same category as step 100.
            return (s) => StoreScreen.SetupAsDefault(Env.play.reference.GetStringOrDefault("mdutMysteryBoxStoreCategory", "deals"));
        }

        protected override void OnScreenStarted()
        {
            base.OnScreenStarted();
            
            // Find MysteryBox id that costs robotokens.
            var itemList = _screen.GetShowedItems();
            Model.MysteryBoxRef itemToFocus = null;
            for (int i = 0; i < itemList.Count; i++)
            {
                var sItem = itemList[i];

                // Identify if the SItem by holding a mystery box
                var box = sItem.item as Model.MysteryBoxRef;
                if (box == null) continue;
                
                // Get the robototkens id
                var robotoToken = Env.play.rules.GetCurrencyRules().GetRobotokensCurrency();
                
                // Check if the main price of the item is paid in robotokens
                if (box.GetMainPriceCurrency() == (string)robotoToken.id)
                {
                    itemToFocus = box;
                    break;
                }
            }

            // If no robotoken box is listed, itemToFocus is still null at this point.
            if (itemToFocus != null)
                _screen.SelectStoreItem(itemToFocus.id);
        }
    }
}

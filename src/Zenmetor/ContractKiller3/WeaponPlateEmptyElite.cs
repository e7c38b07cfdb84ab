using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// The place of a weapon type on an elite mission when the player has no evolved weapon of
    /// it: the message says which tier is needed, and the plate leads to the recommended store
    /// item.
    /// </summary>
    public class WeaponPlateEmptyElite : WeaponPlateEmpty
    {
        public LabelLocalization BlockMessageLabel;

        private StoreItemRef _recommendedItem;

        public void InitBlockMessage(string message, StoreItemRef recommendedItem)
        {
            _recommendedItem = recommendedItem;
            if (BlockMessageLabel != null)
                BlockMessageLabel.nonLocalizedText = message;
        }

        public void OnRecommended()
        {
            StoreItemRef item = _recommendedItem;
            if (item == null)
                return;
            ScreensManager.Instance.SwitchTo<StoreScreen>(
                s => StoreScreen.SetupAsDefault(item.Get_category_id()),
                s => s.SelectAfterUpdate(item.item.id));
        }
    }
}

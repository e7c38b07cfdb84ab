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
            ShowInStore(_recommendedItem);
        }
    }
}

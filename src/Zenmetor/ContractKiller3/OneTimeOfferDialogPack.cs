/*
 * Popup for a one-time offer of an item pack. SetOffer runs the base setup, resolves the store
 * item as an ItemPackRef and places a content plate under PackOffset. The plate's action logs the
 * recommended-item click with the offer id and closes the dialog.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class OneTimeOfferDialogPack : OneTimeOfferDialogBase
    {
        private const string RESOURCE_PATH = "GUI/Menu/Prefabs/OneTimeOfferDialogPack";

        public Transform PackOffset;

        public static OneTimeOfferDialogPack Create(OneTimeOfferRef offer)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as OneTimeOfferDialogPack;
            dialog.SetOffer(offer);
            dialog.Init();
            return dialog;
        }

        protected override void SetOffer(OneTimeOfferRef offer)
        {
            base.SetOffer(offer);
            var sir = Env.play.reference.Get<StoreItemRef>(offer.Get_store_item_id());
            // A store item that is not an ItemPackRef becomes null here and is passed to the plate
            // as is.
            var pack = sir as ItemPackRef;
            var prefab = ItemPackContentPlate.Create();
            Utils.PlaceUnder(prefab.gameObject, PackOffset);
            prefab.Init(pack, 900, () => {
                Env.gameAnalytics.ECO__ITEM_RECOMMENDED_CLICKED(offer.id, sir);
                Destroy();
            });
        }
    }
}

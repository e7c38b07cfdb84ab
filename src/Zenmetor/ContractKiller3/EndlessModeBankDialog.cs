/*
 * Shows a modal bank listing up to three endless-mode unlock packs, each bought through an IAP.
 * Create logs the click, instantiates the prefab and runs Init, then OnTryValidateIAPs. If
 * validated store products already exist, Fill builds the plates at once. Otherwise a loading view
 * is shown until the store callback either fills the plates or switches to the retry view.
 * Purchases are requested by product id. A purchase message triggers Fill again. Message and
 * connection subscriptions last from Start to OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Analytics;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.IAP;
using Zenmetor.StringInterning;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class EndlessModeBankDialog : ModalDialogContent, Message.ISubscriber, MessageCountableAmountChanged.ISubscriber, MessageIAPPurchaised.ISubscriber
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/EndlessModeBankDialog";

        public UIWidget Background;
        public GameObject LoadPart;
        public GameObject RetryPart;

        public Transform[] plates;

        public override bool IsScaleAnimationEnabled()
        {
            return false;
        }

        /// <summary>
        /// Init has to run before OnTryValidateIAPs, because validation may call Fill straight
        /// away.
        /// </summary>
        public static EndlessModeBankDialog Create()
        {
            Env.gameAnalytics.IAPS__ADD_CURRENCY_BTN_CLICKED(new IAPContext());

            EndlessModeBankDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as EndlessModeBankDialog;
            dialog.Init();

            dialog.OnTryValidateIAPs();
            return dialog;
        }

        public override void Init()
        {
            base.Init();

            Env.gameAnalytics.NAV__NAVIGATION("bank");
        }

        public void OnTryValidateIAPs()
        {
            if (Env.iaps.IAP.GetValidatedProducts() != null && Env.iaps.IAP.GetValidatedProductsCount() > 0)
            {
                Fill();
            }
            else
            {
                LoadPart.SetActive(true);
                RetryPart.SetActive(false);

                Env.iaps.BeginIAPs(
                    () =>
                    {
                        // The callbacks can arrive after the dialog was destroyed. Unity's null
                        // check on the component then stops them touching dead objects.
                        if (this != null)
                        {
                            Fill();
                        }
                    },
                    () =>
                    {
                        if (this != null)
                        {
                            LoadPart.SetActive(false);
                            RetryPart.SetActive(true);
                        }
                    });
            }
        }

        public void OnCountableAmountChanged(string id, long amount)
        {
        }

        /// <summary>
        /// Rebuilds the plates after a purchase, so a pack that is no longer available disappears.
        /// </summary>
        public void OnIAPPurchaised()
        {
            Fill();
        }

        /// <summary>
        /// Sends the origin navigation event and the bank-close event before destroying the dialog.
        /// </summary>
        public void OnClosePressed()
        {
            Env.gameAnalytics.NAV__NAVIGATION(Calculator.GetOriginNavigation());
            Env.playhaven.BankClose();
            Destroy();
        }

        private void OnConnectionStatusChanged(Zenmetor.Platform.Networking.InternetConnectionStatus status)
        {
        }

        /// <summary>
        /// Subscribes to the messages and the connection event that OnDestroy removes.
        /// </summary>
        private void Start()
        {
            GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
            GameMessenger.Get<MessageIAPPurchaised>().Subscribe(this);
            Zenmetor.Platform.Networking.onConnectionStatusChanged += OnConnectionStatusChanged;

            Env.playhaven.BankLaunch();
        }

        private void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
            Zenmetor.Platform.Networking.onConnectionStatusChanged -= OnConnectionStatusChanged;
        }

        private void OnPurchasePressed(IAPRef iapRef)
        {
            // The product id is lowercased before it is sent to the purchase request.
            AIAP_Wrapper.Instance.RequestPurchase(iapRef.product_id.ToLower());
        }

        /// <summary>
        /// Removes the first child of each slot. Unity's Destroy is deferred until the end of the
        /// frame, so each plate is hidden and unparented first. That frees the slot at once for the
        /// new plate.
        /// </summary>
        private void DestroyPlates()
        {
            foreach (Transform t in plates)
            {
                if (t.childCount > 0)
                {
                    Transform plate = t.GetChild(0);
                    plate.gameObject.SetActive(false);
                    plate.parent = null;
                    Destroy(plate.gameObject);
                }
            }
        }

        /// <summary>
        /// Keeps packs in the endless-mode unlock category, in sort order. A pack is skipped if any
        /// of these hold: no IAP entry matches, the product id is empty, no validated product has
        /// that id, the pack is hidden, or the store reports it unavailable. Each remaining pack
        /// gets a plate in the next slot, so plates needs a slot for every filled plate, up to
        /// three.
        /// </summary>
        private void Fill()
        {
            LoadPart.SetActive(false);
            RetryPart.SetActive(false);

            List<IAPRef> iapRefs = Services.IAPs.FindAllIAPsByPlatform();
            IEnumerable<IIAPProduct> products = Env.iaps.IAP.GetValidatedProducts();

            IReference reference = Env.play.reference;
            List<ItemPackRef> packs = reference.GetAll<ItemPackRef>().FindAll(i => i.Get_category_id() == (InternedString)"endlessmode_unlock");
            packs.Sort(Env.play.CompareItemsByOrder);

            DestroyPlates();

            string platformPostfix = IDs.GetPlatformPostfix();

            int index = 0;
            foreach (ItemPackRef pack in packs)
            {
                string iapId = pack.Get_iap_id();
                // The platform-specific id (pack IAP id plus platform postfix) is tried first. The
                // plain IAP id is the fallback.
                IAPRef iapRef = iapRefs.Find(i => i.id == (InternedString)(iapId + platformPostfix));
                if (iapRef == null)
                {
                    iapRef = iapRefs.Find(i => i.id == (InternedString)iapId);
                }

                if (iapRef == null)
                {
                    continue;
                }

                string productId = iapRef.Get_product_id();
                if (string.IsNullOrEmpty(productId))
                {
                    continue;
                }

                IIAPProduct product = products.FirstOrDefault(p => productId == p.productIdentifier);
                if (product == null)
                {
                    continue;
                }

                if (pack.Get_hidden())
                {
                    continue;
                }

                if (!Env.store.IsItemAvailable(pack))
                {
                    continue;
                }

                string iconpath = (string)pack.Get_icon_pack_id();
                // The plate prefab path is the pack's icon pack id.
                GameObject plateGO = Utils.LoadAndInstantiate(iconpath);
                Utils.PlaceUnderAndApplyLayer(plateGO, plates[index]);

                EndlessModeBankPlate plate = plateGO.GetComponent<EndlessModeBankPlate>();

                List<StoreItemRef> storeItems = new List<StoreItemRef>();
                // Weapon icons are passed only when the pack has more than one store item. A
                // single-item pack gets an empty list, so its plate shows no weapon icons.
                if (pack.storeItems.Count > 1)
                {
                    foreach (StoreItemRef storeItemRef in pack.storeItems)
                    {
                        storeItems.Add(storeItemRef);
                    }
                }

                plate.Init(product, iapRef, OnPurchasePressed, pack.Get_icon_small_path(), storeItems);

                ++index;
                // Filling stops after the third plate. Later packs are ignored even if they
                // qualify.
                if (index >= 3)
                {
                    break;
                }
            }
        }
    }
}

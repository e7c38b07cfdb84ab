/*
 * Base weapon plate that records a weapon type and toggles the matching category icon. It also
 * gives subclasses a helper that opens the store on an item.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class BaseWeaponPlate : MonoBehaviour
    {
        public WeaponType WeaponType { get; private set; }

        public GameObject IconAssault;
        public GameObject IconSniper;
        public GameObject IconHeavy;
        public GameObject IconEnergy;

        /// <summary>
        /// Each assigned icon is turned on only if it matches the type and off otherwise, so at
        /// most one icon is active. Icons left unassigned are skipped.
        /// </summary>
        public virtual void Init(WeaponType type)
        {
            WeaponType = type;

            if (IconAssault != null)
            {
                IconAssault.SetActive(WeaponType == WeaponType.Assault);
            }

            if (IconSniper != null)
            {
                IconSniper.SetActive(WeaponType == WeaponType.Sniper);
            }

            if (IconHeavy != null)
            {
                IconHeavy.SetActive(WeaponType == WeaponType.Heavy);
            }

            if (IconEnergy != null)
            {
                IconEnergy.SetActive(WeaponType == WeaponType.Energy);
            }
        }

        /// <summary>
        /// Opens the store on the item's category with the item selected; no item, no change.
        /// </summary>
        protected static void ShowInStore(StoreItemRef item)
        {
            if (item == null)
                return;
            // The first callback sets up the store on the item's category. The second selects the
            // item by id after the store updates.
            ScreensManager.Instance.SwitchTo<StoreScreen>(
                s => StoreScreen.SetupAsDefault(item.Get_category_id()),
                s => s.SelectAfterUpdate(item.item.id));
        }
    }
}

/*
 * Draws a star rating by sizing two sprites. Stars gets the width of the count, so a fractional
 * count shows a partial star, and StarsBack gets the width of the count rounded up. The
 * StoreItemRef and EntityRef overloads both end in the float overload.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class ItemStarsPlate : MonoBehaviour {
        public UISprite Stars;
        public UISprite StarsBack;
        public LabelLocalization MultLabel;
        public bool IsMirrored;

        public int MaxCountToShow = 5;

        public void SetCount(StoreItemRef storeItem) {
            PlayerWeaponRef playerWeaponRef = Env.play.GetRelatedWeapon(storeItem);
            SetCount(playerWeaponRef == null ? storeItem.item : playerWeaponRef);
        }

        public void SetCount(EntityRef entity) {
            // A null entity, or one that is not an IStarsRef, gives 0, and the float overload then
            // hides the plate.
            SetCount(entity == null || !(entity is IStarsRef) ? 0 : (entity as IStarsRef).stars);
        }

        public void SetCount(float count) {
            gameObject.SetActive(count > 0);
            // Above MaxCountToShow, one star is shown plus a multiplier. With the default 5, a
            // count of 7.5 shows one star and "x 7.5", or "7.5 x" when mirrored.
            var realCount = count > MaxCountToShow ? 1 : count;
            MultLabel.nonLocalizedText = count <= MaxCountToShow ? string.Empty : IsMirrored ? count.ToString("#.0") + " x" : "x " + count.ToString("#.0");
            // Example: count 2.5 with a 40-pixel sprite makes Stars 100 wide and StarsBack 120,
            // which is three star backs.
            Stars.width = Mathf.FloorToInt(realCount * Stars.GetAtlasSprite().width);
            StarsBack.width = Mathf.FloorToInt(Mathf.Ceil(realCount) * StarsBack.GetAtlasSprite().width);
        }
    }
}

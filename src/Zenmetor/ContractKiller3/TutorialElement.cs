using Zenmetor.ContractKiller3.HUD;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class TutorialElement : MonoBehaviour
    {
        public TutorialElements.ItemType ItemType;

        public UIWidget Sprite;

        public UIWidget SpriteRect;

        bool _locked;

        bool _visible = true;

        public bool Visible
        {
            get
            {
                return _visible;
            }
        }

        public bool Locked
        {
            get
            {
                return _locked;
            }
        }

        public UIWidget GetSprite()
        {
            // Falls back to the first active UIWidget on this object or its children, and returns
            // null if there is none.
            return Sprite != null ? Sprite : gameObject.GetComponentInChildren<UIWidget>();
        }

        public UIWidget GetSpriteRect()
        {
            return SpriteRect != null ? SpriteRect : GetSprite();
        }

        public void SetVisible(bool visible)
        {
            // check to see if this is a weapon switch button and whether it might have some
            // other reason to be visible or not.
            var weaponButton = gameObject.GetComponent<WeaponSwitchButtonVisibility>();
            if (weaponButton != null)
            {
                // it is a weapon switch button
                if (!weaponButton.Visible)
                {
                    // for some other reason it is not visible, so we will not display
                    // this tutorial element.
                    visible = false;
                }
            }

            // save the visibility state of this hud element
            _visible = visible;
            // _visible holds the effective state after the weapon-switch override, so Visible can
            // be false even after SetVisible(true).
            var element = GetComponent<HUDElementVisibility>();

            if (element != null)
            {
                element.SetVisibility(visible);
            }
            else
            {
                // no hudelement visibility. just toggle the game object directly
                gameObject.SetActive(visible);
            }
        }

        public void SetLocked(bool locked)
        {
            _locked = locked;
            // Passing true also collects colliders on inactive children, so a control that is
            // hidden while locked stays locked when it is shown again.
            var collider = GetComponentsInChildren<Collider>(true);
            foreach (var col in collider)
            {
                if (col != null)
                {
                    // Unlocking enables every collider found, including any that were already
                    // disabled before the lock.
                    col.enabled = !locked;
                }
            }
        }
    }
}

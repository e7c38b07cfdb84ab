/*
 * This component is a small perk plate. Create instantiates the prefab, Init shows the effect
 * icon, multiplier and shadow, and the hint helper added in Awake calls OnHint with the stored
 * hint id.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class PerkItemShortPage : UIElement
    {
        public Transform icon;
        public LabelLocalization level;
        public GameObject shadow;

        UIWidget _colliderWidget;
        string _hintLid;
        void Awake()
        {
            _colliderWidget = HintForUIElement.AddHintHelper(this, "OnHint");
        }

        public static PerkItemShortPage Create()
        {
            return Create<PerkItemShortPage>("GUI/Menu/Prefabs/PerksPlateShort");
        }

        public void Init(GameplayEffectRef effectRef, float value, bool inClan)
        {
            _hintLid = effectRef.lid_hint;
            // Clears any previous icon so that a repeated Init doesn't stack prefabs.
            icon.DestroyChildren();
            if (!string.IsNullOrEmpty(effectRef.prefab))
            {
                Utils.PlaceUnder(Utils.LoadAndInstantiate(effectRef.prefab), icon);
            }
            // Example: value 1.5 shows "x1.5", and the plate is unshadowed only when inClan is
            // true. Value 1 hides the label and always shadows the plate.
            level.gameObject.SetActive(value > 1f);
            level.nonLocalizedText = Strings.GetStringFormat("x{0}", value.ToString());
            shadow.SetActive(value <= 1f || !inClan);
        }

        private void OnHint()
        {
            HintForUIElement.ShowHint(_colliderWidget, _hintLid);
        }
    }
}

/*
 * The visual side of a category tile: name label, icon, badge and a staggered appear animation.
 * Awake gathers the "appear" animations, delays each one according to the tile's position, and
 * speeds them up. PlayAppearAnimation switches the icon to the highlight material once the longest
 * animation finishes.
 */
using System;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class CategoryPlateVisual : MonoBehaviour
    {
        public LabelLocalization Name;
        public UITextureCustom Icon;
        public BadgeVisual Badge;
        public Material AtlasWithHighlight;

        Action _onClick;
        string _lid;
        UIAnimationList _appearAnimations = new UIAnimationList();



        public void Init(Action onClick, string lid)
        {
            _onClick = onClick;
            _lid = lid;
            Name.nonLocalizedText = Strings.GetString(_lid);
        }

        public void PlayAppearAnimation()
        {
            _appearAnimations.ForcePlay();
            _appearAnimations.GetLongest().onFinish = () =>
            {
                Icon.overrideMaterial = AtlasWithHighlight;
                GetComponent<UIPanel>().Refresh();
            };
        }

        public void OnClick()
        {
            _onClick.InvokeEvent();
        }

        void Awake()
        {
            _appearAnimations.PopulateFrom(gameObject, true, a => a.id == "appear");
            // The delay drops from 0.35 seconds when x+y is -1000 or below to 0 when it is 1000 or
            // above. For example, x+y = 0 gives 0.175 seconds, so tiles with a lower x+y start
            // later.
            var delay = (1 - Mathf.InverseLerp(-1000, 1000, transform.localPosition.x + transform.localPosition.y)) * .35f;
            delay = Mathf.Max(delay, 0);
            _appearAnimations.ForEach(a =>
            {
                a.delayAfterStart += delay;
                a.skipFramesAfterStart = 2;
            });
            // Each duration is divided by 1.6, so 0.8 seconds becomes 0.5 seconds.
            _appearAnimations.ForEach(a =>
                a.duration /= 1.6f
            );
        }

        public void RefreshBadge(string lidBadge, string badgeColor, string textColor)
        {
            // The badge id is localised here, so callers pass an id rather than finished text.
            Badge.Refresh(Strings.GetString(lidBadge), badgeColor, textColor);
        }
    }
}

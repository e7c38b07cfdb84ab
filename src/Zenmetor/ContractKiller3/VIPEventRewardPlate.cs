/*
 * A base for VIP event reward plates. It shows whether the reward was obtained, picks a regular or
 * grand frame with badge text, shows the hard currency amount, and connects the plate to a scroll
 * view for dragging.
 */
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public abstract class VIPEventRewardPlate : MonoBehaviour
    {
        public UIWidget Plate;
        public GameObject Obtained;
        public GameObject Regular;
        public GameObject Grand;
        public LabelLocalization BadgeText;
        public LabelLocalization Hc;

        public void Init(bool obtained, string badgeLid, long hc, UIScrollView scrollView)
        {
            Obtained.SetActive(obtained);
            if (obtained)
            {
                // Obtained plates are dimmed to half alpha.
                Plate.alpha = 0.5f;
            }
            var hasBadge = !string.IsNullOrEmpty(badgeLid);
            // The grand frame needs a badge id and a reward that has not been obtained. Obtained
            // rewards always use the regular frame.
            var isGrand = hasBadge && !obtained;
            Regular.SetActive(!isGrand);
            Grand.SetActive(isGrand);
            if (isGrand)
            {
                BadgeText.nonLocalizedText = Strings.GetString(badgeLid);
            }
            Hc.nonLocalizedText = UIUtil.ToShortString(hc);
            Plate.gameObject.GetComponent<UIDragScrollView>().scrollView = scrollView;
        }
    }
}

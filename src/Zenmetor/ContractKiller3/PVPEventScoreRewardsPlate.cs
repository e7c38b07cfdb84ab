/*
 * Reward row for reaching a score in a PVP event. Init marks whether it is obtained and whether it
 * is the grand reward, writes the threshold with a label chosen by event type, and fills the
 * rewards from PlatePrefab. The event type stored by Init is used later by OnRulesButtonTap to
 * find the current event's rules.
 */
using System.Collections.Generic;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Plate with rewards for reaching a score.
    /// </summary>
    [UnityEngine.RequireComponent(typeof(UIDragScrollView))]
    [UnityEngine.RequireComponent(typeof(UIWidget))]
    public class PVPEventScoreRewardsPlate : UnityEngine.MonoBehaviour
    {
        public UIWidget Plate;
        public UnityEngine.GameObject Obtained;
        public UnityEngine.GameObject Regular;
        public UnityEngine.GameObject Grand;
        public LabelLocalization Ap;
        public EventRewards Rewards;
        public UnityEngine.GameObject PlatePrefab;
        public UnityEngine.GameObject RulesButton;

        private EventType _eventType;

        /// <summary>
        /// Initialize plate
        /// </summary>
        public void Init(IList<StoreItemRef> items, bool obtained, bool grand, long ap, UIScrollView scrollView, EventType evtType)
        {
            Obtained.SetActive(obtained);
            if (obtained)
            {
                // Obtained rows are dimmed to half alpha.
                Plate.alpha = 0.5f;
            }
            Regular.SetActive(!grand);
            Grand.SetActive(grand);
            _eventType = evtType;
            // Only PVPEvent and PVPBracketEvent get threshold text, e.g. 12500 shown as 12,500;
            // other types leave the label as it was.
            switch (evtType)
            {
                case EventType.PVPEvent:
                    Ap.nonLocalizedText = Strings.GetStringFormat("LID_AP_DIGIT", ap.ToString("n0"));
                    break;
                case EventType.PVPBracketEvent:
                    Ap.nonLocalizedText = Strings.GetStringFormat("LID_BRACKETPOINTS_DIGIT", ap.ToString("n0"));
                    break;
                default:
                    break;
            }          
            
            // Expects a UIDragScrollView on the Plate widget's object.
            Plate.gameObject.GetComponent<UIDragScrollView>().scrollView = scrollView;
            Rewards.Init(items, grand, PlatePrefab);
            bool showRulesButton = false;
            // The rules button appears only when the reward is exactly one item and that item is a
            // league.
            if (items != null && items.Count == 1)
            {
                StoreItemRef item = items[0];
                if (item != null)
                {
                    showRulesButton = item.item is PVPEventLeagueRef;
                }
            }
            if (RulesButton != null)
            {
                RulesButton.SetActive(showRulesButton);
            }            
        }

        public void OnRulesButtonTap()
        {
            // Nothing opens when no current event of the stored type is found.
            PVPEventRef currentEvent = Env.leaderboards.GetCurrentEventRef<PVPEventRef>(this._eventType);
            if (currentEvent != null)
            {
                PVPEventRulesDialog.Create(currentEvent, false);
            }
        }
    }
}

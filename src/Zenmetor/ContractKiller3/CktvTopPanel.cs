/*
 * Shows or hides the top panel that holds the attacking and defending clan names, by playing
 * animations filtered by name. _here records the current visibility, so repeated calls with the
 * same state play nothing. Awake marks the panel visible and replaces the default name formats
 * when both localized templates contain a {0} slot. SetClanNames then fills the labels from replay
 * data.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using Zenmetor.UIAnimation;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Cktv top clan names and filters handler panel
    /// </summary>
    public class CktvTopPanel : MonoBehaviour
    {
        private const string FILTER_HERE = "MoveHere";
        private const string FILTER_OUT = "MoveOut";

        public UIAnimationAutoPlay player;

        public LabelLocalization defenderClanName;
        public LabelLocalization attackerClanName;

        /// <summary>
        /// Static, so a template adopted in one panel's Awake applies to every instance.
        /// </summary>
        private static string _defenderClanNameFmt = "{0}/DEFEND";
        private static string _attackerClanNameFmt = "{0}/ATTACK";

        private bool _here = false;

        public void ShowOrHide(bool show)
        {
            if (show && !_here)
            {
                _here = true;
                UIAnimationAutoPlayUtil.PlayAnimationsFiltered(player, FILTER_HERE);
            }
            else if (!show && _here)
            {
                _here = false;
                UIAnimationAutoPlayUtil.PlayAnimationsFiltered(player, FILTER_OUT);
            }
        }

        public void SetClanNames(CktvReplayData replayData)
        {
            attackerClanName.nonLocalizedText = string.Format(_attackerClanNameFmt, Utils.GetLimitedName(replayData.attackerClan));
            defenderClanName.nonLocalizedText = string.Format(_defenderClanNameFmt, Utils.GetLimitedName(replayData.defenderClan));
        }

        void Awake()
        {
            _here = true;

            var templateDef = Strings.GetString("LID_CKTV_DEFENDER_CLAN_NAME_FMT");
            var templateAtt = Strings.GetString("LID_CKTV_ATTACKER_CLAN_NAME_FMT");

            // Both templates must contain the slot, otherwise string.Format would leave out the
            // clan name. If either template lacks it, both defaults stay.
            if (templateDef.Contains(@"{0}") && templateAtt.Contains(@"{0}"))
            {
                _defenderClanNameFmt = templateDef;
                _attackerClanNameFmt = templateAtt;
            }
        }

        void Start()
        {
        }
    }
}

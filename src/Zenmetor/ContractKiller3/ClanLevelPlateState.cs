/*
 * One visual variant of a clan level plate, chosen by its state field; it writes the level and XP
 * progress text into whichever labels it has and skips absent ones.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ClanLevelPlateState : MonoBehaviour
    {
        public LabelLocalization currentXp;
        public LabelLocalization xpToNextLevel;
        public LabelLocalization levelValue;

        public ClanLevelPlate.State state;

        public void SetLevel(int level)
        {
            if (levelValue != null)
            {
                levelValue.nonLocalizedText = level.ToString();
            }
        }

        /// <summary>
        /// overflowXp is the XP earned within the level and xpLevelDelta is the level's span, each
        /// formatted by UIUtil.ToShortString.
        /// </summary>
        public void SetXpBarValues(long overflowXp, long xpLevelDelta)
        {
            if (currentXp != null)
            {
                currentXp.nonLocalizedText = UIUtil.ToShortString(overflowXp);
            }
            if (xpToNextLevel != null)
            {
                xpToNextLevel.nonLocalizedText = "/ " + UIUtil.ToShortString(xpLevelDelta);
            }
        }
    }
}

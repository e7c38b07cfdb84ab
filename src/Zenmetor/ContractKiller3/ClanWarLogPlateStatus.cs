/*
 * Fills one status block of a clan war log plate with the enemy clan name, the date, the time slot
 * and the trophies. When the player is not in a clan it returns early and the labels keep their
 * prefab text. For example, a slot from 18:00 to 20:00 on 5 March with 3 of 5 trophies shows "05
 * Mar", "18:00 - 20:00" and "3/5". The month name follows the current culture.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    public class ClanWarLogPlateStatus : UnityEngine.MonoBehaviour
    {
	    public LabelLocalization dateLabel;
	    public LabelLocalization slotsLabel;
	    public LabelLocalization enemyClanNameLabel;
	    public LabelLocalization trophiesLabel;

	    public void Init(ClanWarBattleLogEntry entry)
	    {
            if (! Env.clan.rules.IsInClan())
            {
                return;
            }

            enemyClanNameLabel.nonLocalizedText = entry.enemyClan;
            dateLabel.nonLocalizedText = entry.timeSlot.start.ToString("dd MMM");
            slotsLabel.nonLocalizedText = string.Format("{0} - {1}", entry.timeSlot.start.ToString("HH:mm"), entry.timeSlot.end.ToString("HH:mm"));
            trophiesLabel.nonLocalizedText = string.Format("{0}/{1}", entry.currentTrophies, entry.maxTrophies);
	    }
    }

}

/*
 * Adds a fight countdown to an attacker cell status. Enable reads the active fight at the cell and
 * its end time. Update then refreshes a minutes:seconds label, which switches to an updating text
 * once the end time has passed. With CktvActive set, the label is hidden and not refreshed.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;
using System;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	public class FightHexCellVisualStatus : AttackerHexCellVisualStatus
	{
		public LabelLocalization timeLabel;

		private DateTime _fightEndTime = DateTime.UtcNow;

		private readonly DoRarely _timeUpdate = new DoRarely();

		#region HexCellVisualStatus override

		public override void InitCoord(Coord coords)
		{
			// Only stores the coordinate; unlike the base, it does not refresh the cell.
			_coord = coords;
		}

		public override void Enable()
		{
			base.Enable();
			if (Env.flags.Has(EnvFlags.CktvActive))
			{
				timeLabel.gameObject.SetActive(false);
			}
			else
			{
				timeLabel.gameObject.SetActive(true);
				_timeUpdate.Reset();
				var fight = Env.clan.warRules.GetActiveFightByCoord(_coord);
				if (fight != null)
				{
					_fightEndTime = Env.clan.warRules.GetFightEndTime(fight.startTime);
				}
				UpdateTimeLabel();
			}
		}

		#endregion

		private void UpdateTimeLabel()
		{
			var serverTime = Env.serverTime != null ? Env.serverTime.UtcNow : DateTime.UtcNow;
			if (_fightEndTime <= serverTime)
			{
				timeLabel.nonLocalizedText = Strings.GetString("LID_UPDATING");
			}
			else
			{
				var timeLeft = _fightEndTime - serverTime;
				// Minutes and Seconds are TimeSpan components: 125 s left shows 02 : 05, and whole
				// hours are dropped.
				timeLabel.nonLocalizedText = string.Format("{0:00} : {1:00}", timeLeft.Minutes, timeLeft.Seconds);
			}
		}

		private void Update()
		{
			if (Env.flags.Has(EnvFlags.CktvActive)) return;

			if (_timeUpdate.DoEvery(1))
			{
				UpdateTimeLabel();
			}
		}
	}
}

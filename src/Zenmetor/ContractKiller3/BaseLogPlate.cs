/*
 * Shared base for battle-log rows. Subclasses create their prefab and then call InitCommon, which
 * fills the name, elapsed time, win/lose state, VP, TC and trophy labels. They may also call
 * InitTraps for trap icons and SetPlateTappedAction to choose what a tap does. The stored player
 * id and name are read back by the battle log page when it filters muted players.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{

public abstract class BaseLogPlate : MonoBehaviour {
	
	public LabelLocalization Name;
	public LabelLocalization TimeSince;
	
	public GameObject WinGroup;
	public GameObject LoseGroup;
	
	public LabelLocalization VP;
	public LabelLocalization TC;
	public LabelLocalization Trophies;

    public GameObject TCParent;
    public GameObject TrophiesParent;
	
	System.Action _onTappedAction;
    string _playerId;
    string _playerName;

    /// <summary>
    /// Unscaled height; BattleLogPage multiplies it by localScale.y when stacking plates.
    /// </summary>
    public virtual float GetHeight() { return 80; }

    public virtual void OnMute() {}

    /// <summary>
    /// Rounds down before converting, so 2.9 days shows as 2.
    /// </summary>
    int FloorToInt(double value) {
        return Convert.ToInt32(Math.Floor(value));
    }

	protected void InitCommon(string name, string playerId, DateTime createDate, bool hasWon, int vp, long tc, UIScrollView scrollView, int trophies = 0)
    {
		Name.nonLocalizedText = name;
        _playerId = playerId;
        _playerName = name;

		// Elapsed time is measured against server UTC time, so createDate must already be UTC; the
		// callers pass ToUniversalTime().
		var passedTime = Env.serverTime.UtcNow - createDate;
		
		// The largest unit whose count exceeds one is used. For example, 90 minutes is 1.5 hours
		// and shows as 1 hour ago, while exactly 60 minutes is not more than 1 hour and shows as
		// 60 min ago. One second or less, including a negative span, shows nothing.
		if(passedTime.TotalDays > 1)	  {
			TimeSince.nonLocalizedText = Strings.GetStringFormat("LID_DAYS_AGO", FloorToInt(passedTime.TotalDays));
		} else if (passedTime.TotalHours > 1) {
			TimeSince.nonLocalizedText = Strings.GetStringFormat("LID_HOURS_AGO", FloorToInt(passedTime.TotalHours));
		} else if (passedTime.TotalMinutes > 1) {
			TimeSince.nonLocalizedText = Strings.GetStringFormat("LID_MIN_AGO", FloorToInt(passedTime.TotalMinutes));
		} else if (passedTime.TotalSeconds > 1) {
			TimeSince.nonLocalizedText = Strings.GetStringFormat("LID_SEC_AGO", FloorToInt(passedTime.TotalSeconds));
		} else {
			TimeSince.nonLocalizedText = string.Empty;
		}
		
        WinGroup.SetActive(hasWon);
        LoseGroup.SetActive(!hasWon);
        // Custom format: positive values show as +12, negative values as - 12 with a space, and
        // zero as 0.
        VP.nonLocalizedText = vp.ToString("+#;- #;0");
        TC.nonLocalizedText = UIUtil.ToShortString(tc);

		if(Trophies != null){
			Trophies.nonLocalizedText = UIUtil.ToShortString(trophies);
		}

        if (TCParent != null) {
            // The TC group shows whenever TC is non-zero; otherwise the trophies group is shown in
            // its place.
            TCParent.SetActive(Mathf.Abs(tc) > 0);
        }

        if (TrophiesParent != null) {
            TrophiesParent.SetActive(Mathf.Abs(tc) <= 0);
        }

		// Handing over the scroll view lets drags that start on the plate scroll the list.
		gameObject.GetComponent<UIDragScrollView>().scrollView = scrollView;
    }

    protected void InitTraps(List<string> traps, StoreItemIcon[] trapContainer, GameObject trapBlock) {
		if (traps == null || traps.Count == 0) {
			trapBlock.SetActive(false);
			return;
		}
		trapBlock.SetActive(true);
		// Icons are filled only up to the number of slots, so extra trap ids are dropped. Ids with
		// no store item leave their slot untouched.
		for (int i = 0; i < traps.Count && i < trapContainer.Length; ++i) {
			var trapModel = Env.play.rules.GetStoreItemOf(traps[i]);
			if (trapModel != null) {
				UIUtil.InitItemIconWithStoreItem(trapContainer[i], trapModel);
			}
        }
    }

	public void SetPlateTappedAction(System.Action tapAction)
	{
		_onTappedAction = tapAction;
	}
	
    public void OnPlateTapped()
    {
		LangUtils.InvokeEvent(_onTappedAction);
    }

    public string GetPlayerId() {
        return _playerId;
    }

    public string GetPlayerName() {
        return _playerName;
    }
}

}

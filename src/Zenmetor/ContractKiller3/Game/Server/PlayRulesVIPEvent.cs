/*
 * Chooses, starts and tracks VIP events for a PlayRules instance. The running event is whichever
 * watchdog item first resolves to a VIPEventRef. Autorun events are picked by mission, scheduled
 * ones by date window and required mission; both pass through TryRunVIPEvent, which may replace
 * the running event. Hard currency spent during the event is accumulated in player data, and
 * reward goals crossed by a spend are queued as pending rewards until claimed.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
  public static class PlayRulesVIPEvent
  {
    public static VIPEventRef GetCurrentVIPEvent( PlayRules rules )
    {
      VIPEventRef vipEvent = null;
      // Scans watchdog items in order and stops at the first that is a VIP event, so later VIP
      // entries are ignored.
      foreach( var item in rules.gameState.WatchdogItems )
      {
        EntityRef reference = rules.reference.Find<EntityRef>( item.Id );
        if( reference is VIPEventRef )
        {
          vipEvent = reference as VIPEventRef;
          break;
        }
      }
      return vipEvent;
    }

    public static void CheckForVIPEventsForMission( PlayRules rules, MissionRef mission, DateTime now )
    {
      VIPEventRef curVIPEvent = null;
      foreach( var vipEvent in rules.reference.GetAll<VIPEventRef>() )
      {
        if( !vipEvent.autorun || vipEvent.available_after_mission != mission.id )
        {
          continue;
        }

        // The skip needs a strictly higher current priority, so on a tie the later event wins:
        // priorities 2, 5, 5 pick the third.
        if( curVIPEvent != null && curVIPEvent.priority > vipEvent.priority )
        {
          continue;
        }

        curVIPEvent = vipEvent;
      }

      TryRunVIPEvent( rules, curVIPEvent, now );
    }

    public static void RefreshVIPEvent( PlayRules rules )
    {
      DateTime now = Env.serverTime.UtcNow;
      VIPEventRef curVIPEvent = null;
      foreach( var vipEvent in rules.reference.GetAll<VIPEventRef>() )
      {
        if( vipEvent.autorun )
        {
          continue;
        }

        // Inclusive window: an event beginning at 10:00 lasting 2 hours qualifies from 10:00
        // through 12:00.
        if( vipEvent.begin_date_utc > now || now > vipEvent.begin_date_utc.AddHours( vipEvent.duration_hours ) )
        {
          continue;
        }

        string reqMissionId = vipEvent.available_after_mission;
        if( !string.IsNullOrEmpty( reqMissionId ) && !rules.IsMissionCompleted( reqMissionId ) )
        {
          continue;
        }

        if( curVIPEvent != null && curVIPEvent.priority > vipEvent.priority )
        {
          continue;
        }

        curVIPEvent = vipEvent;
      }

      TryRunVIPEvent( rules, curVIPEvent, now );

      // Analytics name is cleared only when, after the run attempt, no VIP event is running.
      if( GetCurrentVIPEvent( rules ) == null )
      {
        Analytics.Calculator.SetVIPEventName( null );
      }
    }

    public static void UpdateVIPEventState( PlayRules rules, long hcSpent )
    {
      VIPEventRef curVIPEvent = rules.RefreshAndGetCurrentVIPEvent();
      if( curVIPEvent != null )
      {
        long oldHCSpent = rules.gameState.PlayerData.CurrentVIPEventHCSpent64;
        rules.gameState.PlayerData.CurrentVIPEventHCSpent64 += hcSpent;
        long currHCSpent = rules.gameState.PlayerData.CurrentVIPEventHCSpent64;
        foreach( VIPEventRewardRef reward in curVIPEvent.rewards )
        {
          // A reward is queued only when this spend crosses its goal: old 90 plus 20 gives 110, so
          // goal 100 is queued, 50 was already passed and 150 isn't reached.
          if( oldHCSpent < reward.hc_goal && reward.hc_goal <= currHCSpent )
          {
            rules.gameState.PlayerData.PendingVIPEventRewards.Add( (string)reward.id );
          }
        }
      }
    }

    public static bool CheckAndGiveReward( PlayRules rules, string rewardId )
    {
      if( rules.gameState.PlayerData.PendingVIPEventRewards.Contains( rewardId ) )
      {
        // Removing before giving means each pending entry pays out once; a second call with the
        // same id returns false.
        rules.gameState.PlayerData.PendingVIPEventRewards.Remove( rewardId );
        rules.GiveVIPEventReward( rewardId );
        return true;
      }

      return false;
    }
    
    public static void GiveReward( PlayRules rules, VIPEventRewardRef reward )
    {
      if ( reward != null )
      {
        rules.GiveReward( reward, Env.serverTime.UtcNow, EventSource.VIP );
      }
    }

    private static void TryRunVIPEvent( PlayRules rules, VIPEventRef vipEvent, DateTime now )
    {
      if ( vipEvent == null )
      {
        return;
      }

      var prevEvent = GetCurrentVIPEvent( rules );
      // && binds tighter than ||, so a running event is replaced only by a strictly higher
      // priority event and only while its spent hard currency is still zero.
      if ( prevEvent == null || prevEvent.priority < vipEvent.priority && rules.gameState.PlayerData.CurrentVIPEventHCSpent64 == 0 )
      {
        if ( prevEvent != null )
        {
          rules.RemoveWatchdogItems( prevEvent.id );
        }

        // Autorun events last duration_hours from now; scheduled ones expire duration_hours after
        // their fixed begin date.
        DateTime start = vipEvent.autorun ? now : vipEvent.begin_date_utc;
        rules.AddWatchdogItem( vipEvent.id, start.AddHours( vipEvent.duration_hours ) );
        // Spending restarts at zero for the new event, so reward thresholds are counted afresh.
        rules.gameState.PlayerData.CurrentVIPEventHCSpent64 = 0;
        Analytics.Calculator.SetVIPEventName( vipEvent.id );
      }
    }
  }
}

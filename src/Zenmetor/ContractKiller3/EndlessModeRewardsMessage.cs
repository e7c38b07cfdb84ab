/*
 * Shows, in endless mode, up to three dropped reward items and a localized points line whenever a
 * reward message arrives, then hides itself again. Awake builds the plate pool and subscribes, and
 * Start chains OnShowComplete to the longest show animation. A reward that arrives while the
 * animation plays waits in _reward and is shown from OnShowComplete, so only the latest pending
 * reward is kept.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.UIAnimation;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.HUD;
using Zenmetor.ContractKiller3.EndlessMode;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
  /// <summary>
  /// Displays score and items rewards once on endless mode per floor clean.
  /// </summary>
  public class EndlessModeRewardsMessage : MonoBehaviour, RewardReceivedMessage.ISubscriber, Message.ISubscriber
  {
    /// <summary>
    /// Size of the plate pool; a drop with more items shows only its first three.
    /// </summary>
    const int MAX_REWARDS = 3;

    public UIGrid grid;
    public UIAnimationAutoPlay showAnimation;
    public LabelLocalization message;

    ScoreRewardRef _reward;
    List<EndlessModeRewardPlate> _plates;

    void Awake ()
    {
      // A null mission is treated as endless, so the panel survives when no mission is set.
      if(PrototypeGame.Mission != null && !PrototypeGame.Mission.IsEndless) {
        Destroy (gameObject);
        return;
      }
      CreatePlates ();
      GameMessenger.Get<RewardReceivedMessage>().Subscribe(this);
      gameObject.SetActive (false);
    }

    void Start()
    {
      showAnimation.collectedAnimations.GetLongest ().onComplete += OnShowComplete;
    }

    void OnDestroy()
    {
      GameMessenger.Get<RewardReceivedMessage>().Unsubscribe(this);
    }

    public void OnRewardReceived (ScoreRewardRef reward)
    {
      _reward = reward;
      Show ();
    }

    public void OnShowComplete ()
    {
      if (_reward != null)
        Show ();
      else gameObject.SetActive (false);
    }

    void CreatePlates ()
    {
      if (_plates != null)
        return;
      _plates = new List<EndlessModeRewardPlate>(MAX_REWARDS);
      var gridTr = grid.transform;
      for (int i = 0; i < MAX_REWARDS; i++) {
        _plates.Add(EndlessModeRewardPlate.Create());
        Utils.PlaceUnderAndApplyLayer (_plates[i].gameObject, gridTr);
      }
    }

    void Show ()
    {
      // Returning here leaves _reward set, which is what lets OnShowComplete replay it after the
      // current animation.
      if (showAnimation.IsPlaying ())
        return;
      gameObject.SetActive (true);
      var items = Env.play.rules.GenerateDrop(_reward.drop_group);
      for (int i = 0; i < MAX_REWARDS; i++) {
        if (i >= items.Count)
          _plates[i].gameObject.SetActive (false);
        else {
          _plates[i].gameObject.SetActive (true);
          _plates[i].Init(items[i]);
        }
      }
      grid.Reposition();
      message.nonLocalizedText = Strings.GetStringFormat ("LID_POINTS_REWARD", _reward.score.ToString ("n0"));
      showAnimation.Play ();
      // Clearing marks the reward as consumed, so OnShowComplete hides the panel instead of
      // showing the same reward again.
      _reward = null;
    }
  }
}

/*
 * Shows, for the current chapter, how much intel has been collected and the state of the chapter's
 * boss, using sprites chosen for the chapter mode. Init collects the chapter's missions from
 * reference data, fills the intel bars, and picks one of four State values from whether the boss
 * is found, available or killed. It then swaps the visible groups, applies mode sprites, and calls
 * Show. Show and Hide slide the plate between its stored local position and a point 600 units to
 * the left. TryPlayAnimation flies an intel sprite from the completed mission's node to the first
 * dim bar and re-runs Init afterwards; IsAnimating reports whether that sequence is still playing.
 */
using System;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using static Zenmetor.UIAnimation.Interpolators;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
  public class IntelPlate : MonoBehaviour
  {
    [Serializable]
    public class ModeData
    {
      public ChapterMode mode;
      public string intelSpriteName;
      public string bossNormalIcon;
      public string bossKilledIcon;
      public Vector2 intelSpriteDimentions;
      public Vector2 bossNormalIconDimentions;
      public Vector2 bossKilledIconDimentions;
    }
    
    public enum State
    {
      NotFound,
      Unavailable,
      Available,
      Killed
    }

    /// <summary>
    /// ApplyMode looks up the entry whose mode matches the chapter's mode.
    /// </summary>
    public ModeData[] modesData = new ModeData[2];
    public GameObject CollectAll;
    public LabelLocalization BossInfo;
    
    public GameObject IntelBarsContainer;
    public UISprite[] IntelBars;
    
    public UISprite BossIcon;
    public GameObject BossFoundAvailable;
    public GameObject BossFoundUnavailable;
    public GameObject BossKilled;
    
    public GameObject AnimatedIntel;

    private ChapterRef _chapter;
    private UIAnimationList _animations = new UIAnimationList(16);
    private MissionRef _lastCompletedMission;
    /// <summary>
    /// Starts true, so the Show call at the end of Init does nothing until Hide has run; the plate
    /// first appears at its placed position without sliding.
    /// </summary>
    private bool _isShown = true;
    private UISprite _animatedIntelSprite;

    /// <summary>
    /// Captured in Awake; it is both the destination of Show and the base of offScreenPos.
    /// </summary>
    private Vector3 _localPos;
    
    void Awake()
    {
      _localPos = transform.localPosition;
      _animatedIntelSprite = AnimatedIntel.GetComponent<UISprite>();
    }
    
    private Vector3 offScreenPos
    {
      get
      {
        return _localPos + new Vector3(-600f, 0f, 0f);
      }
    }
    
    public void Init(ChapterRef currentChapter, MissionRef lastCompletedMission)
    {  
      _chapter = currentChapter;
      ChapterMode mode = _chapter.elite ? ChapterMode.Elite : ChapterMode.Normal;
      _lastCompletedMission = lastCompletedMission;
      
      var missions = Env.play.reference.GetAll<MissionRef>().Where(m => m.chapter_ref == currentChapter);
      // First throws if the chapter has no boss mission.
      var bossMission = missions.First(m => m.mission_type == MissionType.boss);
      
      int intelTotal = missions.Sum(m => m.intel);
      // Only missions that carry intel and count as completed add to the lit total. The second
      // argument is true whenever a last completed mission was passed in.
      int intelNow = missions.Where(m => m.intel > 0 && Env.play.rules.IsMissionCompleted(m.id, !(lastCompletedMission == null))).Sum(m => m.intel);
      SetupIntelBar(intelNow, intelTotal);
      
      bool bossFound = Env.play.IsMissionShown(bossMission.id, !(lastCompletedMission == null));
      bool available = Env.play.rules.IsMissionRequirementsMet(bossMission.id, Env.serverTime.UtcNow);
      bool bossKilled = Env.play.rules.IsMissionCompleted(bossMission.id, !(lastCompletedMission == null));
      
      // Every group is hidden first, so each branch below only turns on what its state needs.
      IntelBarsContainer.SetActive(false);
      CollectAll.SetActive(false);
      BossFoundAvailable.SetActive(false);
      BossFoundUnavailable.SetActive(false);
      BossKilled.SetActive(false);
            
      string intelInfo = string.Empty;
      State newState = State.NotFound;
      // Killed takes priority. A boss that is found and meets its requirements is Available. A
      // found boss that does not meet them is Unavailable, and a boss not yet found is NotFound
      // with CollectAll shown.
      if (bossKilled)
      {
        BossKilled.SetActive(true);
        intelInfo = Strings.GetString("LID_BOSS_KILLED");
        newState = State.Killed;
      }
      else if (bossFound && available)
      {
        BossFoundAvailable.SetActive(true);
        IntelBarsContainer.SetActive(true);
        intelInfo = Strings.GetString("LID_BOSS_FOUND");
        newState = State.Available;
      }
      else
      {
        CollectAll.SetActive(!bossFound);
        BossFoundUnavailable.SetActive(bossFound);
        IntelBarsContainer.SetActive(true);
        intelInfo = bossFound ? Strings.GetString("LID_BOSS_FOUND") : string.Empty;
        newState = bossFound ? State.Unavailable : State.NotFound;
      }
      
      // The text animation runs only when the text changes, so a refresh with the same state does
      // not replay it.
      if (BossInfo.nonLocalizedText != intelInfo)
      {
        UIAnimationPresets.SetTextAndAnimate(BossInfo, intelInfo, 0.3f, 0.1f, 0.5f);
      }

      ApplyMode(mode, newState);
      
      Show();
    }
    
    public void Show()
    {
      Show(0);
    }
    
    public void Show(float delay)
    {
      if (_isShown)
        return;
      gameObject.SetActive(true);
      
      NGUITools.AddMissingComponent<UIAnimationMoveAbsolute>(gameObject).Setup(offScreenPos, _localPos, delay, 0.5f, EasingType.CircularOut).ForcePlay(null);
      
      _isShown = true;
    }
    
    public void Hide()
    {
      if (!_isShown)
        return;
      
      // The object is deactivated only after the slide-out finishes. _isShown flips at once, so a
      // Show during the slide starts the way back in.
      NGUITools.AddMissingComponent<UIAnimationMoveAbsolute>(gameObject).Setup(_localPos, offScreenPos, 0f, 0.5f, EasingType.CircularOut).ForcePlay(() => {
        gameObject.SetActive(false);
      });
      
      _isShown = false;
    }
    
    public void TryPlayAnimation(MissionNodePlate completedMissionNode)
    {
      // Clearing first means IsAnimating reflects only the sequence started by this call.
      _animations.Clear();
      
      if (_lastCompletedMission != null && _lastCompletedMission.chapter_ref == _chapter)
      {
        if (_lastCompletedMission.intel > 0)
        {
          UIWidget animationTarget = null;
          
          // The first bar with alpha below 1 is the first one dimmed by SetupIntelBar, so the
          // flying sprite lands on the next empty slot.
          foreach (var bar in IntelBars)
          {
            if (bar.alpha < 1f)
            {
              animationTarget = bar;
              break;
            }
          }
          
          if (animationTarget != null)
          {
            AnimatedIntel.SetActive(true);
            // Converts the node's world position into the local space of AnimatedIntel's parent,
            // so the move starts exactly on the node.
            Vector3 startPosition = AnimatedIntel.transform.parent.InverseTransformPoint(completedMissionNode.transform.position);
            
            // Timeline: scale 1 to 3 over 0.8 s; from 1.3 s, scale back to 1 over 1.3 s while
            // moving to the bar; from 2.6 s, when the move ends, a looping 1 to 1.2 pulse.
            _animations.Add(
              AnimatedIntel.AddComponent<UIAnimationScaleAbsolute>().Setup(1f, 3f, 0f, 0.8f, EasingType.CircularOut).Play());

            _animations.Add(
              AnimatedIntel.AddComponent<UIAnimationScaleAbsolute>().Setup(3f, 1f, 0f, 1.3f, EasingType.ExponentialOut).SetDelayBeforeStart(1.3f).Play());
              
            _animations.Add(
              NGUITools.AddMissingComponent<UIAnimationMoveAbsolute>(AnimatedIntel).Setup(startPosition, animationTarget.transform.localPosition, 1.3f, 1.3f, EasingType.ExponentialOut).Play());

            _animations.Add(
              AnimatedIntel.AddComponent<UIAnimationScaleAbsolute>().Setup(1f, 1.2f, 0f, 0.5f, EasingType.CircularIn).SetLoopParameters(true, false).SetDelayBeforeStart(2.6f).Play());
            
            // Runs when the longest of the collected animations finishes.
            _animations.GetLongest().onFinish = () => {
              AnimatedIntel.SetActive(false);
              // Passing null refreshes the plate with the new totals and also clears
              // _lastCompletedMission, so a later TryPlayAnimation call will not replay this
              // sequence.
              Init(_chapter, null);
              
              // Whichever boss group Init left visible pops in, scaling from 2 to 1 while fading
              // from 0 to 1.
              var boss = BossFoundAvailable.activeSelf ? (BossFoundAvailable) : ( BossFoundUnavailable.activeSelf ? BossFoundUnavailable : null);
              if (boss != null)
              {
                NGUITools.AddMissingComponent<UIAnimationScaleAbsolute>(boss).Setup(2f, 1f, 0f, 0.5f, EasingType.CircularOut).Play();
                NGUITools.AddMissingComponent<UIAnimationAlpha>(boss).Setup(0f, 1f, 0f, 0.5f, EasingType.Linear).Play();
              }
            };
          }
        }
        else if (_lastCompletedMission.mission_type == MissionType.boss)
        {
          // A boss mission without intel needs no flight; the plate is only refreshed.
          Init(_chapter, null);
        }
      }
    }
    
    public bool IsAnimating()
    {
      return _animations.IsPlaying();
    }
    
    private void ApplyMode(ChapterMode mode, State state)
    {
      ModeData data = modesData.FirstOrDefault(md => md.mode == mode);
      
      for (int i = 0; i < IntelBars.Length; ++i)
      {
        IntelBars[i].spriteName = data.intelSpriteName;
        IntelBars[i].width = (int)data.intelSpriteDimentions.x;
        IntelBars[i].height = (int)data.intelSpriteDimentions.y;
      }
      
      _animatedIntelSprite.spriteName = data.intelSpriteName;
      _animatedIntelSprite.width = (int)data.intelSpriteDimentions.x;
      _animatedIntelSprite.height = (int)data.intelSpriteDimentions.y;
      
      // NotFound only hides the icon, and the switch below has no case for it, so the sprite is
      // left as it was.
      BossIcon.enabled = state != State.NotFound;
      switch (state)
      {
        case State.Unavailable:
          BossIcon.spriteName = data.bossNormalIcon;
          BossIcon.width = (int)data.bossNormalIconDimentions.x;
          BossIcon.height = (int)data.bossNormalIconDimentions.y;
          break;
          
        case State.Available:
          BossIcon.spriteName = data.bossNormalIcon;
          BossIcon.width = (int)data.bossNormalIconDimentions.x;
          BossIcon.height = (int)data.bossNormalIconDimentions.y;
          break;
          
        case State.Killed:
          BossIcon.spriteName = data.bossKilledIcon;
          BossIcon.width = (int)data.bossKilledIconDimentions.x;
          BossIcon.height = (int)data.bossKilledIconDimentions.y;
          break;
      }
    }

    private void SetupIntelBar(int now, int total)
    {
      foreach (var intelBar in IntelBars)
      {
        // Both counters drop once per bar. Example: now 2 and total 4 with five bars gives bars 0
        // and 1 at alpha 1, bars 2 and 3 dimmed to 0.3, and bar 4 hidden.
        intelBar.alpha = now > 0 ? 1f : 0.3f;
        intelBar.gameObject.SetActive(total > 0);
        --now;
        --total;
      }
    }
  }
}

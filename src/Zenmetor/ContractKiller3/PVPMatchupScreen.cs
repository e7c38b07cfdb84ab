/*
 * Shows a PVP matchup: the player's stats on one side and an opponent from a find-opponent
 * response on the other, with enemy widgets tinted by how the enemy's power compares to the
 * player's selected weapon. OnActivate reads the lock duration and the power-difference thresholds
 * and colors from reference data, then fills the player panel. Setup must follow with a response;
 * it fills the opponent, reward and attack panels and starts the lock timer, which Update counts
 * down until it returns to the previous screen. OnFindNext requests a new opponent and feeds it
 * back through Setup. Attack checks energy, plays the start-fight animations and launches either a
 * walled-garden bot mission or a duel.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.StringInterning;
using Zenmetor.UIAnimation;
using NGUIControlsLibrary;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
  public class PVPMatchupScreen : BaseScreen
  {
    public LabelLocalization RangeTitle;
    public GameObject ShortRangeIcon;
    public GameObject LongRangeIcon;
    public WidgetsCenterer RangeTitleCenterer;
    public LabelLocalization RewardValue;
    public LabelLocalization PlayerName;
    public LabelLocalization PlayerLevel;
    public LabelLocalization PlayerVictoryPointsValue;
    public LabelLocalization PlayerAttackPower;
    public LabelLocalization PlayerTechPower;
    public LabelLocalization PlayerTechPowerTitle;
    public ItemStarsPlate PlayerStarsPlate;
    public Transform playerMMIconParent;
    public Transform FindNewTargetButton;
    public LabelLocalization EnemyName;
    public LabelLocalization EnemyLevel;
    public LabelLocalization EnemyVictoryPointsValue;
    public LabelLocalization EnemyAttackPower;
    public LabelLocalization EnemyAttackPowerTitle;
    public LabelLocalization EnemyTechPower;
    public LabelLocalization EnemyTechPowerTitle;
    public ItemStarsPlate EnemyStarsPlate;
    public Transform enemyMMIconParent;
    /// <summary>
    /// When this array is non-empty, it receives the difficulty color instead of PowerBorder and
    /// the three enemy labels.
    /// </summary>
    public UIWidget[] EnemyColoredObjects = new UIWidget[0];
    public UISprite PowerBorder;
    public GameObject BannedPlayerInfo;
    public GameObject AttackButton;
    public LabelLocalization AttackButtonLabel;
    public LabelLocalization AttackButtonText;
    public GameObject AttackWithPrice;
    public GameObject AttackWithoutPrice;
    public UIAnimationAutoPlay NewTargetAnimations;
    public UIAnimationAutoPlay StartFightAnimations;
    public GameObject TimerBlock;
    public LabelLocalization TimerLabel;
    public GameObject Blocker;
    /// <summary>
    /// When true, every Setup plays the new-target animation, not only the Setups that follow
    /// OnFindNext.
    /// </summary>
    public bool AnimateNewTargetOnInit = true;

    public GameObject MyDronePanel;
    public LabelLocalization MyDronePower;
    public GameObject DronePanel;
    public LabelLocalization DronePower;

    /// <summary>
    /// Latest opponent response; GoToPvPOpponent and GoToPvPBot build the mission from it, so Setup
    /// must have run before an attack.
    /// </summary>
    Cmd_findOpponent.Response _response;
    string _spawnedPlayerSkin = string.Empty;
    string _spawnedEnemySkin = string.Empty;
    float _menuLockDuration;
    /// <summary>
    /// Holds an absolute deadline in Env.realTime.SinceStartup seconds rather than a remaining
    /// duration. Any value of zero or less, here -1, hides TimerBlock and turns off the expiry
    /// check.
    /// </summary>
    float _screenValidLeftTime;
    string _currency;
    int _price;
    /// <summary>
    /// A non-empty value marks the matchup as a revenge (see IsRevenge).
    /// </summary>
    string _mailId;

    /// <summary>
    /// Runs only on an attack that passes the energy check, and is then cleared, so it fires at
    /// most once per assignment.
    /// </summary>
    public Action OneTimeAttackHandler;
    /// <summary>
    /// Thresholds in percent. SetupOpponentPanel picks _powerDiffColors at one past the last
    /// threshold that the enemy/player power ratio exceeds. With one more color than there are
    /// thresholds, that index stays in range.
    /// </summary>
    List<float> _powerDiffPercents;
    List<string> _powerDiffColors;

    StoreBuyButton _findNewTargetButton;
    /// <summary>
    /// Set from OnActivate until Setup finishes, during a find request, and after an attack starts;
    /// OnFindNext and Attack return at once while it is set.
    /// </summary>
    bool _allButtonsBlocked;
    /// <summary>
    /// Set by OnFindNext, so every later Setup plays the new-target animation.
    /// </summary>
    bool _shouldPlayNextTargetAnimations;

    public override string TopPanelTitle { get { return "LID_PVP_MATCHUP_SCREEN_TITLE"; } }
    public override BottomBoard.Category BottomBoardCategory { get { return BottomBoard.Category.None; } }
    public override bool IsCached() { return true; }

    protected override void OnActivate()
    {
      // Buttons stay blocked until Setup provides a response. The reference lists read here are
      // used by SetupOpponentPanel, so activation has to come before Setup.
      _allButtonsBlocked = true;
      _menuLockDuration = RefUtils.GetFloat(Env.play.reference, "attack_lock_duration_menu");
      _powerDiffPercents = RefUtils.GetListOfFloat(Env.play.reference, "pvp_matchup_power_diff_percents");
      _powerDiffColors = RefUtils.GetListOfString(Env.play.reference, "pvp_matchup_power_diff_colors");
      SetupPlayerPanel();
    }

    public void Setup(Cmd_findOpponent.Response response, string mailId = null)
    {
      // Setup runs again for each newly found opponent, so the previous buy button is destroyed
      // before a new one is built with the current currency and price.
      if (_findNewTargetButton != null)
      {
        Destroy(_findNewTargetButton.gameObject);
      }
      _currency = Env.play.rules.GetPvpFindCurrency();
      _price = Env.play.rules.GetPvpFindPrice();
      // The buy callback ignores its currency and price arguments; OnFindNext asks
      // TryToFindOpponent for them again.
      _findNewTargetButton = StoreBuyButton.CreateButtonWithCaption(
        Strings.GetString("LID_FIND_NEW_TARGET"), FindNewTargetButton,
        _currency, _price,
        onBuyWithCurrency: (c, p) => OnFindNext());

      _mailId = mailId;

      _response = response;

      // The default skin is written back into the response, so the panel and the later mission use
      // the same skin.
      if (_response.opponentStats.opponentSkin == null)
      {
        _response.opponentStats.opponentSkin = RefUtils.GetString(Env.play.reference, "default_player_body_skin_id");
      }

      SetupAttackButton(_response.banned);

      // Without duel data, an empty room set id is passed to the reference lookup.
      SetupOpponentPanel(_response.opponentStats, _response.duelData == null ? string.Empty : _response.duelData.opponentRoomSetId);

      DuelResultData resultSelf = _response.duelData == null ? null : _response.duelData.resultSelf;

      // Reward is the vault win reward plus the supply win reward, e.g. 300 + 200 shows 500. It is
      // 0 when there is no duel data.
      SetupRewardPanel(resultSelf == null ? 0 : resultSelf.tcVaultRewardWin + resultSelf.tcSupplyRewardWin);

      if (_shouldPlayNextTargetAnimations || AnimateNewTargetOnInit)
      {
        NewTargetAnimations.Play();
      }

      // Walled-garden bots and revenge matches have a fixed opponent, so the find-new-target
      // button is hidden.
      if (Env.play.rules.GetCurrentWalledGardenBot() != null || IsRevenge())
      {
        _findNewTargetButton.gameObject.SetActive(false);
      }
      else
      {
        _findNewTargetButton.gameObject.SetActive(true);
      }

      UpdateScreenValidTime();

      _allButtonsBlocked = false;
    }

    void Awake()
    {
      TutorialHUD.gameObject.SetActive(true);
      Blocker.gameObject.SetActive(false);
    }
    void Start()
    {
      NewTargetAnimations.collectedAnimations.ForEach((a) => a.SetSkipFrame(2));
    }

    void Update()
    {
      // The timer block is visible only while a deadline is set.
      TimerBlock.SetActive(_screenValidLeftTime > 0);

      // Seconds left, rounded: a deadline of 130.4 at time 100 shows 30. The label is updated even
      // while hidden.
      TimerLabel.nonLocalizedText = Mathf.RoundToInt(_screenValidLeftTime - Env.realTime.SinceStartup).ToString();

      // The expiry check waits while any dialog is open, so the expiry dialog appears only after
      // the others close.
      if (_screenValidLeftTime > 0 && !Singleton.Instance.AreAnyDialogs())
      {
        if (_screenValidLeftTime <= Env.realTime.SinceStartup)
        {
          // Clearing the deadline first means the expiry dialog is created once and the timer
          // hides on the next frame.
          _screenValidLeftTime = -1;
          StandardDialog.CreateOK(Strings.GetString("LID_LOCK_EXPIRED_TITLE"),
                                  Strings.GetString("LID_LOCK_EXPIRED_MESSAGE"),
                                  ScreensManager.Instance.GoBack);
        }
      }
    }

    public void OnFindNext()
    {
      if (_allButtonsBlocked)
      {
        return;
      }
      _allButtonsBlocked = true;
      // Ensures the Setup that receives the new opponent plays the new-target animation even when
      // AnimateNewTargetOnInit is off.
      _shouldPlayNextTargetAnimations = true;

      Env.gameAnalytics.PROG__MATCH_MAKING(false);

      // The auto resolver stays off for the whole request and is switched back on in both the
      // found and the cannot-pay callbacks.
      Env.netflow.DisableAutoResolver();
      DialogWait.ShowModal();
      // The first callback receives the currency, price and conversion flag to pay with. The
      // second runs when the search cannot be paid for.
      Env.play.TryToFindOpponent((currency, price, withConversion) =>
      {
        Env.play.FindOpponent(null,
          currency,
          price,
          withConversion,
          (response) =>
          {
            // OnOpponentFound goes through Setup, which clears _allButtonsBlocked. On the
            // not-found path the flag stays set while the dialog leads back.
            OnOpponentFound(response);
            DialogWait.HideModal();
            Env.netflow.EnableAutoResolver();
          });
      },
      () =>
      {
        DialogWait.HideModal();
        Env.netflow.EnableAutoResolver();
        Env.gameAnalytics.PROG__MATCH_MAKING_FAIL(Analytics.Calculator.FindOpponentFailReason.NOT_ENOUGH_MONEY);
        _allButtonsBlocked = false;
        return;
      });
    }

    public void OnAttack()
    {
      Attack(allIn: false);
    }

    public void OnAllIn()
    {
      Attack(allIn: true);
    }

    void OnOpponentFound(Cmd_findOpponent.Response response)
    {
      // A response with no opponent stats means no opponent was found.
      if (response.opponentStats == null)
      {
        Env.gameAnalytics.PROG__MATCH_MAKING_FAIL(Analytics.Calculator.FindOpponentFailReason.NOT_FOUND);
        ShowNotFoundDialog();
      }
      else
      {
        Setup(response);
        UpdateScreenValidTime();
      }
    }

    void UpdateScreenValidTime()
    {
      // Example: at time 50 with a lock duration of 60, the deadline is 110.
      _screenValidLeftTime = Env.realTime.SinceStartup + _menuLockDuration;
      // Tutorial and revenge matchups get no timer.
      if (TutorialProps.InProgress || IsRevenge())
      {
        _screenValidLeftTime = -1;
      }
    }

    bool IsRevenge()
    {
      return !string.IsNullOrEmpty(_mailId);
    }

    private void Attack(bool allIn)
    {
      if (_allButtonsBlocked)
      {
        return;
      }

      // An all-in attack needs the maximum energy; a normal attack needs one unit.
      if (!Env.play.rules.CanConsumeEnergy(allIn ? Env.play.rules.GetMaxEnergy() : 1))
      {
        Env.gameAnalytics.PROG__MATCH_MAKING_FAIL(Analytics.Calculator.FindOpponentFailReason.NO_ENERGY);
        EnergyDialog.Create();
        return;
      }

      // Stops the timer so the lock cannot expire while the fight is starting.
      _screenValidLeftTime = -1;
      _allButtonsBlocked = true;

      if (OneTimeAttackHandler != null)
      {
        OneTimeAttackHandler();
        OneTimeAttackHandler = null;
      }

      ScreensManager.StartFrom<PVPLandingScreen>();
      Env.netflow.DisableAutoResolver();
      DialogWait.ShowModal();

      // A walled-garden bot fight starts locally without a server duel, so the wait dialog closes
      // at once.
      if (Env.play.rules.GetCurrentWalledGardenBot() != null)
      {
        DialogWait.HideModal();
        StartCoroutine(StartFightCorutine(GoToPvPBot));
        return;
      }

      // A duel against a real opponent starts only after the server callback.
      Env.play.StartDuel(_mailId, allIn, () =>
      {
        DialogWait.HideModal();
        StartCoroutine(StartFightCorutine(GoToPvPOpponent));
      });
    }

    static bool FreeAttack()
    {
      return TutorialProps.PVPIsFree;
    }

    void SetBannedObjects(bool banned)
    {
      BannedPlayerInfo.SetActive(banned);
      AttackButton.SetActive(!banned);
    }

    /// <summary>
    /// A banned opponent shows the banned info instead of the attack button. Otherwise the free or
    /// priced variant is chosen, and the label reads revenge or attack.
    /// </summary>
    void SetupAttackButton(bool banned)
    {
      SetBannedObjects(banned);
      if (!banned)
      {
        if (FreeAttack())
        {
          AttackWithPrice.SetActive(false);
          AttackWithoutPrice.SetActive(true);
        }
        else
        {
          AttackWithPrice.SetActive(true);
          AttackWithoutPrice.SetActive(false);
          // This price matches the single energy unit that a normal attack checks for.
          AttackButtonLabel.nonLocalizedText = "1";
        }
        AttackButtonText.nonLocalizedText = IsRevenge() ? Strings.GetString("LID_REVENGE") : Strings.GetString("LID_ATTACK");
      }
    }

    /// <summary>
    /// An active Blocker means a fight start is already running, so a second call ends at once.
    /// Otherwise it blocks input, turns off caching, and waits frame by frame for the start-fight
    /// animations before running startAction.
    /// </summary>
    IEnumerator StartFightCorutine(Action startAction)
    {
      if (Blocker.activeSelf) yield break;
      Blocker.SetActive(true);
      DisableCaching();
      StartFightAnimations.Play();
      while (StartFightAnimations.IsPlaying())
      {
        yield return new WaitForEndOfFrame();
      }
      startAction();
      yield return null;
    }

    void ShowNotFoundDialog()
    {
      StandardDialog.CreateOK(Strings.GetString("LID_CANNOT_FIND_OPPONENT_TITLE"),
                              Strings.GetString("LID_CANNOT_FIND_OPPONENT_MESSAGE"),
                              ScreensManager.Instance.GoBack);
    }

    /// <summary>
    /// Builds the base from legacy stats when the opponent has no upgrade list, and from upgrade
    /// refs otherwise.
    /// </summary>
    void GoToPvPOpponent()
    {
      BaseDescriptorPVP baseDescriptor = null;
      if (_response.opponentStats.baseData.Upgrades == null)
      {
        baseDescriptor = new BaseDescriptorPVP(_response.duelData == null ? string.Empty : _response.duelData.opponentRoomSetId,
          _response.opponentStats.baseData.power,
          _response.opponentStats.baseData.ai_level,
         _response.opponentStats.baseData.sentry_gun_level,
         _response.opponentStats.baseData.player_health,
         _response.opponentStats.baseData.tier);
      }
      else
      {
        var upgrades = InventoryUtils.GetUpgradesRef<BaseUpgradeRef>(Env.play.reference, _response.opponentStats.baseData.Upgrades);
        baseDescriptor = new BaseDescriptorPVP(_response.duelData == null ? string.Empty : _response.duelData.opponentRoomSetId,
          _response.opponentStats.baseData.UnitSetId,
          upgrades,
         _response.opponentStats.level);
        if (_response.opponentStats.weaponUpgrades != null)
        {
          // Weapon powers come from the refs returned by GetEquippedWeaponByType, combined with
          // the opponent's weaponUpgrades, and overwrite the powers in the response.
          var oppSniperRef = Env.play.rules.GetEquippedWeaponByType(WeaponType.Sniper);
          var oppAssaultRef = Env.play.rules.GetEquippedWeaponByType(WeaponType.Assault);
          _response.opponentStats.sniperPower = Env.play.rules.GetPowerForOpponentWeapon(oppSniperRef, _response.opponentStats.weaponUpgrades);
          _response.opponentStats.assaultPower = Env.play.rules.GetPowerForOpponentWeapon(oppAssaultRef, _response.opponentStats.weaponUpgrades);
        }
      }
      
      // The mission is stored on PrototypeGame before Start, which then launches it.
      PrototypeGame.Mission = MissionDescriptor.CreatePVP(baseDescriptor,
        _response.opponentStats.opponentSkin,
        _response.opponentStats.sniperPower,
        _response.opponentStats.assaultPower,
        _response.opponentStats.supportDrone,
        _response.opponentStats.equippedSupportDroneWeapons,
        clanMaxLvl: _response.opponentStats.clan_lvl,
        personalClanMaxLvl: _response.opponentStats.personal_contrib_lvl);
      PrototypeGame.Mission.SetRobotsData(_response.opponentStats.baseData.robots);
      Env.gameAnalytics.PROG__MISSION_STARTED__PVP(_response.opponentStats.victoryPoints);

      PrototypeGame.Start();
    }

    void GoToPvPBot()
    {
      // A walled-garden bot base gets an empty upgrade list and carries the id of the current bot.
      PrototypeGame.Mission = MissionDescriptor.CreatePVPWalledGarden(
        new BaseDescriptorPVP(_response.duelData == null ? string.Empty : _response.duelData.opponentRoomSetId, 
          _response.opponentStats.baseData.UnitSetId,
          new List<BaseUpgradeRef>(),
          _response.opponentStats.level),
        _response.opponentStats.opponentSkin,
        _response.opponentStats.sniperPower, 
        _response.opponentStats.assaultPower,
        Env.play.rules.GetCurrentWalledGardenBot().id);

      PrototypeGame.Start();
    }

    /// <summary>
    /// The skin icon is rebuilt only when the equipped skin differs from the last one spawned, so
    /// repeated activations keep the existing icon.
    /// </summary>
    void SetupPlayerPanel()
    {
      PlayerName.nonLocalizedText = Env.play.rules.gameState.nickname;
      PlayerVictoryPointsValue.nonLocalizedText = Env.play.rules.gameState.pvpWinPoints.ToString();
      var playerSkin = Env.play.reference.Get<PlayerBodySkinRef>(Env.play.rules.gameState.Inventory.GetEquippedBodySkin());

      if (!string.Equals(playerSkin.id, _spawnedPlayerSkin))
      {
        playerMMIconParent.DestroyChildren();
        if (!string.IsNullOrEmpty(playerSkin.mmIconPrefab))
        {
          var missionModeIcon = Utils.LoadAndInstantiate(playerSkin.mmIconPrefab);
          Utils.PlaceUnderAndApplyLayer(missionModeIcon, playerMMIconParent);
        }
        _spawnedPlayerSkin = playerSkin.id;
      }


      PlayerLevel.nonLocalizedText = UIUtil.ToShortString(Env.play.rules.GetPlayerLevel());
    }

    void SetupOpponentPanel(OpponentStatsPVP opponentStats, string opponentRoomSetId)
    {
      // Also stores the opponent's name in Env.staticData.
      Env.staticData.OpponentName = opponentStats.name;

      EnemyName.nonLocalizedText = opponentStats.name;
      EnemyVictoryPointsValue.nonLocalizedText = opponentStats.victoryPoints.ToString();

      var roomSet = Env.play.reference.Get<BaseRoomSetRef>(opponentRoomSetId);
      // Range comes from the first room set's type; any type other than ShortRange counts as long
      // range.
      bool shortRange = roomSet.roomSets.First().GetRoomSetType() == RoomWaveSetRef.RoomSetType.ShortRange;

      BaseDescriptorPVP baseDescriptor = null;
      if (opponentStats.baseData.Upgrades == null)
      {
        baseDescriptor = new BaseDescriptorPVP(opponentRoomSetId,
        opponentStats.baseData.power,
         opponentStats.baseData.ai_level,
        opponentStats.baseData.sentry_gun_level,
        opponentStats.baseData.player_health,
        opponentStats.baseData.tier);
      }
      else
      {
        var upgrades = InventoryUtils.GetUpgradesRef<BaseUpgradeRef>(Env.play.reference, opponentStats.baseData.Upgrades);
        baseDescriptor = new BaseDescriptorPVP(opponentRoomSetId,
          opponentStats.baseData.UnitSetId,
          upgrades,
         opponentStats.level);
      }

      // Enemy power is the bot ref's power for a walled-garden bot, the descriptor's power when
      // botData is present, and the raw base power otherwise.
      long enemyPower = 0;
      var botRef = Env.play.rules.GetCurrentWalledGardenBot();
      if (botRef != null)
      {
        enemyPower = botRef.power;
      }
      else
      {
        enemyPower = _response.botData == null ? opponentStats.baseData.power : baseDescriptor.power;
      }

      // Bots show the player's own level instead of the opponent's.
      EnemyLevel.nonLocalizedText = botRef == null && _response.botData == null 
        ? UIUtil.ToShortString(opponentStats.level) 
        : UIUtil.ToShortString(Env.play.rules.GetPlayerLevel());
      EnemyAttackPower.nonLocalizedText = UIUtil.ToShortString(enemyPower);
      // Bots always show one star.
      EnemyStarsPlate.SetCount(botRef == null ? baseDescriptor.Tier : 1);
      EnemyTechPower.nonLocalizedText = UIUtil.ToShortStringOrUncommonZero(opponentStats.techDefencePower, Strings.GetString("LID_NO_TECH_POWER"));

      SetupRangePanel(shortRange);

      // Short range compares Assault with Heavy; long range compares Sniper with Energy. The
      // launcher wins when it is equipped and at least as strong. For example, gun 800 and
      // launcher 800 pick the launcher.
      var gun = Env.play.rules.GetEquippedWeaponByType(shortRange ? WeaponType.Assault : WeaponType.Sniper);
      var launcher = Env.play.rules.GetEquippedWeaponByType(shortRange ? WeaponType.Heavy : WeaponType.Energy);
      var weaponRef = (shortRange && launcher != null && Env.play.GetPower(gun) <= Env.play.GetPower(launcher)) ||
                      (!shortRange && launcher != null && Env.play.GetPower(gun) <= Env.play.GetPower(launcher)) ? launcher : gun;

      long weaponPower = Env.play.GetPower(weaponRef);
      PlayerAttackPower.nonLocalizedText = UIUtil.ToShortString(weaponPower);
      PlayerStarsPlate.SetCount(weaponRef);

      // The same choice repeated with evolve power, made on its own, so the tech figure may come
      // from a different weapon than the attack figure.
      var gunOff = Env.play.rules.GetEquippedWeaponByType(shortRange ? WeaponType.Assault : WeaponType.Sniper);
      var launcherOff = Env.play.rules.GetEquippedWeaponByType(shortRange ? WeaponType.Heavy : WeaponType.Energy);
      var weaponRefOff = (shortRange && launcherOff != null && Env.play.GetEvolvePower(gunOff) <= Env.play.GetEvolvePower(launcherOff)) ||
                      (!shortRange && launcherOff != null && Env.play.GetEvolvePower(gunOff) <= Env.play.GetEvolvePower(launcherOff)) ? launcherOff : gunOff;

      long weaponPowerOff = Env.play.GetEvolvePower(weaponRefOff);
      PlayerTechPower.nonLocalizedText = UIUtil.ToShortStringOrUncommonZero(weaponPowerOff, Strings.GetString("LID_NO_TECH_POWER"));

      bool hasDrone = Env.play.rules.gameState.Inventory.HasAnySupportDrone();
      MyDronePanel.SetActive(hasDrone);
      if (hasDrone)
      {
        SupportDroneRef spref = Env.play.rules.GetCurrentSupportDroneRef();
        MyDronePower.nonLocalizedText = UIUtil.ToShortString(Env.play.GetShownPower(spref));
      }

      // Example: enemy 1500 against weapon 1000 gives 150.
      float hardPercent = (enemyPower * 100f) / weaponPower;

      // With thresholds [80, 120], a value of 150 gives index 1 and the third color. A value of 50
      // gives -1 and the first color.
      int index = _powerDiffPercents.FindLastIndex(p => hardPercent > p);
      string colorString = _powerDiffColors[Mathf.Clamp(index + 1, 0, _powerDiffColors.Count)];
      Color color = NGUIText.ParseColor(colorString);
      if (EnemyColoredObjects != null && EnemyColoredObjects.Length > 0)
      {
        foreach (var obj in EnemyColoredObjects)
        {
          obj.color = color;
        }
      }
      else
      {
        PowerBorder.color = color;
        EnemyName.label.color = color;
        EnemyAttackPowerTitle.label.color = color;
        EnemyAttackPower.label.color = color;
      }

      bool hasOpponentDrone = opponentStats.supportDrone != null && !string.IsNullOrEmpty(opponentStats.supportDrone.Id);
      DronePanel.SetActive(hasOpponentDrone);
      if (hasOpponentDrone)
      {
        EntityRef id = Env.play.reference.Get<EntityRef>(opponentStats.supportDrone.Id);
        SupportDroneLevelRef level = Env.play.rules.GetUpgradableLevelForXP<SupportDroneLevelRef>(id, opponentStats.supportDrone.Xp);
        long power = level.power;
        // Bot drones get a random power within ±coeff × power, clamped to the drone's powers at XP
        // 0 and at maximum XP. For example, power 1000 with coeff 0.1 gives 900 to 1100.
        if (_response.botData != null)//walled garden random power
        {
          long shuffle = (long)(Env.play.playConsts.pvpBotDroneShuffleCoeff * power);
          long min = Env.play.rules.GetUpgradableLevelForXP<SupportDroneLevelRef>(id, 0).power;
          long max = Env.play.rules.GetUpgradableLevelForXP<SupportDroneLevelRef>(id, long.MaxValue).power;
          long shuffleMin = Utils.LongMax(power - shuffle, min);
          long shuffleMax = Utils.LongMin(power + shuffle, max);
          power = Utils.LongRandom(shuffleMin, shuffleMax);
        }
        DronePower.nonLocalizedText = UIUtil.ToShortString(power);
      }

      string opponentSkinId = string.IsNullOrEmpty(opponentStats.opponentSkin) ?
        RefUtils.GetString(Env.play.reference, "default_player_body_skin_id") : 
        opponentStats.opponentSkin;

      var opponentSkinRef = Env.play.reference.Get< PlayerBodySkinRef>((InternedString)opponentSkinId);
      if (!string.Equals(opponentSkinRef.id, _spawnedEnemySkin))
      {
        enemyMMIconParent.DestroyChildren();
        // A failed icon load is logged and leaves _spawnedEnemySkin unchanged, so the next setup
        // tries again.
        try
        {
          if (!string.IsNullOrEmpty(opponentSkinRef.skinAsOpponentIconPrefab))
          {
            var mmIcon = Utils.LoadAndInstantiate(opponentSkinRef.skinAsOpponentIconPrefab);
            Utils.PlaceUnderAndApplyLayer(mmIcon, enemyMMIconParent);
          }
          _spawnedEnemySkin = opponentSkinRef.id;
        }
        catch (Exception e)
        {
          Zenmetor.Crittercism.Crittercism.LogHandledException(e);
        }
      }
    }

    void SetupRewardPanel(long currency)
    {
      RewardValue.nonLocalizedText = UIUtil.ToShortString(currency);
    }

    void SetupRangePanel(bool shortRange)
    {
      ShortRangeIcon.SetActive(shortRange);
      LongRangeIcon.SetActive(!shortRange);
      RangeTitle.nonLocalizedText = shortRange ? Strings.GetString("LID_SHORT_RANGE_ASSAULT") : Strings.GetString("LID_LONG_RANGE_ASSAULT");
      RangeTitleCenterer.Center();
    }
  }
}

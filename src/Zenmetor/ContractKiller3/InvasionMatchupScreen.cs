/*
 * Pre-attack screen for an invasion against the currently active bot. Setup reads that bot from
 * Env.play.invasion, shows either the free (energy only) or paid (energy plus event currency)
 * attack button, and fills the reward labels; OnAttack checks funds before starting the mission.
 * While the screen is open it listens for leaderboard updates and watchdog timer expiries. The
 * three _was… flags are shared with OnClosed, which cancels a pending free mission only when the
 * screen is left without an attack starting and without a funds dialog having been shown.
 */
namespace Zenmetor.ContractKiller3
{
   using Zenmetor.ContractKiller3.Model;
   using Zenmetor.Localization;
   using System;
   using UnityEngine;

   public class InvasionMatchupScreen : BaseScreen, Message.ISubscriber, MessageLeaderboardsUpdated.ISubscriber, MessageWatchdogItemExpired.ISubscriber
   {
      public override string TopPanelTitle { get { return "LID_INVASION_MATCHUP_SCREEN_TITLE"; } }
      public override BottomBoard.Category BottomBoardCategory { get { return BottomBoard.Category.None; } }

      public GameObject attackButtonSimple;
      public GameObject attackButtonComplex;
      public LabelLocalization costEnergySimple;
      public LabelLocalization costEnergyComplex;
      public LabelLocalization costEventTokens;
      public LabelLocalization generalText;
      public CurrencyIcon priceIcon;
      public CurrencyIcon rewardIconB;
      public CurrencyIcon rewardIconC;
      public LabelLocalization rewardValueA;
      public LabelLocalization rewardValueB;
      public LabelLocalization rewardValueC;

      private StandardDialog _exitConfirmDlg;
      private InvasionBotRef _ref;
      /// <summary>
      /// Set by Setup to the opposite of its free argument; it selects the paid button and the
      /// currency price check.
      /// </summary>
      private bool _isForMoney;
      /// <summary>
      /// Set when OnAttack stops at a funds or energy dialog, so that a later OnClosed keeps the
      /// free mission instead of cancelling it.
      /// </summary>
      private bool _wasNotEnoughFundsShown;
      private bool _wasAttackStarted;
      /// <summary>
      /// True only after Setup completes with a bot, and cleared when the player confirms quitting;
      /// it gates the quit confirmation dialog.
      /// </summary>
      private bool _wasSetup;

      public override void OnOpened()
      {
         base.OnOpened();

         GameMessenger.Get<MessageCurrencyMode>().Send(MessageCurrencyMode.Mode.PVPEvent);
         GameMessenger.Get<MessageWatchdogItemExpired>().Subscribe(this);
         GameMessenger.Get<MessageLeaderboardsUpdated>().Subscribe(this);
      }

      public override void OnClosed()
      {
         GameMessenger.UnsubscribeFromAll(this);
         // Free missions are cancelled only on a plain exit: a paid matchup, a funds or energy
         // dialog, or a started attack each keep them.
         if (!_isForMoney && !_wasNotEnoughFundsShown && !_wasAttackStarted)
         {
            Env.play.invasion.CancelFreeInvasionMission();
         }

         // Flags are reset so the next opening starts clean; _wasSetup is left to Setup and the
         // quit dialog.
         _wasNotEnoughFundsShown = false;
         _wasAttackStarted = false;
         base.OnClosed();
      }

      public override bool CanBeClosed(Action actionToClose)
      {
         // Paid matchups and screens whose bot is already gone close at once. Otherwise closing is
         // refused and, once Setup has run, the player is asked to confirm; OK clears _wasSetup
         // and runs actionToClose.
         if (_isForMoney) return true;
         if (Env.play.invasion.activeInvasionBotRef == null) return true;
         if (null == _exitConfirmDlg && _wasSetup)
         {
            StandardDialog.CreateOKCancel(Strings.GetString("LID_QUIT_CONFIRMATION_MESSAGE"),
               Strings.GetString("LID_INVASION_QUIT_MESSAGE"), () =>
               {
                  _exitConfirmDlg = null;
                  _wasSetup = false;
                  actionToClose();
               }, () =>
               {
                  _exitConfirmDlg = null;
               });
         }
         return false;
      }

      public void Setup(bool free)
      {
         _ref = Env.play.invasion.activeInvasionBotRef;
         // Without an active bot the screen hides itself and defers a switch to PVPLandingScreen
         // through an ActionTrigger built on ScreensManager.Instance.IsSwitchEnabled.
         if (_ref == null)
         {
            gameObject.SetActive(false);

            var action = new ActionTrigger(() => ScreensManager.Instance.IsSwitchEnabled);
            action.OnFinish += _ => { ScreensManager.Instance.SwitchTo<PVPLandingScreen>(); };
            action.Start();
            return;
         }

         _isForMoney = !free;
         _wasNotEnoughFundsShown = false;
         _wasAttackStarted = false;

         ChooseAttackButton();
         ShowReward();
         _wasSetup = true;
      }

      public void OnAttack()
      {
         // Example: a price of 50 against a balance of 30 shows NotEnoughEventPointDialog and
         // stops. The energy check below runs for free attacks as well.
         if (_isForMoney)
         {
            string currencyId = Env.play.invasion.GetInvasionMissionStartCurrency(_ref);
            long amount = Env.play.rules.GetCurrencyRules().GetCurrencyAmount(currencyId);
            long price = Env.play.invasion.GetInvasionMissionStartPrice(_ref);
            if (price > amount)
            {
               _wasNotEnoughFundsShown = true;
               NotEnoughEventPointDialog.Create(_ref);
               return;
            }
         }
         if (!Env.play.rules.CanConsumeEnergy(_ref.energy_cost))
         {
            _wasNotEnoughFundsShown = true;
            EnergyDialog.Create();
            return;
         }

         // The bot can disappear while the screen is open (OnLeaderboardsUpdated checks the same
         // thing), so it is rechecked just before starting.
         if (Env.play.invasion.activeInvasionBotRef == null)
         {
            ScreensManager.Instance.GoBack();
            return;
         }

         // Set before the screen switch so that OnClosed, if it runs during the switch, does not
         // cancel the free mission.
         _wasAttackStarted = true;
         ScreensManager.StartFrom<PVPLandingScreen>();
         Env.play.invasion.StartInvasionMission(_isForMoney);
      }

      private void ChooseAttackButton()
      {
         // Exactly one of the two attack buttons is active, and only the labels of the visible one
         // are filled.
         attackButtonSimple.SetActive(!_isForMoney);
         attackButtonComplex.SetActive(_isForMoney);
         if (_isForMoney)
         {
            costEnergyComplex.nonLocalizedText = _ref.energy_cost.ToString();
            priceIcon.Init(Env.play.invasion.GetInvasionMissionStartCurrency(_ref));
            costEventTokens.nonLocalizedText = Env.play.invasion.GetInvasionMissionStartPrice(_ref).ToString();
         }
         else
         {
            costEnergySimple.nonLocalizedText = _ref.energy_cost.ToString();
         }
      }

      private void ShowReward()
      {
         rewardValueA.nonLocalizedText = _ref.win_reward_points.ToString();
         // Slot B shows the first currency of the bot's reward and slot C the second. A missing
         // entry blanks its label and calls Init(null) on its icon; for example, a single currency
         // fills B and clears C.
         if (_ref.rewardRef.currencies.Count > 0)
         {
            rewardValueB.nonLocalizedText = UIUtil.ToShortString(_ref.rewardRef.currencies[0].amount);
            rewardIconB.Init(_ref.rewardRef.currencies[0].currencyId);
         }
         else
         {
            rewardValueB.nonLocalizedText = string.Empty;
            rewardIconB.Init(null);
         }
         if (_ref.rewardRef.currencies.Count > 1)
         {
            rewardValueC.nonLocalizedText = UIUtil.ToShortString(_ref.rewardRef.currencies[1].amount);
            rewardIconC.Init(_ref.rewardRef.currencies[1].currencyId);
         }
         else
         {
            rewardValueC.nonLocalizedText = string.Empty;
            rewardIconC.Init(null);
         }
      }


      public void OnLeaderboardsUpdated()
      {
         if (Env.play.invasion.activeInvasionBotRef == null)
         {
            ScreensManager.Instance.GoBack();
         }
      }

      public void OnWatchdogItemExpired(string itemId)
      {
         // Expiry messages that arrive while the screen is hidden are ignored.
         if (!gameObject.activeInHierarchy)
         {
            return;
         }

         // Expiry of any of these three timers refreshes the attack button and its cost labels.
         if (itemId == Env.play.rules.consts.idForFindInvasionCostTimer
            || itemId == Env.play.rules.consts.idForFreeInvasionStartTimer
            || itemId == Env.play.rules.consts.idForFreeInvasionAfterPVPWinTimer)
         {
            ChooseAttackButton();
         }
      }
   }
}

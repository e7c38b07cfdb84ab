/*
 * Page for the clan's daily contribution limit. It shows the reset price and counts down to the
 * next midnight, taken from server UTC time. While active it keeps a local watchdog item set for
 * that moment and removes it on deactivation. ResetDailyLimit resets when the rules allow it, else
 * shows missing currency or a generic error.
 */
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class ClanContributionDailyLimitPage : ScreenPage
    {
        /// <summary>
        /// Watchdog item name, shared by the add in Activate and the kill in Deactivate.
        /// </summary>
        public const string watchdogItemName = "contribution_daily_limit_reset";

        private const int kSecondsInADay = 86400;

        public LabelLocalization resetPriceLabel;

        public UITimer timer;
        public StepMarkSlider slider;

        /// <summary>
        /// Last count shown; starting at a full day makes the first Update write the timer.
        /// </summary>
        private int _lastTimerValue = kSecondsInADay;

        public void ResetDailyLimit()
        {
            if (Env.clan.rules.CanResetContributionDailyLimit())
            {
                Env.clan.ContributionDailyLimitReset();
            }
            else
            {
                var currency = Env.play.rules.GetCurrencyRules().GetClanContributionResetCurrency();

                if (!Env.play.rules.HasEnoughCurrency(currency, Env.clan.rules.GetDailyLimitContributionResetPrice()))
                {
                    // Rules refused and the price is not affordable, so the missing currency is
                    // reported.
                    Env.play.ShowInsufficiencyOf(currency);
                }
                else
                {
                    StandardDialog.CreateOK(Strings.GetString("LID_CONTRIBUTION_DAILY_LIMIT_RESET_UNKNOWN_ERROR_TITLE"), Strings.GetString("LID_CONTRIBUTION_DAILY_LIMIT_RESET_UNKNOWN_ERROR_BODY"));
                }
            }
        }

        public override void Activate()
        {
            base.Activate();

            _lastTimerValue = kSecondsInADay;
            resetPriceLabel.nonLocalizedText = UIUtil.ToShortString(Env.clan.rules.GetDailyLimitContributionResetPrice());
            // Absolute server time of the next midnight, when the watchdog fires.
            var secondsTillAutoRefresh = Env.serverTime.UtcNow.AddSeconds(GetSecondsTillAutoRefresh());
            Env.localWatchdog.AddWatchdogItem(watchdogItemName, secondsTillAutoRefresh);
            // No marked steps outside a clan.
            slider.markedSteps = Env.clan.rules.IsInClan() ? (int) Env.clan.rules.GetCurrentContributionDailyLimit() : 0;
            slider.ForceUpdate();
        }

        public override void Deactivate()
        {
            base.Deactivate();
            Env.localWatchdog.Kill(watchdogItemName);
        }

        private void Update()
        {
            var secondsTillAutoRefresh = GetSecondsTillAutoRefresh();

            // The timer is rewritten only when the count drops, so at most once per second.
            if (_lastTimerValue > secondsTillAutoRefresh)
            {
                _lastTimerValue = secondsTillAutoRefresh;
                timer.UpdateTimer(secondsTillAutoRefresh);
            }
        }

        private int GetSecondsTillAutoRefresh()
        {
            var utcNow = Env.serverTime.UtcNow;
            // Example: at 23:00:00 UTC this is 86400 − 82800 − 1 = 3599; at midnight it is 86399.
            return kSecondsInADay - (int) utcNow.TimeOfDay.TotalSeconds - 1;
        }
    }
}

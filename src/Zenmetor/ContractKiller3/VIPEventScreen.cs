/*
 * Shows the player's progress in the current VIP event: a countdown, the amount of VIP currency
 * spent, a slider with milestone plates, and a scrolling list of reward plates. Activation and the
 * currency, override and watchdog notifications all lead to Reopen. Reopen fetches the current
 * event from the rules and either rebuilds the whole screen through Init or switches to the
 * landing screen when there is none. Init destroys and recreates every plate on each call, then
 * starts a coroutine that lays out the grid again later. Update counts down a seconds value that
 * Init sets.
 */
namespace Zenmetor.ContractKiller3
{
    using Zenmetor.ContractKiller3.Model;
    using Zenmetor.Localization;
    using Zenmetor.StringInterning;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class VIPEventScreen : BaseScreen, CurrencyAmountChangedMessage.ISubscriber, Message.ISubscriber, MessageOverrideChanged.ISubscriber, MessageWatchdogItemAdded.ISubscriber, MessageWatchdogItemExpired.ISubscriber
    {
        public UITimer Timer;
        public LabelLocalization Name;
        public LabelLocalization Spent;
        public GameObject ToReward;
        public LabelLocalization Lack;
        public LabelLocalization Target;
        public Transform HCPlatesContainer;
        public UISlider Slider;
        public UIScrollView ScrollView;
        public UIGrid Grid;
        public GameObject ScorePlatePrefab;
        public GameObject WeaponRewardPlatePrefab;
        public GameObject RewardsPlatePrefab;
        /// <summary>
        /// Seconds until the event's watchdog item expires. Init computes it from server time, and
        /// Update then counts it down locally until the next Reopen.
        /// </summary>
        private double _timerSeconds;
        /// <summary>
        /// Event from the last Reopen. Init only runs when this is non-null and reads its id and
        /// rewards.
        /// </summary>
        private VIPEventRef _eventRef;

        public void OnCurrencyAmountChanged(string currency, long amount)
        {
            // Only the VIP event currency drives the spent label, slider and obtained flags.
            // Changes arriving while the screen is inactive are ignored because OnActivate
            // rebuilds anyway.
            if (base.gameObject.activeInHierarchy && currency == Env.play.rules.GetCurrencyRules().GetVIPEventCurrency())
            {
                this.Reopen();
            }
        }

        private void OnDestroy()
        {
            // Drops the subscriptions made in Start, so the messengers stop calling a destroyed
            // screen.
            GameMessenger.UnsubscribeFromAll(this);
        }

        public void OnDetailsTapped()
        {
            VIPEventDetailsDialog.Create();
        }

        public void OnOverrideChanged()
        {
            if (base.gameObject.activeInHierarchy)
            {
                this.Reopen();
            }
        }

        public void OnWatchdogItemAdded(string itemId)
        {
            // Watchdog ids can belong to other entities. The id is resolved, and only a VIP event,
            // such as one starting or ending, forces a refresh.
            if (base.gameObject.activeInHierarchy && Env.play.reference.Find<EntityRef>((InternedString) itemId) is VIPEventRef)
            {
                this.Reopen();
            }
        }

        public void OnWatchdogItemExpired(string itemId)
        {
            if (base.gameObject.activeInHierarchy && Env.play.reference.Find<EntityRef>((InternedString) itemId) is VIPEventRef)
            {
                this.Reopen();
            }
        }

        private void Reopen()
        {
            // The refresh can yield null when no event is running. The screen then has nothing to
            // show and leaves for the landing screen.
            this._eventRef = Env.play.rules.RefreshAndGetCurrentVIPEvent();
            if (this._eventRef != null)
            {
                this.Init();
            }
            else
            {
                ScreensManager.Instance.SwitchTo<LandingScreen>();
            }
        }

        private IEnumerator Repos()
        {
            // The layout runs only after two end-of-frame waits, so plates created in Init have
            // existed for two frames before the grid positions them and the scroll view resets.
            yield return YieldWaiters.WaitForEndOfFrame;
            yield return YieldWaiters.WaitForEndOfFrame;
            this.Grid.Reposition();
            this.ScrollView.ResetPosition();
        }

        private void Start()
        {
            this.Grid.Reposition();
            this.ScrollView.verticalScrollBar.value = 0f;
            // Subscribing in Start rather than on activation means events keep arriving while the
            // screen is inactive; the handlers ignore them until OnActivate refreshes it.
            GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);
            GameMessenger.Get<MessageWatchdogItemExpired>().Subscribe(this);
            GameMessenger.Get<MessageWatchdogItemAdded>().Subscribe(this);
            GameMessenger.Get<CurrencyAmountChangedMessage>().Subscribe(this);
        }

        private void Update()
        {
            this._timerSeconds -= Time.deltaTime;
            // The cast truncates, so 12.9 seconds shows as 12. After expiry the value goes
            // negative and is passed on unchanged.
            this.Timer.UpdateTimer((int) this._timerSeconds);
        }

        public override string TopPanelTitle =>
            "LID_VIP_EVENT_SCREEN_TITLE";

        public override Zenmetor.ContractKiller3.BottomBoard.Category BottomBoardCategory =>
            Zenmetor.ContractKiller3.BottomBoard.Category.VIP;

        protected override void OnActivate()
        {
            this.Reopen();
        }

        private void Init()
        {
            // This assumes the watchdog still holds an item for the event id that Reopen returned.
            DateTime expirationTime = Env.watchdog.GetItem((string) this._eventRef.id).ExpirationTime;
            this._timerSeconds = (expirationTime - Env.serverTime.UtcNow).TotalSeconds;
            this.Name.nonLocalizedText = Strings.GetString(this._eventRef.Get_lid());
            long currentVIPEventHCSpent = Env.play.GetCurrentVIPEventHCSpent();
            this.Spent.nonLocalizedText = UIUtil.ToShortString(currentVIPEventHCSpent);
            VIPEventRewardRef prevVIPGoal = Env.play.GetPrevVIPGoal();
            VIPEventRewardRef nextVIPGoal = Env.play.GetNextVIPGoal();
            int level = Env.play.GetCurrentVIPLevel();
            if (nextVIPGoal != null)
            {
                this.ToReward.SetActive(true);
                // The parentheses are split across two labels, forming "(amount LID_TO_REWARD)".
                // For a goal of 5000 with 3200 spent, Lack shows "(" plus the short form of 1800.
                this.Lack.nonLocalizedText = "(" + UIUtil.ToShortString(nextVIPGoal.hc_goal - currentVIPEventHCSpent);
                this.Target.nonLocalizedText = Strings.GetString("LID_TO_REWARD") + ")";
            }
            else
            {
                this.ToReward.SetActive(false);
            }
            // With no next goal every milestone is reached, so the slider stays full.
            float sliderValue = 1f;
            if (nextVIPGoal != null)
            {
                float fromProgress = 0f;
                long fromGoal = 0L;
                if (prevVIPGoal != null)
                {
                    fromGoal = prevVIPGoal.hc_goal;
                    // The previous goal's slider position is used only if it sits on the current
                    // level. Otherwise the bar starts at 0, although fromGoal still uses the
                    // previous goal's amount.
                    if (prevVIPGoal.level == level)
                    {
                        fromProgress = prevVIPGoal.progress;
                    }
                }
                float progress = nextVIPGoal.progress;
                long hc_goal = nextVIPGoal.hc_goal;
                // Spent is mapped between the two goals and then onto their slider positions. With
                // prev 1000 at 0.25, next 3000 at 0.5 and spent 2000, InverseLerp gives 0.5 and
                // Lerp gives 0.375. InverseLerp clamps the result to 0–1.
                sliderValue = Mathf.Lerp(fromProgress, progress, Mathf.InverseLerp((float) fromGoal, (float) hc_goal, (float) currentVIPEventHCSpent));
            }
            this.Slider.value = sliderValue;
            this.HCPlatesContainer.DestroyChildren();
            // Only rewards of the current level get milestone plates on the slider. The last one
            // in list order is flagged final.
            List<VIPEventRewardRef> levelRewards = this._eventRef.rewards.FindAll(g => g.level == level);
            for (int i = 0; i < levelRewards.Count; i++)
            {
                VIPEventRewardRef levelReward = levelRewards[i];
                bool isFinal = i == (levelRewards.Count - 1);
                this.CreateHcPlate(levelReward.hc_goal, levelReward.progress, isFinal);
            }
            // Max needs at least one reward on the current level, because LINQ Max throws on an
            // empty sequence.
            long maxGoal = levelRewards.Select<VIPEventRewardRef, long>(g => g.hc_goal).Max<long>();
            // The grid lists every reward up to the highest goal of this level, including those of
            // earlier levels. Reverse flips the event's list order for display.
            List<VIPEventRewardRef> visibleRewards = this._eventRef.rewards.FindAll(g => g.hc_goal <= maxGoal);
            visibleRewards.Reverse();
            this.Grid.transform.DestroyChildren();
            this.ScrollView.ResetPosition();
            foreach (VIPEventRewardRef reward in visibleRewards)
            {
                PlayerWeaponRef weapon = null;
                StoreItemRef item = null;
                // A weapon plate is only possible for a reward with exactly one store item that
                // maps to a weapon. Every other reward gets the generic plate.
                if (reward.store_items.Count == 1)
                {
                    item = reward.store_items[0];
                    weapon = Env.play.GetRelatedWeapon(item);
                }
                if (weapon != null)
                {
                    // A reward counts as obtained once spent reaches its goal, so a goal of 3000
                    // with 3000 spent is obtained.
                    this.CreateWeaponRewardPlate(weapon, item, reward.exclusive, reward.hc_goal <= currentVIPEventHCSpent, reward.lid_badge, reward.hc_goal);
                }
                else
                {
                    this.CreateRewardsPlate(reward.store_items, reward.hc_goal <= currentVIPEventHCSpent, reward.lid_badge, reward.hc_goal);
                }
                this.Grid.Reposition();
            }
            base.StartCoroutine(this.Repos());
        }

        private void CreateHcPlate(long amount, float progress, bool isFinal)
        {
            GameObject go = Utils.Instantiate(this.ScorePlatePrefab);
            Transform plateTransform = go.transform;
            // Assigning parent keeps the world transform, so the local position and scale are set
            // again afterwards.
            plateTransform.parent = this.HCPlatesContainer;
            Vector3 position = Vector3.zero;
            // Progress 0–1 runs across the slider foreground, centred on 0. With a width of 400
            // and progress 0.75, x is 100, and progress 0 gives −200.
            position.x = Mathf.RoundToInt(this.Slider.foregroundWidget.width * (progress - 0.5f));
            plateTransform.localPosition = position;
            plateTransform.localScale = Vector3.one;
            VIPEventScorePlate plate = go.GetComponent<VIPEventScorePlate>();
            plate.Init(amount, isFinal);
        }

        private void CreateWeaponRewardPlate(PlayerWeaponRef weapon, StoreItemRef storeItem, bool exclusive, bool obtained, string badgeLid, long hc)
        {
            GameObject go = Utils.Instantiate(this.WeaponRewardPlatePrefab);
            Utils.PlaceUnderAndApplyLayer(go, this.Grid.transform);
            VIPEventWeaponRewardPlate plate = go.GetComponent<VIPEventWeaponRewardPlate>();
            plate.Init(weapon, storeItem, exclusive, obtained, badgeLid, hc, this.ScrollView);
        }

        private void CreateRewardsPlate(List<StoreItemRef> items, bool obtained, string badgeLid, long hc)
        {
            GameObject go = Utils.Instantiate(this.RewardsPlatePrefab);
            Utils.PlaceUnderAndApplyLayer(go, this.Grid.transform);
            VIPEventRewardsPlate plate = go.GetComponent<VIPEventRewardsPlate>();
            plate.Init(items, obtained, badgeLid, hc, this.ScrollView);
        }
    }
}

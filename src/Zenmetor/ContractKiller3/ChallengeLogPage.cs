/*
 * Shows one page of challenge mail: attacks, defenses and the brags that belong to defenses, plus
 * how many challenges are left today. On enable it refreshes the counter and requests page 0. The
 * request waits until the mail service is idle, and the result arrives in OnMailReceived or
 * OnMailReceiveFailed. OnMailReceived builds plates newest first, attaches brags, mutes filtered
 * senders and then restacks the plates one frame later. _defensePlates and _allPlates are kept so
 * that a later mute from ChatFilterMessage can collapse plates, restack them and correct the
 * scroll position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.JSON;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class ChallengeLogPage : UnityEngine.MonoBehaviour, ChatFilterMessage.ISubscriber
    {
        private const float SPACING = 10.0f;

        public UnityEngine.GameObject loadingPlate;
        public UnityEngine.GameObject errorPlate;
        public UnityEngine.GameObject pagesSwitch;
        public UnityEngine.GameObject nextPage;
        public UnityEngine.GameObject prevPage;
        public LabelLocalization pagesLabel;
        public Int32 ScrollBottomOffset;
        public Int32 ScrollTopOffset;

        /// <summary>
        /// Supplied by Init, which must run before OnEnable triggers GetMail, since GetMail uses
        /// the grid at once.
        /// </summary>
        UIScrollView _scrollView;
        UIGrid _uiGrid;
        Int32 _page;
        /// <summary>
        /// Non-null only while today's challenges are used up. Update ticks the countdown only
        /// while it exists.
        /// </summary>
        DoRarely _timerDoRarely;

        /// <summary>
        /// Only defense plates, which can be muted or given brags. _allPlates holds every plate in
        /// display order, for stacking.
        /// </summary>
        List<ChallengeDefenseLogPlate> _defensePlates;
        List<BaseLogPlate> _allPlates;

        public UnityEngine.GameObject ChallengeCountsObject;
        public LabelLocalization ChallengesCountLeft;
        public LabelLocalization ChallengesCountMax;
        public LabelLocalization ChallengesTimer;

        void Awake()
        {
            GameMessenger.Get<ChatFilterMessage>().Subscribe(this);
        }

        void OnEnable()
        {
            UpdateChallengesPanel();
            GetMail(0);
        }
        
        void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        void Update()
        {
            if (_timerDoRarely != null && _timerDoRarely.DoEvery(1.0f) == true)
            {
                // The reset moment is one day after ChallengesDay, compared against server time
                // shifted by the configured hour offset. For example, with ChallengesDay at 00:00,
                // an offset of 3 and UtcNow at 20:00, timeNow is 23:00 and the countdown shows one
                // hour.
                DateTime timeNow = Env.serverTime.UtcNow + new TimeSpan(Env.play.rules.consts.challengeRefreshHoursOffset, 0, 0);
                DateTime timeChallengesDay = Env.play.rules.gameState.PlayerData.ChallengesDay.AddDays(1);
                if (timeNow <= timeChallengesDay)
                {
                    TimeSpan resetDelay = (timeChallengesDay - timeNow);
                    ChallengesTimer.nonLocalizedText = UIUtil.ToStringStyle1(resetDelay);
                }
                else
                {
                    // Once the reset time has passed, the counter is rebuilt. This shows the new
                    // count and clears the timer when challenges are available again.
                    UpdateChallengesPanel();
                }
            }
        }

        public void Init(UIScrollView scrollView, UIGrid uiGrid)
        {
            _scrollView = scrollView;
            _uiGrid = uiGrid;
        }

        #region ChatFilterMessage.ISubscriber interface realization
        public void OnFilterSet(string playerId, string playerName, ChatPlayerFilter.ViewType type, ChatFilterMessage.KindOfLog log)
        {
            if (log == ChatFilterMessage.KindOfLog.ChallengeLog)
            {
                ChatPlayerFilter.Instance.SetViewType(playerId, playerName, type);
                // Applies the new view type to the stored plates, collapsing muted senders. The
                // heights then change, so the plates are restacked.
                FilterMutedMessage(_defensePlates);
                RepositionLogPlates(_allPlates);

                // listHeight is negative, being the bottom edge of the last plate. listBottom
                // moves it into the scroll panel's space by adding the grid offset.
                float listHeight = GetPlatesHeight(_allPlates);
                float listBottom = listHeight + _uiGrid.transform.localPosition.y;
                UnityEngine.Vector4 clipBounds = _scrollView.GetComponent<UIPanel>().finalClipRegion;
                // The bottom edge of the visible clip region: its centre y minus half its height.
                float visibleViewMaxY = clipBounds.y - clipBounds.w * 0.5f;

                float diffY = visibleViewMaxY - listBottom;
                // A negative diffY means the list now ends above the visible bottom and leaves a
                // gap. When the list is taller than half the view, the content is moved by diffY
                // to close the gap. A shorter list is simply reset to the top.
                if (diffY < 0 && -listHeight > clipBounds.w * 0.5f)
                {
                    _scrollView.MoveRelative(new UnityEngine.Vector3(0, diffY));
                }
                else if (-listHeight <= clipBounds.w * 0.5f)
                {
                    _scrollView.ResetPosition();
                }
                _scrollView.UpdateScrollbars();
                
            }
        }
        #endregion

        public static void AddBragMessages(List<ChallengeDefenseLogPlate> defensePlates, List<MailMessage> bragMessagesList)
        {
            if (Env.play.rules.gameState.gameSettingsData.BraggingEnabled == false)
            {
                return;
            }

            // Works on a copy so each matched plate is removed. Each defense plate receives at
            // most the first brag that names it, and the brag list is sorted newest first by the
            // caller.
            List<ChallengeDefenseLogPlate> defensePlatesLeft = new List<ChallengeDefenseLogPlate>(defensePlates);

            foreach (MailMessage m in bragMessagesList)
            {
                DefenseBragBody body = JSONCodec.Decode<DefenseBragBody>(m.body, "Zenmetor.ContractKiller3.Game.Server.");
                // A brag is matched by its defenseMailId against the defense mail's own id. A brag
                // for a plate not on this page is ignored.
                ChallengeDefenseLogPlate brag = defensePlatesLeft.Find(p => p.Message.id == body.defenseMailId);
                if (brag != null)
                {
                    brag.SetBragText(body.text);
                    defensePlatesLeft.Remove(brag);
                }
            }

            string defualtBragText = Strings.GetString("LID_NOTHING");
            // Lost defenses without a brag still expand, showing the LID_NOTHING text. Won
            // defenses stay collapsed.
            foreach (var defensePlate in defensePlatesLeft)
            {
                if (defensePlate.DefenseWon == false)
                {
                    defensePlate.SetBragText(defualtBragText);
                }
            }
        }

        /// <summary>
        /// Returns the bottom edge of the last plate, which is a negative y after
        /// RepositionLogPlates. A null or empty list gives 0. The result is correct only when
        /// plates are in stacking order.
        /// </summary>
        public static float GetPlatesHeight(List<BaseLogPlate> plates)
        {
            float scrollListHeight = 0;
            if (plates != null && plates.Count > 0)
            {
                BaseLogPlate plate = plates[plates.Count - 1];
                float plateHeight = plate.GetHeight() * plate.transform.localScale.y;
                float plateStartYInList = plate.transform.localPosition.y;
                scrollListHeight = plateStartYInList - plateHeight * 0.5f;
            }
            return scrollListHeight;
        }

        public static void RepositionLogPlates(IEnumerable<BaseLogPlate> plates)
        {
            // Stacks plates downward from y = 0, with SPACING between them. For example, heights
            // 96 and 192 at scale 1 put the first centre at -48 and the second at -202, leaving
            // localY at -308.
            float localY = 0;
            foreach (BaseLogPlate plate in plates)
            {
                float plateHeight = plate.GetHeight() * plate.transform.localScale.y;
                plate.transform.SetLocalPosition(0, localY - plateHeight * 0.5f, 0);
                localY -= (plateHeight + SPACING);
            }
        }

        /// <summary>
        /// Only turns mute on. A plate whose sender is no longer hidden or muted keeps its current
        /// state.
        /// </summary>
        public static void FilterMutedMessage(List<ChallengeDefenseLogPlate> plates)
        {
            ChatPlayerFilter filter = ChatPlayerFilter.Instance;
            foreach (ChallengeDefenseLogPlate plate in plates)
            {
                ChatPlayerFilter.ViewType type = filter.GetViewType(plate.GetPlayerId());
                if (type == ChatPlayerFilter.ViewType.HIDDEN || type == ChatPlayerFilter.ViewType.MUTED)
                {
                    plate.ToggleMuteMode(true);
                }
            }
        }

        void UpdateChallengesPanel()
        {
            // Refreshes the stored challenge day before reading the count, so a new day resets
            // ChallengesTodayCount before count is computed.
            Env.play.rules.UpdateChallengesDay(Env.serverTime.UtcNow, Env.serverTime.UtcNow);
            Int32 count = Env.play.rules.consts.challengePerDay - Env.play.rules.gameState.PlayerData.ChallengesTodayCount;

            ChallengeCountsObject.SetActive(count > 0);
            ChallengesTimer.gameObject.SetActive(count <= 0);

            // Exactly one of the counter and the timer is visible. A non-null _timerDoRarely is
            // what lets Update keep the countdown running.
            if (count <= 0)
            {
                DateTime timeNow = Env.serverTime.UtcNow + new TimeSpan(Env.play.rules.consts.challengeRefreshHoursOffset, 0, 0);
                DateTime timeChallengesDay = Env.play.rules.gameState.PlayerData.ChallengesDay.AddDays(1);
                var resetDelay = (timeChallengesDay - timeNow);
                ChallengesTimer.nonLocalizedText = UIUtil.ToStringStyle1(resetDelay);
                _timerDoRarely = new DoRarely();
            }
            else
            {
                ChallengesCountLeft.nonLocalizedText = count.ToString();
                ChallengesCountMax.nonLocalizedText = Env.play.rules.consts.challengePerDay.ToString();
                _timerDoRarely = null;
            }
        }

        void GetMail(Int32 page)
        {
            _page = page;
            // Hides the grid and any error while loading. Page buttons stay hidden until a
            // response arrives, so no second page request can be made from the UI meanwhile.
            _uiGrid.gameObject.SetActive(false);
            loadingPlate.SetActive(true);
            errorPlate.SetActive(false);
            pagesSwitch.SetActive(false);

            List<String> tags = new List<string>();
            tags.Add("ChallengeDefenseBrag");
            tags.Add("Challenge_Attacker");
            tags.Add("Challenge_Defender");
            // The request is deferred until the mail service is idle, then asks for this page
            // filtered to the three challenge tags.
            new ActionSequence(
                new ActionTrigger(() => Env.mail.IsInIdleState()),
                new ActionCall(() => Env.mail.GetMail(OnMailReceived, OnMailReceiveFailed, page, false, tags))
            ).Start();
        }

        public void OnMailReceiveFailed()
        {
            loadingPlate.SetActive(false);
            errorPlate.SetActive(true);
            pagesSwitch.SetActive(false);

            // Old plates are removed, so a failure shows only the error plate. The page switch
            // stays hidden.
            _uiGrid.transform.DestroyChildren();
            _uiGrid.gameObject.SetActive(true);
            _scrollView.ResetPosition();
        }

        private IEnumerator UpdatePlatesCoroutine(List<BaseLogPlate>allPlates)
        {
            // Waits for the end of the frame so the custom top-down stacking replaces the layout
            // that UIGrid.Reposition applied in this frame.
            yield return YieldWaiters.WaitForEndOfFrame;
            RepositionLogPlates(allPlates);
        }

        public void OnMailReceived(GetMailResponse response)
        {
            // Make sure object and attached _scrollView wasn't destroyed
            if (this == null || gameObject == null)
            {
                return;
            }

            // Old plates are always cleared, even when no new ones are built because the page is
            // inactive.
            _uiGrid.transform.DestroyChildren();
            _uiGrid.gameObject.SetActive(true);

            if (response != null && response.messages != null && gameObject.activeInHierarchy)
            {
                List<MailMessage> sortedMessages = new List<MailMessage>(response.messages);
                // Newest first, because m2 is compared with m1.
                sortedMessages.Sort((MailMessage m1, MailMessage m2) => m2.createDate.CompareTo(m1.createDate));
                List<MailMessage> bragMessagesList = new List<MailMessage>();
                _defensePlates = new List<ChallengeDefenseLogPlate>();
                _allPlates = new List<BaseLogPlate>();

                foreach (MailMessage m in sortedMessages)
                {
                    // Mails with any other subject are skipped. Attack plates go only into
                    // _allPlates, so they are never muted or given brags.
                    switch(m.subject)
                    {
                        case "Challenge_Attacker":
                            ChallengeAttackLogPlate atk = ChallengeAttackLogPlate.Create(_uiGrid.transform, m, _scrollView);
                            _allPlates.Add(atk);
                            break;
                        case "Challenge_Defender":
                            ChallengeDefenseLogPlate dfns = ChallengeDefenseLogPlate.Create(_uiGrid.transform, m, Env.play.rules.gameState.ChallengeRevengedMails, _scrollView);
                            _defensePlates.Add(dfns);
                            _allPlates.Add(dfns);
                            break;
                        case "ChallengeDefenseBrag":
                            bragMessagesList.Add(m);
                            break;
                    }
                }

                // Brags are applied after every defense plate exists, because a brag can appear in
                // the list before its defense. Muting runs after brags, so a muted sender's plate
                // is collapsed even if it received a brag.
                AddBragMessages(_defensePlates, bragMessagesList);
                FilterMutedMessage(_defensePlates);

                _scrollView.panel.bottomAnchor.absolute = ScrollBottomOffset;
                _scrollView.panel.topAnchor.absolute = ScrollTopOffset;

                _uiGrid.Reposition();
                _scrollView.ResetPosition();
                _scrollView.UpdateScrollbars();

                Env.mail.MarkAllAsReadTelbeto(response.messages);

                StartCoroutine(UpdatePlatesCoroutine(_allPlates));
            }

            loadingPlate.SetActive(false);
            errorPlate.SetActive(false);
            pagesSwitch.SetActive(true);

            // With page 0 and totalPages 0, next is hidden and the label shows page 1 of 1,
            // because a zero total is shown as 1.
            nextPage.SetActive(response.page < (response.totalPages - 1));
            prevPage.SetActive(response.page > 0);
            pagesLabel.nonLocalizedText = Strings.GetStringFormat("LID_CHALLENGELOG_PAGES", response.page + 1, response.totalPages != 0 ? response.totalPages : 1);
        }

        public void OnNextPage()
        {
            GetMail(_page + 1);
        }

        public void OnPrevPage()
        {
            GetMail(_page - 1);
        }
    }
}

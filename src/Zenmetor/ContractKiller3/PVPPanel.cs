/*
 * This component is the player's PvP panel, and every matchmaking attempt starts here. Init shows
 * the nickname and victory points and shows either a DLC download widget or the "already
 * downloaded" marker. It then shows either the regular group or the invasion group, depending on
 * whether an invasion bot is active. Each find action first passes LockFindAndProcced, which
 * checks the _lockFind re-entry guard and the player's energy, and then CheckWeaponsOnStart, which
 * may show warning dialogs before running the continuation. A regular search flushes the network
 * queue, checks the throttle, pays through TryToFindOpponent and ends in OnOpponentFound. Every
 * cancel, failure or screen switch clears _lockFind again.
 */
using UnityEngine;
using System.Collections;
using Zenmetor.ContractKiller3.Game.Server;
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Game;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3
{
    public class PVPPanel : MonoBehaviour, Message.ISubscriber, MessageWatchdogItemExpired.ISubscriber
    {
        public LabelLocalization Name;
        public LabelLocalization PlayerVictoryPointsValue;
        public CurrencyIcon currencyIcon;
        public LabelLocalization Price;
        public GameObject RegularGroup;
        public GameObject WithPrice;
        public GameObject WithoutPrice;
        public LabelLocalization WithoutPriceLabel;
        public GameObject ViewDropButton;
        public GameObject AlreadyDownloaded;
        public GameObject FindTargetButton;
        public DLCDownloadManager DownloadManager;

        public GameObject InvasionGroup;
        public LabelLocalization FindInvaderPrice;
        public LabelLocalization FindRegularTargetPrice;
        public LabelLocalization VictoriesLeft;
        public CurrencyIcon FindInvaderCurrency;
        public CurrencyIcon FindRegularTargetCurrency;
        public GameObject InvaderLocatedButton;
        public GameObject FindRegularTargetButton;
        public GameObjectFromBundles BotImage;

        /// <summary>
        /// Holds the invasion bot set by InitInvasion; Init resets it to null when it picks regular
        /// mode.
        /// </summary>
        private InvasionBotRef _botRef;
        /// <summary>
        /// Re-entry guard for the find buttons. It starts true so no search can begin before Init
        /// clears it. It is set once a find passes the energy check and cleared on cancel, failure,
        /// throttle, an opponent result or when the next screen's setup callback runs.
        /// </summary>
        private bool _lockFind = true;

        public void Init()
        {
            Name.nonLocalizedText = Utils.GetLimitedName(Env.play.rules.gameState.nickname);
            PlayerVictoryPointsValue.nonLocalizedText = Env.play.rules.gameState.pvpWinPoints.ToString();

            IEnumerable<StringInterning.InternedString> requiredPacks = Env.play.GetRequiredDLCPacksForPVP();
            PVPWalledGardenBotRef wgBot = Env.play.rules.GetCurrentWalledGardenBot();
            // With a walled-garden bot active, the pack check is skipped, so the download widget
            // stays hidden whatever the pack state.
            bool needDownload = wgBot == null && Env.play.IsDLCNeedDownloadPacks(requiredPacks);
            DownloadManager.gameObject.SetActive(needDownload);
            AlreadyDownloaded.SetActive(!needDownload);
            if (needDownload)
            {
                // OnEndLoadDLC is the completion callback, so the panel checks the packs again
                // after each download round.
                DownloadManager.Init(OnEndLoadDLC, true, requiredPacks);
            }
            // Init always unlocks finding, so re-running it from a watchdog expiry also releases a
            // lock held by a search that is still in progress.
            _lockFind = false;

            InvasionBotRef invasionPvpBot = Env.play.invasion.activeInvasionBotRef;
            bool isInvasion = invasionPvpBot != null;
            RegularGroup.SetActive(!isInvasion);
            InvasionGroup.SetActive(isInvasion);
            if (isInvasion)
            {
                InitInvasion(invasionPvpBot);
            }
            else
            {
                _botRef = null;
                InitRegular();
            }
        }

        void Awake()
        {
            GameMessenger.Get<MessageWatchdogItemExpired>().Subscribe(this);
        }

        void OnDestroy()
        {
            GameMessenger.Get<MessageWatchdogItemExpired>().Unsubscribe(this);
        }

        public void OnWatchdogItemExpired(string itemId)
        {
            // The subscription lasts from Awake to OnDestroy, so events also arrive while the
            // panel is hidden; only a panel active in the hierarchy refreshes.
            if (gameObject.activeInHierarchy)
            {
                // Only these three invasion timer ids trigger a full Init; any other expired item
                // is ignored.
                if (itemId == Env.play.rules.consts.idForFindInvasionCostTimer ||
                    itemId == Env.play.rules.consts.idForFreeInvasionStartTimer ||
                    itemId == Env.play.rules.consts.idForFreeInvasionAfterPVPWinTimer)
                {
                    Init();
                }
            }
        }

        /// <summary>
        /// Unlike Init, this ignores the walled-garden bot. While packs are still missing it
        /// re-inits the manager with itself as callback, and this repeats until every required pack
        /// is present.
        /// </summary>
        public void OnEndLoadDLC()
        {
            IEnumerable<StringInterning.InternedString> requiredPacks = Env.play.GetRequiredDLCPacksForPVP();
            bool needDownload = Env.play.IsDLCNeedDownloadPacks(requiredPacks);
            if (needDownload)
            {
                DownloadManager.Init(OnEndLoadDLC, true, requiredPacks);
            }
            DownloadManager.gameObject.SetActive(needDownload);
            AlreadyDownloaded.SetActive(!needDownload);
        }

        public void OnViewDropTable()
        {
            PVPDropTableDialog.Create();
        }

        public void OnChangeNickName()
        {
            // Runs after the dialog closes and refreshes the label with the same length limit that
            // Init applies.
            ChangeNicknameDialog.Create(delegate() { 
                Name.nonLocalizedText = Utils.GetLimitedName(Env.play.rules.gameState.nickname);
            });
        }

        public void OnTryToFind()
        {
            OnFindMatch();
        }

        /// <summary>
        /// Returns false and does nothing else while a search is running. Otherwise it logs the
        /// matchmaking start. If one energy can't be consumed, it logs NO_ENERGY, opens
        /// EnergyDialog and returns false with the lock still clear. On success the lock is set,
        /// and the caller's chain must clear it.
        /// </summary>
        public bool LockFindAndProcced()
        {
            if( _lockFind )
            {
                return false;
            }

            Env.gameAnalytics.PROG__MATCH_MAKING( false );
            if (!Env.play.rules.CanConsumeEnergy(1))
            {
                Env.gameAnalytics.PROG__MATCH_MAKING_FAIL(Analytics.Calculator.FindOpponentFailReason.NO_ENERGY);
                EnergyDialog.Create();
                return false;
            }            
            _lockFind = true;
            return true;            
        }

        public void OnInvaderLocated()
        {
            if (!LockFindAndProcced())
            {
                return;
            }

            // Free invasion path: after the weapon checks, FindFreeInvasion runs, and its callback
            // opens the matchup screen with Setup(true). The lock is released only inside that
            // screen setup callback.
            CheckWeaponsOnStart(delegate()
            {
                Env.play.invasion.FindFreeInvasion(delegate()
                {
                    ScreensManager.Instance.SwitchTo<InvasionMatchupScreen>(
                        delegate(InvasionMatchupScreen s)
                        {
                            s.Setup(true);
                            _lockFind = false;
                        });
                });
            });
        }

        public void OnFindInvader()
        {
            if (!LockFindAndProcced())
            {
                return;
            }

            _lockFind = true;
            // Paid invader search makes no server call here; the matchup screen is set up with
            // false and releases the lock.
            CheckWeaponsOnStart(delegate()
            {
                ScreensManager.Instance.SwitchTo<InvasionMatchupScreen>(
                    delegate(InvasionMatchupScreen s)
                    {
                        s.Setup(false);
                        _lockFind = false;
                    });
            });
        }

        public void OnFindMatch()
        {
            if (!LockFindAndProcced())
            {
                return;
            }

            // Runs only if the weapon dialogs were not cancelled. It shows the modal wait and
            // flushes queued network operations, then continues in OnMaintenanceUpdated when the
            // flush calls back.
            Action action = delegate() 
            {                 
                _lockFind = true;
                DialogWait.ShowModal(); 
                Env.netflow.FlushOperationsQueue( OnMaintenanceUpdated ); 
            };
            CheckWeaponsOnStart(action);
        }

        void OnMaintenanceUpdated()
        {
            // The throttle applies only outside the tutorial. When it applies, the wait and lock
            // are released and the throttle dialog replaces the search.
            if (!TutorialProps.InProgress && Env.pvpLockedByThrottle)
            {
                _lockFind = false;
                DialogWait.HideModal();
                StandardDialog.CreateOK(Strings.GetString("LID_PVP_THROTTLE_TITLE"), Strings.GetString("LID_PVP_THROTTLE_MESSAGE"), null);
            }
            else
            {
                // FindOpponent receives the currency, price and conversion flag on success. The
                // lambda is the failure path and logs NOT_ENOUGH_MONEY.
                Env.play.TryToFindOpponent(FindOpponent, delegate
                {
                    DialogWait.HideModal();
                    Env.gameAnalytics.PROG__MATCH_MAKING_FAIL(Analytics.Calculator.FindOpponentFailReason.NOT_ENOUGH_MONEY);
                    _lockFind = false;
                });
            }
        }

        /// <summary>
        /// Common end of both opponent sources; a response with null opponentStats counts as "not
        /// found". The auto resolver is re-enabled here to pair with DisableAutoResolver in the
        /// server branch of FindOpponent.
        /// </summary>
        void OnOpponentFound(Cmd_findOpponent.Response response)
        {
            _lockFind = false;
            DialogWait.HideModal();
            if( response.opponentStats == null )
            {
                Env.gameAnalytics.PROG__MATCH_MAKING_FAIL(Analytics.Calculator.FindOpponentFailReason.NOT_FOUND);
                ShowNotFoundDialog();
            }
            else
            {
                ScreensManager.Instance.SwitchTo<PVPMatchupScreen>(delegate( PVPMatchupScreen s ) { s.Setup( response, null ); });
            }
            Env.netflow.EnableAutoResolver();
        }

        void InitRegular()
        {
            int price = Env.play.rules.GetPvpFindPrice();
            currencyIcon.Init(Env.play.rules.GetPvpFindCurrency());
            // A price of 0 shows the free variant; otherwise the short-formatted price is shown.
            // The currency icon is set in both cases.
            if (price == 0)
            {
                InitWithoutPrice();
            }
            else
            {
                InitWithPrice(price);
            }

            IEnumerable<DropRef> dropList = Env.play.GetPossibleDropForDuel();
            // The drop-table button appears only if at least one duel drop is possible.
            ViewDropButton.SetActive(dropList.Any());
        }
        
        void InitInvasion(InvasionBotRef botRef )
        {
            _botRef = botRef;

            InvasionRules rules = Env.play.rules.GetInvasionRules();

            FindInvaderCurrency.Init(rules.GetInvasionMissionStartCurrency(botRef));
            FindInvaderPrice.nonLocalizedText = UIUtil.ToShortString(rules.GetInvasionMissionStartPrice(botRef));

            FindRegularTargetCurrency.Init(Env.play.rules.GetPvpFindCurrency());
            int targetPrice = Env.play.rules.GetPvpFindPrice();
            FindRegularTargetPrice.nonLocalizedText = UIUtil.ToShortString(targetPrice);

            int curPVPCount = Env.play.rules.gameState.pvpDuringInvasionCount;
            // Example: with 5 wins needed for a free invasion and 3 already won, the label gets 2.
            int countForFreeInvaision = Env.play.invasion.GetPVPWinsCountForFreeInvasion(botRef);
            VictoriesLeft.nonLocalizedText = Strings.GetStringFormat("LID_VICTORIES_LEFT_TO_INVADER_PARAM", countForFreeInvaision - curPVPCount);

            // The invader counts as located if any one of the three free conditions holds. In that
            // case the "invader located" button replaces the regular-target button.
            bool isInvaderLocated = Env.play.invasion.CanPlayFreeInvasionMission(botRef) ||
                Env.play.invasion.CanPlayGlobalFreeInvasionMission() ||
                Env.play.rules.gameState.nextInvasionWillBeFree;
            FindRegularTargetButton.SetActive(!isInvaderLocated);
            InvaderLocatedButton.SetActive(isInvaderLocated);

            // The bot image is initialised only when the bot names a prefab.
            if (!string.IsNullOrEmpty(botRef.pvpIconPrefab))
            {
                BotImage.Init(botRef.pvpIconPack, botRef.pvpIconPrefab);
            }
        }

        static bool FreeFind()
        {
            return TutorialProps.PVPIsFree;
        }

        void InitWithoutPrice()
        {
            WithPrice.SetActive(false);
            WithoutPrice.SetActive(true);
        }

        void InitWithPrice( int price )
        {
            WithPrice.SetActive(true);
            WithoutPrice.SetActive(false);
            Price.nonLocalizedText = UIUtil.ToShortString(price);
        }
        
        /// <summary>
        /// With a walled-garden bot, the opponent comes from FindWGOpponent. The response is built
        /// locally from the bot's duel data, which is also stored, the opponent's VP goes to
        /// analytics, and then it shares OnOpponentFound. Otherwise the server request runs with
        /// the auto resolver disabled until OnOpponentFound re-enables it.
        /// </summary>
        void FindOpponent(string currency, long price, bool withConversion)
        {
            PVPWalledGardenBotRef bot = Env.play.rules.GetCurrentWalledGardenBot();
            if (bot != null)
            {
                Env.play.FindWGOpponent(currency, price, withConversion, (OpponentStatsPVP oppStats) =>
                {
                    Cmd_findOpponent.Response response = new Cmd_findOpponent.Response();
                    response.duelData = Env.play.rules.CreateWalledGardenDuelData(bot);
                    response.opponentStats = oppStats;
                    Env.play.rules.StoreDuelData(response.duelData);
                    Analytics.Calculator.SetOpponentVP(response.opponentStats.victoryPoints);
                    OnOpponentFound(response);
                });
            }
            else
            {
                Env.netflow.DisableAutoResolver();
                Env.play.FindOpponent(null, currency, price, withConversion, OnOpponentFound);
            }
        }

        void ShowNotFoundDialog()
        {
            StandardDialog.CreateOK( Strings.GetString("LID_CANNOT_FIND_OPPONENT_TITLE"), 
                Strings.GetString("LID_CANNOT_FIND_OPPONENT_MESSAGE"), null );
        }

        /// <summary>
        /// Chain: an optional PVPIsHardDialog, then EquipBestWeaponDialog.CheckAndShow, then the
        /// action. Each cancel releases the lock set by LockFindAndProcced. If neither range is
        /// hard, the weapon check runs at once.
        /// </summary>
        void CheckWeaponsOnStart(Action action)
        {
            Action cancel = delegate() { _lockFind = false; };
            Action next = delegate() { EquipBestWeaponDialog.CheckAndShow(action, cancel); };
            bool hardSR = Env.play.IsShortRangePVPHardForYou();
            bool hardLR = Env.play.IsLongRangePVPHardForYou();
            if (hardSR || hardLR)
            {
                PVPIsHardDialog.Create(hardSR, hardLR, next, cancel );
            }
            else 
            {
                next.InvokeEvent();                
            }
        }
    }
}

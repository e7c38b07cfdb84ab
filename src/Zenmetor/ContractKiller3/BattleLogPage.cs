/*
 * Drives the paged battle log. It requests a page of mail with the battle-related tags, builds
 * attack and defense plates from the reply, attaches brag texts to defense plates, marks muted
 * senders and stacks all plates vertically with fixed spacing. It also reacts to chat-filter
 * changes by re-muting and restacking plates while keeping the scroll position sensible, and it
 * starts revenge attacks from defense plates. GetMail uses the grid and scroll view set by Init,
 * so Init must have run before the page is enabled.
 */
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using zenmetor.Telbeto;
using Zenmetor;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3;
using Zenmetor.JSON;using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{

public class BattleLogPage : MonoBehaviour, ChatFilterMessage.ISubscriber
{
	/// <summary>
	/// Vertical gap in local units between stacked plates.
	/// </summary>
	const float SPACING = 10;
    public GameObject loadingPlate;
    public GameObject errorPlate;
    public GameObject pagesSwitch;
    public GameObject nextPage;
    public GameObject prevPage;
    public LabelLocalization pagesLabel;

	public int ScrollBottomOffset;
	public int ScrollTopOffset;
	
	UIScrollView _scrollView;
	UIGrid _uiGrid;

    /// <summary>
    /// Zero-based page index last requested; the next and previous buttons step from it.
    /// </summary>
    int _page;

    List<BaseLogPlate> _allPlates;
    List<DefenseLogPlate> _defensePlates;
	
    /// <summary>
    /// The subscription lasts from Awake to OnDestroy, not only while the page is enabled.
    /// </summary>
    void Awake(){
        GameMessenger.Get<ChatFilterMessage>().Subscribe(this);
    }

	void OnEnable()
	{
		// Every enable reloads from the first page.
		GetMail(0);
	}

	void OnDestroy()
    {
        GameMessenger.UnsubscribeFromAll(this);
    }

	public void Init(UIScrollView scrollView, UIGrid uiGrid){
		_scrollView = scrollView;
		_uiGrid = uiGrid;
	}

    /// <summary>
    /// Only chat-kind filter events act here. The view type is stored, muted defense plates are
    /// switched to mute mode, and all plates are restacked.
    /// </summary>
    public void OnFilterSet(string playerId, string playerName, ChatPlayerFilter.ViewType type, ChatFilterMessage.KindOfLog log) {
        if (log == ChatFilterMessage.KindOfLog.Chat) {
            ChatPlayerFilter.Instance.SetViewType(playerId, playerName, type);
            FilterMutedMessage(_defensePlates);
            RepositionLogPlates(_allPlates);
            var plateHeight = GetPlatesHeight(_allPlates);
            var gridY = plateHeight + _uiGrid.transform.localPosition.y;
            var clipEnd = _scrollView.GetComponent<UIPanel>().finalClipRegion;
            var topBorder = clipEnd.y - clipEnd.w / 2;
            var delta = topBorder - gridY;
            // gridY is the stack's bottom edge in panel space, and topBorder is the lower edge of
            // the clip region. Example: clip centre 0 and height 400 give a lower edge of -200;
            // grid at 150 with a 300-high stack gives gridY -150 and delta -50. Since 300 exceeds
            // 200, the view moves by -50. A stack no taller than half the view resets position
            // instead.
            if (delta < 0 && -plateHeight > clipEnd.w / 2) {
                _scrollView.MoveRelative(new Vector3(0, delta));
            }
            else if (-plateHeight <= clipEnd.w / 2) {
                _scrollView.ResetPosition();
            }
            _scrollView.UpdateScrollbars();
        }
    }

    /// <summary>
    /// Each brag message is matched to the defense plate whose mail id equals its defenseMailId. A
    /// matched plate is removed from the working copy, so a second brag for the same plate is
    /// ignored. Lost defenses left without a brag get the nothing text; won defenses are left as
    /// they are.
    /// </summary>
    public static void AddBragMessages(List<DefenseLogPlate> defensePlates, List<MailMessage> bragMessagesList) {
        if (!Env.play.rules.gameState.gameSettingsData.BraggingEnabled) { return; }
        var lostDefensePlates = new List<DefenseLogPlate>(defensePlates);
        foreach (var mailMessage in bragMessagesList) {
            var defenseBragBody = JSONCodec.Decode<DefenseBragBody>(mailMessage.body);
            var defensePlate = lostDefensePlates.Find(p => p.Message.id == defenseBragBody.defenseMailId);
            if(defensePlate != null) {
                defensePlate.SetBragText(defenseBragBody.text);
                lostDefensePlates.Remove(defensePlate);
            }              
        }
        string noRevengeText = Strings.GetString("LID_NOTHING");
        foreach (var plate in lostDefensePlates) {
            if (!plate.DefenseWon) {
                plate.SetBragText(noRevengeText);
            }                
        }
    }


    /// <summary>
    /// Returns the bottom edge of the last plate minus spacing, which is 0 or negative; a null or
    /// empty list returns 0. It assumes RepositionLogPlates placed the plates, e.g. last plate
    /// height 80 centred at -130 gives -130 - 40 - 10 = -180.
    /// </summary>
    public static float GetPlatesHeight(List<BaseLogPlate> plates) {
        float height = 0;
        if (plates != null && plates.Count > 0) {
            var plate = plates.Last();
            height = plate.GetHeight() * plate.transform.localScale.y;
            var y = plate.transform.localPosition.y;
            height = y - height / 2 - SPACING;
        }
        return height;
    }

    /// <summary>
    /// Stacks plates top-down from y 0. Each plate is centred half its scaled height below the
    /// running y, which then drops by height plus spacing, so two plates of height 80 land at -40
    /// and -130.
    /// </summary>
    public static void RepositionLogPlates(IEnumerable<BaseLogPlate> plates) {
        float y = 0;
        foreach (var plate in plates) {
            var height = plate.GetHeight() * plate.transform.localScale.y;

            plate.transform.SetLocalPosition(0, y - height / 2);

            y -= height + SPACING;
        }
    }

    /// <summary>
    /// Only turns mute on; plates whose sender is no longer hidden or muted are not switched back
    /// here.
    /// </summary>
    public static void FilterMutedMessage(List<DefenseLogPlate> plates) {
        var cpf = ChatPlayerFilter.Instance;
        foreach (var plate in plates) {
            var viewType = cpf.GetViewType(plate.GetPlayerId());
            if (viewType == ChatPlayerFilter.ViewType.HIDDEN || viewType == ChatPlayerFilter.ViewType.MUTED) {
                plate.ToggleMuteMode(true);
            }
        }
    }

	/// <summary>
	/// Clears the grid and shows the loading state with the page switch hidden. The request is made
	/// only once the mail service reports it is idle.
	/// </summary>
	void GetMail(int page) {
		
		_page = page;
		
		_uiGrid.transform.DestroyChildren();
        _scrollView.ResetPosition();

		loadingPlate.SetActive(true);
		errorPlate.SetActive(false);
        pagesSwitch.SetActive(false);

		// Brag subjects are fetched along with the battles so they can be attached to defense
		// plates from the same page.
		var tags = new List<string> { "DefenseBrag", "Attack", "Defense", "ClanWars_Attacker", "ClanWars_Defender", "ClanWarsDefenseBrag" };
		
		var sequence = new ActionSequence(new ActionTrigger(() => Env.mail.IsInIdleState()),
			new ActionCall(() =>
		{
			Env.mail.GetMail(OnMailReceived, OnMailReceiveFailed, page, false, tags);
		}));
		sequence.Start();
	}

	public void OnMailReceiveFailed(){		
		loadingPlate.SetActive(false);
		errorPlate.SetActive(true);
		pagesSwitch.SetActive(false);
	}

    /// <summary>
    /// Stacking runs once at once and again after the frame ends, so height or scale changes made
    /// to the new plates during this frame are taken into account.
    /// </summary>
    IEnumerator UpdatePlatesCoroutine(List<BaseLogPlate> allPlates) {
        RepositionLogPlates(allPlates);
        yield return YieldWaiters.WaitForEndOfFrame;
        RepositionLogPlates(allPlates);
    }

	public void OnMailReceived(GetMailResponse response)
	{
        // Unity's overloaded == makes this true once the component is destroyed, so a reply
        // arriving after the page is gone does nothing.
        if (this == null || gameObject == null) { return; }

        if (response != null && response.messages != null  && gameObject.activeInHierarchy)
        {
            var messages = new List<MailMessage>(response.messages);
            // Newest first.
            messages.Sort((m1, m2) => m2.createDate.CompareTo(m1.createDate));

            var bragMessagesList = new List<MailMessage>();
            _defensePlates = new List<DefenseLogPlate>();
            _allPlates = new List<BaseLogPlate>();

            foreach (MailMessage mailMessage in messages)
            {
                // Subjects outside these cases get no plate.
                switch (mailMessage.subject)
                {
                    case "Attack":
                    case "ClanWars_Attacker":
                        {
                            var plate = AttackLogPlate.Create(_uiGrid.transform, mailMessage, _scrollView);
                            _allPlates.Add(plate);
                        }break;

                    case "Defense":
                    case "ClanWars_Defender":
                        {
                            var plate = DefenseLogPlate.Create(_uiGrid.transform, mailMessage, Env.play.rules.gameState.RevengedMails,
                                OnRevenge, _scrollView);
                            _defensePlates.Add(plate);
                            _allPlates.Add(plate);
                        }break;

                    case "DefenseBrag":
                    case "ClanWarsDefenseBrag":
                        {
                            bragMessagesList.Add(mailMessage);
                        }break;
                }
            }

            AddBragMessages(_defensePlates, bragMessagesList);

            FilterMutedMessage(_defensePlates);

            //zero scroll view to top
            _scrollView.panel.bottomAnchor.absolute = ScrollBottomOffset;
			_scrollView.panel.topAnchor.absolute = ScrollTopOffset;
			_scrollView.ResetPosition();

            // All received messages, brag messages included, are marked read.
            Env.mail.MarkAllAsReadTelbeto(response.messages);

            StartCoroutine(UpdatePlatesCoroutine(_allPlates));
        }
		
		loadingPlate.SetActive(false);
	    errorPlate.SetActive(false);
        pagesSwitch.SetActive(true);
        // nextPage shows only before the last page and prevPage only after the first. The label is
        // one-based with at least 1 total, e.g. page 0 of 0 total shows 1 of 1.
        nextPage.SetActive(response.page < response.totalPages - 1);
        prevPage.SetActive(response.page > 0);
        pagesLabel.nonLocalizedText = Strings.GetStringFormat("LID_BATTLELOG_PAGES", response.page + 1, 
            response.totalPages != 0 ? response.totalPages : 1);
	}

    /// <summary>
    /// Revenge costs one energy; without it, the energy dialog opens. Otherwise auto-resolving is
    /// turned off and a modal wait shows until FindOpponent answers for the original sender.
    /// </summary>
    void OnRevenge(MailMessage message) {
        Env.gameAnalytics.PROG__MATCH_MAKING(true);
        if (!Env.play.rules.CanConsumeEnergy(1)) {
            Env.gameAnalytics.PROG__MATCH_MAKING_FAIL(Analytics.Calculator.FindOpponentFailReason.NO_ENERGY);
            EnergyDialog.Create();
        }
        else {
            Env.netflow.DisableAutoResolver();
            DialogWait.ShowModal();
            string pvpFindCurrency = Env.play.rules.GetPvpFindCurrency();
            Env.play.FindOpponent(
                message.fromPlayerInfo.playerId,
                pvpFindCurrency,
                0,
                false,
                response => {
                    DialogWait.HideModal();
                    OnOpponentDataReceived(message, response);
                }
            );
        }
    }

    /// <summary>
    /// A locked opponent or missing stats ends in a dialog and turns auto-resolving back on.
    /// Otherwise the matchup screen opens with the response and the mail id.
    /// </summary>
    void OnOpponentDataReceived(MailMessage message, Game.Server.Cmd_findOpponent.Response response) {
        if (response.locked || response.opponentStats == null) {
            Env.gameAnalytics.PROG__MATCH_MAKING_FAIL(response.locked ? Analytics.Calculator.FindOpponentFailReason.LOCKED :
                                                                         Analytics.Calculator.FindOpponentFailReason.NOT_FOUND);
            StandardDialog.CreateOK(Strings.GetString("LID_CANNOT_REVENGE_TITLE"),
                                    Strings.GetString("LID_OPPONENT_IS_ONLINE"));
            Env.netflow.EnableAutoResolver();
        }
        else {
            Env.netflow.DisableAutoResolver();
            ScreensManager.Instance.SwitchTo<PVPMatchupScreen>(s => s.Setup(response, message.id));
        }
    }

    /// <summary>
    /// Relies on OnMailReceived showing nextPage and prevPage only when such a page exists.
    /// </summary>
    public void OnNextPage() {
        GetMail(_page + 1);
    }

    public void OnPrevPage() {
        GetMail(_page - 1);
    }
}

}

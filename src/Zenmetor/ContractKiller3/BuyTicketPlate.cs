/*
 * Builds one ticket plate from a prefab. Create picks the icon and title by ticket type, fills the
 * storey labels and wires the store buy button. Init then shows either the buy view or the
 * not-reached text, based on the per-floor high scores. A purchase invokes the supplied callback
 * with the ticket and calls SetEnabledForBuying on the button. RefreshBuyButton re-applies the
 * currency and price from the current rules.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class BuyTicketPlate : MonoBehaviour
	{
		
		/// <summary>
		/// The numeric value of each member selects both the icon file suffix and the entry in
		/// _ticketLids, so Gold is 0, Silver 1 and Bronze 2. Changing the order here or in the list
		/// mismatches the icon and the title.
		/// </summary>
		public enum Type
		{
			Gold,
			Silver,
			Bronze
		}
		
		private const string ICON_BASE_PATH = "GUI/Menu/Textures/EndlessMode/ticket{0}";
		private const string PREFAB_PATH = "GUI/Menu/Prefabs/BuyTicketPlate";
		
		private static readonly List<string> _ticketLids = new List<string>()
		{
			"LID_GOLD_TICKET",
			"LID_SILVER_TICKET",
			"LID_BRONZE_TICKET"
		};
		
		public UITexture ticketIcon;
		public GameObject buyButton;
		public LabelLocalization ticketTitleLabel;
		public LabelLocalization notReachedLabel;
		public LabelLocalization storeyLabel;
		public LabelLocalization scoreLabel;
		
		private StoreBuyButton _buyButton;
		private TicketRef _ticket;
		private System.Action<TicketRef> _onTicketBought;
		
		public static BuyTicketPlate Create(TicketRef ticket, Type type, System.Action<TicketRef> onTicketBought)
		{
			var go = Utils.LoadAndInstantiate(PREFAB_PATH);
			var plate = go.GetComponent<BuyTicketPlate>();
			
			// For example, Type.Silver formats the path as ".../ticket1".
			var icon = Utils.Load(string.Format(ICON_BASE_PATH, (int)type)) as Texture;
			plate.ticketIcon.mainTexture = icon;
			
			var buyButton = plate.buyButton.GetComponentInChildren<StoreBuyButton>();
			plate._buyButton = buyButton;
            plate._buyButton.Widget.depth = plate.ticketIcon.depth;
			plate._ticket = ticket;
			plate._onTicketBought = onTicketBought;
			
			// The storey text shows floor+1, so floor 2 appears as storey 3. The not-reached text
			// gets the unchanged floor.
			plate.storeyLabel.nonLocalizedText = Strings.GetStringFormat("LID_TICKET_STOREY_FORMAT", ticket.floor+1);
			plate.ticketTitleLabel.nonLocalizedText = Strings.GetString(_ticketLids[(int)type]);
			plate.notReachedLabel.nonLocalizedText = Strings.GetStringFormat("LID_TICKET_STOREY_NOT_REACHED_FORMAT", (ticket.floor));
			
			// Without a StoreBuyButton under buyButton, the plate is returned without price
			// wiring. RefreshBuyButton checks the same field.
			if (buyButton == null)
				return plate;
			
			plate.InitBuyButton();
			
			return plate;
		}
		
		/// <summary>
		/// Must follow Create, since it reads _ticket and _buyButton. A floor missing from the
		/// dictionary leaves floorScore at 0, which counts as not reached, the same as a stored
		/// zero score.
		/// </summary>
		public void Init(Dictionary<int, long> endlessModeHiScorePerFloor)
		{
			long floorScore;
			endlessModeHiScorePerFloor.TryGetValue(_ticket.floor, out floorScore);
			
			var hasReached = floorScore > 0;
			
			_buyButton.gameObject.SetActive(hasReached);
			notReachedLabel.gameObject.SetActive(!hasReached);
			storeyLabel.gameObject.SetActive(hasReached);
			scoreLabel.gameObject.SetActive(hasReached);
			
			if (hasReached)
			{
				scoreLabel.nonLocalizedText = Strings.GetStringFormat("LID_TICKET_SCORE_FORMAT", floorScore.ToString("n0"));
			}
		}
		
		public void RefreshBuyButton()
		{
			if (_buyButton != null)
				InitBuyButton();
		}
		
		private void InitBuyButton()
		{
			// In endless fast-forward mode the ticket is offered at price 0, otherwise at its own
			// price. The currency is read from the rules on every call, so a refresh picks up rule
			// changes.
			_buyButton.InitRegular(Env.play.rules.GetCurrencyRules().GetEndlessModeTicketCurrency(), Env.play.rules.IsEndlessFastForward() ? 0 : _ticket.price, (c, p) => {
				LangUtils.InvokeEvent(_onTicketBought, _ticket);
				_buyButton.SetEnabledForBuying();
			});
		}
	}
}

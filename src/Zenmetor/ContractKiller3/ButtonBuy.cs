/*
 * Shows a buy amount on a label and passes each press, with its currency and amount, to the
 * receiver given in Init. Init must run before OnPressed or SetLocked, because both read what Init
 * stored.
 */
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class ButtonBuy : MonoBehaviour
	{
		#region Unity Fields

		public LabelLocalization Number;
		
		public GameObject SCIcon;
		public GameObject HCIcon;
		public GameObject TCIcon;
		public GameObject FCIcon;

		public GameObject SCBackground;
		public GameObject HCBackground;
		public GameObject TCBackground;
		public GameObject FCBackground;

		#endregion


		#region Members

		private CurrencyRef _currency;
		private long _number;

		public IReceiver _receiver;

		#endregion
		
		
		#region Public Methods

		public void Init(CurrencyRef currency, long number, IReceiver receiver)
		{
			_currency = currency;
			_number = number;
			_receiver = receiver;

			SetCurrency(_currency);
			SetNumber(_number);
		}

		#endregion
		
		
		#region Unity Notification Methods

		public void OnPressed()
		{
			_receiver.OnBuyButtonPressed(_currency, _number);
		}

		#endregion
		
		
		#region Internals

		/// <summary>
		/// Locking replaces the amount with the localized locked text. Unlocking rebuilds the label
		/// from the amount saved in Init, so the caller does not need to pass it again.
		/// </summary>
		public void SetLocked(bool locked)
		{
			if (locked)
			{
				Number.nonLocalizedText = Strings.GetString("LID_LOCKED");
			}
			else
			{
				SetNumber(_number);
			}
		}
		
		private void SetCurrency(CurrencyRef currency)
		{
		}
		
		private void SetNumber(long number)
		{
			Number.nonLocalizedText = number.ToShortString();
		}
		
		#endregion
		
		
		#region Internals Classes

		/// <summary>
		/// The owner of the button implements this. It receives the same currency and amount that
		/// Init stored.
		/// </summary>
		public interface IReceiver
		{
			void OnBuyButtonPressed(CurrencyRef currency, long number);
		}

		#endregion
	}
}

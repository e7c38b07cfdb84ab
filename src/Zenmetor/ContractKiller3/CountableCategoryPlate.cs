/*
 * An equipment category plate that shows the player's amount of one countable item type, toggling
 * between a positive-amount view and a zero-amount view. It reads the amount on Start and on every
 * enable, and between those it listens for amount-change messages, keeping only those whose id
 * matches its type. It unsubscribes from all messages on destroy.
 */
using UnityEngine;
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	public class CountableCategoryPlate : EquipmentCategoryPlate, MessageCountableAmountChanged.ISubscriber
	{
		public CountableItemType CountableType;

		public GameObject AmountPositive;
		public GameObject AmountZero;
		public LabelLocalization AmountPositiveLabel;
		public LabelLocalization AmountZeroLabel;

		private string _countableId
		{
			get
			{
				return CountableItem.id(CountableType);
			}
		}

		public override void Start()
		{
			base.Start();
			RefreshAmount(Env.play.rules.GetAmount(_countableId));
			GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
		}

		private void OnEnable()
		{
			RefreshAmount(Env.play.rules.GetAmount(_countableId));
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll ( this );
		}

		public void OnCountableAmountChanged(string id, long amount)
		{
			if (id == _countableId)
			{
				RefreshAmount(amount);
			}
		}

		private void RefreshAmount(long amount)
		{
			// Both labels get the same animated count with thousands separators, so whichever view
			// is active shows the current amount.
			UIAnimationPresets.SetCountAndAnimate(AmountPositiveLabel, amount, f => f.ToString("n0"));
			UIAnimationPresets.SetCountAndAnimate(AmountZeroLabel, amount, f => f.ToString("n0"));

			bool positive = amount > 0;
			AmountPositive.SetActive(positive);
			AmountZero.SetActive(!positive);
		}
	}
}

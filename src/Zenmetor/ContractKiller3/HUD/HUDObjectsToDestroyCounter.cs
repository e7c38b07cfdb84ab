/*
 * Shows progress of a destroy-objects objective as localized current-of-total text. Depending on
 * the objective, the value is a destroyed count or a destroyed price. On gameplay load it picks up
 * the objective, or disables the object when there is none. Update then polls every frame and
 * rebuilds the text only when the value has changed.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	[RequireComponent(typeof(UILabel))]
	public class HUDObjectsToDestroyCounter : MonoBehaviour,
		GameplayLoadedMessage.ISubscriber
	{
		private LabelLocalization _label;

		private bool _priceText;
		
		private ObjectiveDestroyObject _objective;

		/// <summary>
		/// The initial -1 differs from the first value read, so that value gets written.
		/// </summary>
		private int _cachedValue = -1;
		private string _totalString = string.Empty;

		#region MonoBehaviour

		void Awake()
		{
			_label = GetComponent<LabelLocalization>();
			
			GameMessenger.Get<GameplayLoadedMessage>().Subscribe(this);
		}

		void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		void Update()
		{
			UpdateValue();
		}

		#endregion

		public void OnGameplayLoaded()
		{
			_objective = GameplayController.ObjectiveController.Objective as ObjectiveDestroyObject;
			if (_objective == null)
			{
				gameObject.SetActive(false);
				return;
			}

			_priceText =  _objective.NeedCalculatePrice;
			_totalString = _objective.ObjectsTotalCount.ToString("n0");
			
			UpdateValue();

			// This appends the first rendered text to the label's cache text.
			GetComponent<LabelTextCacher>().AdditionalCacheText += _label.nonLocalizedText;
		}

		private void UpdateValue()
		{
			if (_objective == null) return;

			// The price is truncated to an int for both the comparison and the display.
			int currentValue = _priceText ? (int) _objective.ObjectsDestroyedPrice : _objective.ObjectsDestroyed;
			if (_cachedValue != currentValue)
			{
				SetLabelValues(currentValue);
			}
		}

		private void SetLabelValues(int current)
		{
			_cachedValue = current;
			_label.nonLocalizedText = _priceText
				? Localization.Strings.GetStringFormat("LID_OBJECTS_DESTROYED_PRICE", current.ToString("n0"), _totalString)
				: Localization.Strings.GetStringFormat("LID_OBJECTS_DESTROYED_COUNT", current.ToString("n0"), _totalString);
		}
	}
}

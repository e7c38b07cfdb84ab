/*
 * Shows a DLC download error with a localized message and records a retry press, which callers
 * poll through RetryPressed after Init clears it.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class DLCDownloadErrorPlate : MonoBehaviour
	{
		public LabelLocalization errorLabel;

		private bool _retryPressed;
		public bool RetryPressed { get { return _retryPressed; } }

		public void Init()
		{
			_retryPressed = false;
		}

		public void SetVisible(bool visible)
		{
			gameObject.SetActive(visible);
		}

		public void SetErrorLabel(string message_id)
		{
			// With no label assigned, the message is dropped.
			if (errorLabel != null)
			{
				errorLabel.nonLocalizedText = Zenmetor.Localization.Strings.GetString(message_id);
			}
		}

		public void OnRetryPressed()
		{
			_retryPressed = true;
		}
	}
}

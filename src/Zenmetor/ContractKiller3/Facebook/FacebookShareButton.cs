/*
 * Adds a Facebook share button under this object for one story. Init does all the setup, and only
 * when sharing is allowed and a story is given. Otherwise _button stays null, and SetEnabled and
 * SetVisible do nothing.
 */
using Zenmetor.Facebook;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Facebook
{
	public class FacebookShareButton : MonoBehaviour
	{
		private const string PREFAB = "GUI/Menu/Prefabs/Facebook/FacebookShareButton";

		private UIButton _button;

		private EventDelegate _clickDelegate;

		private GameObject _prefab;

		private Story _story;

		public void Init(Story story)
		{
			if (Env.fb.sharingAllowed && story != null)
			{
				_story = story;
				_prefab = Utils.LoadAndInstantiate(PREFAB);
				_button = _prefab.GetComponentInChildren<UIButton>();
				// The instantiated prefab is parented to this transform. Destroy removes it again.
				Utils.PlaceUnder(_prefab, base.transform);
				_clickDelegate = new EventDelegate(OnClick);
				_button.onClick.Add(_clickDelegate);
			}
		}

		private void Destroy()
		{
			if (_prefab != null)
			{
				Object.Destroy(_prefab);
			}
		}

		public void SetEnabled(bool value)
		{
			if (_button != null)
			{
				_button.isEnabled = value;
			}
		}

		public void SetVisible(bool value)
		{
			if (_button != null)
			{
				_button.gameObject.SetActive(value);
			}
		}

		private void OnClick()
		{
			// A click hands the stored story to the Facebook share dialog with no callback.
			Env.fb.ShareWithDialog(_story, null);
		}
	}
}

/*
 * Hosts one tab of the clan screen and, on activation, shows one of two contents chosen by whether
 * the player is in a clan. Each content is instantiated lazily from its prefab, parented under
 * this page and cached. It is then stretched to the page by anchoring its widget's four sides to
 * the page's transform. Deactivate detaches the anchors and hides both cached contents before
 * calling the base class, while Activate calls the base class first.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// ClanScreenPage
	/// </summary>
	public class ClanScreenPage : ScreenPage
	{
		public enum PageType
		{
			OVERVIEW,
			BASE,
			COMBAT,
			MEMBERS,
			MANAGE,
			CLANBASE,
			CLANWARS,
			SEASON
		}

		public PageType TypeOfPage;
		public GameObject ContentInClanPrefab;
		public GameObject ContentNotInClanPrefab;

		private GameObject _contentInClan;
		private GameObject _contentNotInClan;
		private UIWidget _contentWidget;
		private UIWidget _widget;

		/// <summary>
		/// Returns the enum member's name, e.g. "SEASON" for PageType.SEASON.
		/// </summary>
		public override string GetPageName()
		{
			return TypeOfPage.ToString();
		}

		public override void Activate()
		{
			base.Activate();

			GameObject contentPrefab;
			GameObject contentGameObject;
			if (Env.clan.rules.IsInClan())
			{
				contentPrefab = ContentInClanPrefab;
				contentGameObject = _contentInClan;
			}
			else
			{
				contentPrefab = ContentNotInClanPrefab;
				contentGameObject = _contentNotInClan;
			}

			Transform parent = transform;

			// A content object is created only when none is cached for the current clan state and
			// a prefab is assigned. _contentWidget is taken from the newly created object, so it
			// refers to whichever content was instantiated last.
			if (contentGameObject == null && contentPrefab != null)
			{
				contentGameObject = Utils.Instantiate(contentPrefab);
				Utils.PlaceUnder(contentGameObject, parent);
				_contentWidget = contentGameObject.GetComponent<UIWidget>();
				if (Env.clan.rules.IsInClan())
				{
					_contentInClan = contentGameObject;
				}
				else
				{
					_contentNotInClan = contentGameObject;
				}
			}
			if (contentGameObject != null)
			{
				NGUITools.SetActive(contentGameObject.gameObject, true);
			}
			if (_contentWidget != null)
			{
				_contentWidget.leftAnchor.target = parent;
				_contentWidget.rightAnchor.target = parent;
				_contentWidget.bottomAnchor.target = parent;
				_contentWidget.topAnchor.target = parent;
				_contentWidget.ResetAnchors();
				_contentWidget.MarkAsChanged();
			}
		}

		public override void Deactivate()
		{
			// Clearing the targets and recomputing the anchors releases the content from this page
			// before it is hidden.
			if (_contentWidget != null)
			{
				_contentWidget.leftAnchor.target = null;
				_contentWidget.rightAnchor.target = null;
				_contentWidget.bottomAnchor.target = null;
				_contentWidget.topAnchor.target = null;
				_contentWidget.ResetAnchors();
				_contentWidget.UpdateAnchors();
				_contentWidget.MarkAsChanged();
			}

			if (_contentInClan != null)
			{
				NGUITools.SetActive(_contentInClan.gameObject, false);
			}
			if (_contentNotInClan != null)
			{
				NGUITools.SetActive(_contentNotInClan.gameObject, false);
			}

			base.Deactivate();
		}

		private void Awake()
		{
			_widget = GetComponent<UIWidget>();
		}
	}
}

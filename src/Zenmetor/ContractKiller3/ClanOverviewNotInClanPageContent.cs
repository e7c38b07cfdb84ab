/*
 * Runs the clan page for a player who has no clan. It lists random clans, searches clans by name
 * with paging, and opens dialogs to create a clan, view a clan or see invites. Random and search
 * requests share one set of panels: a progress circle while waiting, then either the filled list
 * with a trailing more-clans or page-switch element, or a status message from OnFailClanFounding.
 * _findInProcess marks a running request and is cleared on each success or failure callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3.Model;


namespace Zenmetor.ContractKiller3
{
	public class ClanOverviewNotInClanPageContent : MonoBehaviour
	{
		private const string JOIN_CLAN_PLATE_PATH = "GUI/Menu/Prefabs/Clan/JoinClanPlate";
		
		public GameObject FindGroupObject;
		public UIButton SearchButton;
		public UIInput SearchFieldInput;

		public GameObject ListOfClansObject;

		public GameObject ProgressCircle;
		public LabelLocalization StatusLabel;
		
		public GameObject MoreClansPlate;
		public GameObject PagesSwitch;
		public GameObject NextPage;
		public GameObject PrevPage;

		public UIScrollView ScrollView;
		public UIGrid UIGrid;

		private string _defaultSearchText = string.Empty;
		/// <summary>
		/// Set before each random or search request and cleared when it finishes. While it is set,
		/// Refresh skips sending a new random request.
		/// </summary>
		private bool _findInProcess;
		private DoRarely _timerDoRarely;
		private bool _searchAnimIn;
		private string _searchingValue = string.Empty;
		private int _numberPageOfClans;
		private bool _started;

		/// <summary>
		/// Unity calls OnEnable before Start on the first activation, so Start does the first load
		/// and later re-enables refresh here.
		/// </summary>
		private void OnEnable()
		{
			if (_started)
			{
				Refresh();
			}
		}
		
		private void Start()
		{
			_timerDoRarely = new DoRarely();
			_timerDoRarely.Reset();
			
			_defaultSearchText = Localization.Strings.GetString("LID_SEARCH_CLAN");
			SearchFieldInput.keyboardType = UIInput.KeyboardType.Default;
			SearchFieldInput.onValidate = UIUtil.InputValidationClanName;
			SearchFieldInput.characterLimit = Env.play.rules.consts.ClanNameLengthMax;
			SearchFieldInput.defaultText = _defaultSearchText;

			Refresh();
			
			_started = true;
		}
		
		private void Update()
		{
			// Toggles a trailing underscore on the placeholder at the 0.5 interval, which makes a
			// blinking cursor.
			if (_timerDoRarely.DoEvery(0.5f))
			{
				_searchAnimIn = !_searchAnimIn;
				SearchFieldInput.defaultText = _defaultSearchText + (_searchAnimIn ? "_" : string.Empty);
			}
		}

		public void OnSearchTap()
		{
			// Returns early only when the text is shorter than the minimum and no request is
			// running.
			if (SearchFieldInput.value.Length < Env.play.rules.consts.ClanNameLengthMin && !_findInProcess)
				return;
			
			// The query is kept in _searchingValue so that paging and the failure message can
			// still use it after the field is cleared.
			_searchingValue = SearchFieldInput.value;
			SearchFieldInput.value = string.Empty;
			
			_numberPageOfClans = 0;
			GetSeachingClansPage(_numberPageOfClans);
		}

		public void OnSearchInputChanged()
		{
			// The search button is enabled only once the text reaches ClanNameLengthMin
			// characters.
			var existMinLenght = true;
			
			if (SearchFieldInput.value.Length < Env.play.rules.consts.ClanNameLengthMin)
				existMinLenght = false;

			SearchButton.SetEnabled(existMinLenght);
		}

		public void OnNextPage()
		{
			_numberPageOfClans++;
			GetSeachingClansPage(_numberPageOfClans);
		}

		public void OnPrevPage()
		{
			// The page never goes below 0. OnNextPage has no upper bound and relies on the
			// NextPage button being hidden on the last page.
			if (_numberPageOfClans > 0)
			{
				_numberPageOfClans--;
				GetSeachingClansPage(_numberPageOfClans);
			}
		}
		
		public void OnGetRandomClansTap()
		{
			Refresh();
		}

		public void OnCreateClanTap()
		{
			ClanCreateDialog.Create();
		}

		public void OnMyInvitesTap()
		{
			// No disconnect alerts, because we searching for clans
			Env.netflow.DisableAutoResolver();
			DialogWait.ShowModal();
		    Env.clan.GetInvites(
			(requests) =>
			{
				DialogWait.HideModal();
				if (requests.Count() > 0)
				{
					ClanRequestsDialog.CreateRequestsOfClansDialog(requests);
				}
				else
				{
					ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_HAVENT_CLAN_INVITES);
				}
				// The auto resolver and the wait modal are restored in both the success and the
				// failure callback.
				Env.netflow.EnableAutoResolver();
			},
			() =>
			{
				DialogWait.HideModal();
				ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_CANT_GET_CLAN_INVITES);
				Env.netflow.EnableAutoResolver();
			});
		}

		private void GetSeachingClansPage(int pageNumber)
		{
			// The page size comes from reference data and is 5 when unset.
			int maxFoundedClansOnPage = RefUtils.GetIntOrDefault(Env.play.reference, "maxFoundedClansOnPage", 5);
			
			System.Action<IEnumerable<ClanState>, long> onSuccess = delegate(IEnumerable<ClanState> clanStates, long totalGroupsFound)
			{
				if (clanStates != null && clanStates.Count() > 0)
				{
					ProgressCircle.SetActive(false);
					StatusLabel.gameObject.SetActive(false);
					FindGroupObject.SetActive(true);
					ListOfClansObject.SetActive(true);
					
					PrevPage.SetActive(pageNumber > 0);
					// Next is offered only while more clans remain. With 5 per page and 12 found,
					// pages 0 and 1 (5 and 10 less than 12) show it, and page 2 (15) hides it.
					NextPage.SetActive((pageNumber + 1) * maxFoundedClansOnPage < totalGroupsFound);
					ClearScrollView();
					
					int i = 0;
					foreach (ClanState clanState in clanStates)
					{
						CreateClanPlate(clanState, i);
						++i;
					}
					
					// The page switch is moved into the grid after the plates, so Reposition lays
					// it out together with them.
					Utils.PlaceUnderAndApplyLayer(PagesSwitch, UIGrid.transform);
					PagesSwitch.SetActive(true);

					UIGrid.Reposition();
					ScrollView.ResetPosition();
					ScrollView.UpdateScrollbars();

					_findInProcess = false;
				}
				else
				{
					// An empty page is reported as a name-search miss, and the search group stays
					// visible while the list is hidden.
					OnFailClanFounding(ClanUIWarningsFlow.WARNING_TYPES.CANT_FIND_CLAN_BY_NAME);
					FindGroupObject.SetActive(true);
					ListOfClansObject.SetActive(false);
				}
			};
			
			System.Action onFail = delegate
			{
				OnFailClanFounding(ClanUIWarningsFlow.WARNING_TYPES.ERROR_ON_FIND_CLAN);
			};
			
			// The progress circle stays up and the search group stays hidden until a callback
			// arrives.
			_findInProcess = true;
			ProgressCircle.SetActive(true);
			StatusLabel.gameObject.SetActive(false);
			FindGroupObject.SetActive(false);

			Env.clan.SearchForClans(_searchingValue, pageNumber, maxFoundedClansOnPage, onSuccess, onFail);
		}

		private void Refresh()
		{
			SearchButton.SetEnabled(false);
			
			ProgressCircle.SetActive(true);
			StatusLabel.gameObject.SetActive(false);
			FindGroupObject.SetActive(false);

			SearchFieldInput.value = string.Empty;

			// If a request is already running, no new random request is sent, but the panels above
			// are still reset to the waiting state.
			if (!_findInProcess)
			{
				// The count comes from reference data and is 10 when unset.
				int randomClansCount = RefUtils.GetIntOrDefault(Env.play.reference, "maxCountClansInRandomGroup", 10);
				_findInProcess = true;
				DialogWait.ShowModal();
				Env.clan.GetRandomClans(randomClansCount, OnSuccessGetRandomClans, delegate
				{
					OnFailClanFounding(ClanUIWarningsFlow.WARNING_TYPES.ERROR_ON_FIND_CLAN);
					DialogWait.HideModal();
				});
			}
		}

		private void OnSuccessGetRandomClans(IEnumerable<ClanState> clanStates)
		{
			if ((clanStates != null) && (clanStates.Count() > 0))
			{
				ProgressCircle.SetActive(false);
				StatusLabel.gameObject.SetActive(false);
				FindGroupObject.SetActive(true);
				ListOfClansObject.SetActive(true);
				
				ClearScrollView();
				
				int i = 0;
				foreach (ClanState clanState in clanStates)
				{
					CreateClanPlate(clanState, i);
					++i;
				}
				
				Utils.PlaceUnderAndApplyLayer(MoreClansPlate, UIGrid.transform);
				MoreClansPlate.SetActive(true);

				UIGrid.Reposition();
				ScrollView.ResetPosition();
				ScrollView.UpdateScrollbars();

				_findInProcess = false;
			}
			else
			{
				OnFailClanFounding(ClanUIWarningsFlow.WARNING_TYPES.CANT_FIND_RANDOM_CLANS);
			}
			// The modal is hidden after both the filled and the empty outcome.
			DialogWait.HideModal();
		}

		private void OnFailClanFounding(ClanUIWarningsFlow.WARNING_TYPES errorType)
		{
			// The last search query is passed along with the warning type to build the status
			// text.
			StatusLabel.nonLocalizedText = ClanUIWarningsFlow.GetWarningMessage(errorType, _searchingValue);
			
			FindGroupObject.SetActive(true);
			ListOfClansObject.SetActive(false);
			ProgressCircle.SetActive(false);
			StatusLabel.gameObject.SetActive(true);

			_findInProcess = false;
		}

		private void CreateClanPlate(ClanState clanState, int index)
		{
			GameObject newItemObject = Utils.LoadAndInstantiate(JOIN_CLAN_PLATE_PATH);
			Utils.PlaceUnderAndApplyLayer(newItemObject, UIGrid.transform);
			JoinClanPlate resultControl = newItemObject.GetComponent<JoinClanPlate>();

			resultControl.Init(clanState, ScrollView, () =>
			{
			    // Tapping a plate opens the overview dialog for the clan captured here.
			    ClanOverviewDialog.Create(clanState);
			}, index);
		}

		private void ClearScrollView()
		{
			// The reusable trailing elements are moved out of the grid before its children are
			// destroyed, so they survive and can be placed back later.
			Utils.PlaceUnderAndApplyLayer(MoreClansPlate, transform);
			MoreClansPlate.SetActive(false);
			
			Utils.PlaceUnderAndApplyLayer(PagesSwitch, transform);
			PagesSwitch.SetActive(false);
			
			UnityExtensions.DestroyChildren(UIGrid.transform);
		}
	}
}

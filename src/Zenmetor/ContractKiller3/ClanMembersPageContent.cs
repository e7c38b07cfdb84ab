/*
 * Lists the members of the player's clan. On each enable, and on each clan-player-changed message,
 * it clears the grid, refills the clan name and member counts, creates one member plate per member
 * and lays them out. Tapping a plate opens the profile dialog for that member. The message
 * subscription is made in Start and removed in OnDestroy.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class ClanMembersPageContent : MonoBehaviour,
	MessageClanPlayerChanged.ISubscriber
	{
		private const string CLAN_MEMBER_PLATE_PATH = "GUI/Menu/Prefabs/Clan/ClanMemberPlate";

		public UIScrollView ScrollView;
		public UIGrid UIGrid;

		public LabelLocalization ClanNameLabel;
		public LabelLocalization MembersCount;
		public LabelLocalization MembersCountMax;

		private void Start()
		{
			GameMessenger.Get<MessageClanPlayerChanged>().Subscribe(this);
		}

		private void OnEnable()
		{
			Refresh();
		}

		private void OnDestroy()
		{
			GameMessenger.Get<MessageClanPlayerChanged>().Unsubscribe(this);
		}

		public void OnClanPlayerChanged(string playerId)
		{
			Refresh();
		}

		public void OnPerkButtonTap()
		{
		}

		private void Refresh()
		{
			UnityExtensions.DestroyChildren(UIGrid.transform);
			ScrollView.ResetPosition();

			ClanState clanState = Env.clan.rules.GetClanState();
			// Init data by clan state
			ClanNameLabel.nonLocalizedText = Localization.Strings.GetStringFormat("LID_CLAN_WITH_NAME", clanState.name);
			MembersCount.nonLocalizedText = clanState.members_count.ToString();
			// Shown next to MembersCount as a slash followed by the configured maximum.
			MembersCountMax.nonLocalizedText = "/" + Env.play.rules.consts.ClanMembersCountMax;

			int i = 0;
			// i is each plate's position in the list, which the plate uses to alternate
			// backgrounds.
			foreach (ClanMemberState clanMemberState in Env.clan.rules.GetClanMembers())
			{
				CreateClanMemberPlate(clanMemberState, i);
				++i;
			}
			
			// The grid is repositioned only after all plates exist. The scroll view is then reset
			// again so it fits the new content bounds.
			UIGrid.Reposition();
			ScrollView.ResetPosition();
			ScrollView.UpdateScrollbars();
		}

		private void CreateClanMemberPlate(ClanMemberState clanMemberState, int index)
		{
			GameObject newItemObject = Utils.LoadAndInstantiate(CLAN_MEMBER_PLATE_PATH);
			Utils.PlaceUnderAndApplyLayer(newItemObject, UIGrid.transform);
			ClanMemberPlate resultControl = newItemObject.GetComponent<ClanMemberPlate>();
			
			resultControl.Init(clanMemberState, ScrollView, () =>
			                   {
				// The clan state is read when the tap happens, not when the plate is built.
				PlayerProfileDialog.Create(clanMemberState, 
				                           Env.clan.rules.GetClanState());
			}, index);
		}
	}
}

/*
 * Serves every IClanAPI call from memory, using one fixed local player and a list of groups
 * generated at construction. Each call builds its response at once and applies any change to
 * _groups right away. Only then is the message handed to the delegate, after SIMULATED_DELAY
 * through DelayedCall, so state has already changed when the reply arrives. Group data in replies
 * comes from clones or fresh objects, and timeoutInSeconds is never read. Six request types throw
 * NotSupportedException, and the membership callbacks are accepted but never stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using zenmetor.Telbeto;
using Zenmetor.JSON;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class ClanAPIOffline : IClanAPI
	{
		/// <summary>
		/// Seconds before each delegate runs. Only the reply waits, so a second call made before
		/// the first reply already sees the first call's change.
		/// </summary>
		private const float SIMULATED_DELAY = 0.5f;

		/// <summary>
		/// The local player, id "42". Generated members get ids of the form id_N, so at start this
		/// player is in no group.
		/// </summary>
		private PlayerInfo _playerInfo;
		/// <summary>
		/// The one store every method reads and writes. CreateGroup keeps the caller's attributes
		/// list itself in here, so a later SetGroupAttributes edits that same list object.
		/// </summary>
		private List<GroupSummary> _groups;

		public ClanAPIOffline() {
			_playerInfo = CreatePlayer("42", "Trololo");
			// Five groups of three members. The generation counters are static, so a first
			// instance gets GUILD1 to GUILD5 with members id_1 to id_15, and a second instance
			// continues at GUILD6 and id_16.
			_groups = CreateGroups(5, 3);
		}

		/// <summary>
		/// Returns the stored object, not a copy. CreateGroup and SendJoinGroupRequest put this
		/// same reference into member lists, so edits to it show inside groups too.
		/// </summary>
		public PlayerInfo PlayerInfo { get { return _playerInfo; } }

		public void GetMyGroups(string groupType, GetMyGroupsMessage.OnResponse deleg, float? timeoutInSeconds) {
			GetMyGroupsResponse response = new GetMyGroupsResponse {
				status = TelbetoResponseStatus.SUCCESS,
				groups = GetPlayerGroups()
			};

			// Members are cleared on the clones only. groupSize keeps the stored count, so a reply
			// can say groupSize 5 with an empty members list.
			foreach (var group in response.groups) {
				group.members = new List<PlayerInfo>();
			}

			GetMyGroupsMessage message = new GetMyGroupsMessage(groupType) { response = response };

			DelayedCall.ExecuteAfterSeconds(() => { deleg(message); }, SIMULATED_DELAY);
		}

		/// <summary>
		/// Replies with every stored group in list order. groupType, the size bounds and
		/// maxGroupsReturned only go into the message and filter nothing.
		/// </summary>
		public void GetRandomGroups(string groupType, int groupSizeMin, int groupSizeMax, int maxGroupsReturned, GetRandomGroupsMessage.OnResponse deleg, float? timeoutInSeconds) {
			AssertThatPlayerNotInGroup();
			
			GetRandomGroupsResponse response = new GetRandomGroupsResponse {
				status = TelbetoResponseStatus.SUCCESS,
				groups = new List<GroupSummary>()
			};

			// Each group is cloned before its members are cleared, so _groups keeps its member
			// lists.
			foreach (GroupSummary group in _groups) {
				GroupSummary clonedGroup = CloneGroup(group);
				clonedGroup.members = new List<PlayerInfo>();
				response.groups.Add(clonedGroup);
			}

			GetRandomGroupsMessage message = new GetRandomGroupsMessage(groupType, groupSizeMin, groupSizeMax, maxGroupsReturned) {
				response = response
			};

			DelayedCall.ExecuteAfterSeconds(() => { deleg(message); }, SIMULATED_DELAY);
		}

		public void SearchForGroups(SearchForGroupsRequest.SearchType searchType, string searchString, string groupType, int pageSize, int pageIndex, SearchForGroupsMessage.OnResponse deleg, float? timeoutInSeconds) {
			// Names are matched as the search type asks. The reply holds the page asked for, and
			// the total counts every match.
			List<GroupSummary> found = _groups.FindAll(g => searchType == SearchForGroupsRequest.SearchType.STARTS_WITH
				? g.name.StartsWith(searchString, StringComparison.Ordinal) : g.name.Contains(searchString));

			// totalGroupsFound counts all matches before paging.
			SearchForGroupsResponse response = new SearchForGroupsResponse {
				status = TelbetoResponseStatus.SUCCESS,
				groups = new List<GroupSummary>(),
				totalGroupsFound = found.Count
			};

			// pageIndex is zero-based. With GUILD1 to GUILD5 all matching "GUILD" and pageSize 2,
			// pageIndex 1 skips 2 and takes GUILD3 and GUILD4, while pageIndex 2 gives only
			// GUILD5. An empty searchString matches every group.
			foreach (GroupSummary group in found.Skip(pageIndex * pageSize).Take(pageSize)) {
				GroupSummary clonedGroup = CloneGroup(group);
				clonedGroup.members = new List<PlayerInfo>();
				response.groups.Add(clonedGroup);
			}

			SearchForGroupsMessage message = new SearchForGroupsMessage(searchType, searchString, groupType, pageSize, pageIndex) { response = response };

			DelayedCall.ExecuteAfterSeconds(() => { deleg(message); }, SIMULATED_DELAY);
		}

		/// <summary>
		/// On a name clash the failure travels in the response status and nothing is thrown.
		/// ownerAbandonBehaviour is only recorded in the message.
		/// </summary>
		public void CreateGroup(string groupName, string groupType, List<GroupAttribute> attributes, bool isGroupOpen, CreateGroupRequest.OwnerAbandonBehaviour ownerAbandonBehaviour, CreateGroupMessage.OnResponse deleg, float? timeoutInSeconds) {
			AssertThatPlayerNotInGroup();

			GroupSummary groupSummary;

			CreateGroupMessage message = new CreateGroupMessage(groupName, groupType, attributes, isGroupOpen, ownerAbandonBehaviour) { response = new CreateGroupResponse { status = TelbetoResponseStatus.SUCCESS } };

			// Exact, case-sensitive match on name across groups of any type, so "guild1" does not
			// clash with GUILD1.
			if (_groups.Find(g => g.name == groupName) != null) {
				message.response.status = TelbetoResponseStatus.FAILURE;
				message.response.description = "Group with this name already exist";
			} else {

				groupSummary = new GroupSummary {
					name = groupName,
					type = groupType,
					attributes = attributes,
					isOpen = isGroupOpen
				};

				// The new group gets 4 generated members beside the player, its owner. That makes
				// groupSize 5.
				groupSummary.members = CreateGroupMembers(4);
				groupSummary.members.Add(_playerInfo);
				// With the player as owner, LeaveGroup later finds this group through
				// GetUserOwnedGroup and deletes it whole.
				groupSummary.ownerPlayerInfo = _playerInfo;
				groupSummary.groupSize = groupSummary.members.Count;
				// Appended last, so it follows the generated groups in search and random replies.
				// The reply does not carry the new group.
				_groups.Add(groupSummary);
			}

			DelayedCall.ExecuteAfterSeconds(() => { deleg(message); }, SIMULATED_DELAY);
		}

		/// <summary>
		/// groupName and groupType do not pick the group; the player's own id does.
		/// </summary>
		public void LeaveGroup(string groupName, string groupType, LeaveGroupMessage.OnResponse deleg, float? timeoutInSeconds) {
			AssertThatPlayerInGroup();

			// Ownership is checked first. An owned group leaves _groups with all its members,
			// while in any other group only the player is taken out.
			GroupSummary userGroup = GetUserOwnedGroup(PlayerInfo.playerId);
			if (userGroup != null) {
				_groups.Remove(userGroup);
			} else {
				// With no owned group and no membership this gives null.
				userGroup = GetGroupWithUser(PlayerInfo.playerId);
				userGroup.members.RemoveAll(m => m.playerId == PlayerInfo.playerId);
				// groupSize is recomputed from the list here and after every member change, so for
				// stored groups it stays equal to members.Count.
				userGroup.groupSize = userGroup.members.Count;
			}

			LeaveGroupMessage message = new LeaveGroupMessage(groupName, groupType) { response = new LeaveGroupResponse { status = TelbetoResponseStatus.SUCCESS } };

			DelayedCall.ExecuteAfterSeconds(() => { deleg(message); }, SIMULATED_DELAY);
		}

		public void ChangeGroupName(string groupName, string groupType, string newGroupName, ChangeGroupNameMessage.OnResponse deleg, float? timeoutInSeconds) {
			AssertThatPlayerInGroup();

			GroupSummary groupSummary;

			ChangeGroupNameMessage message = new ChangeGroupNameMessage(groupName, groupType, newGroupName) { response = new ChangeGroupNameResponse { status = TelbetoResponseStatus.SUCCESS } };

			// The group is looked up by its current name before the clash check.
			groupSummary = _groups.Find(g => g.name == groupName);
			// Renaming a group to its own name fails, since this finds the group itself. A clash
			// with any other group's name fails the same way.
			if (_groups.Find(g => g.name == newGroupName) != null) {
				message.response.status = TelbetoResponseStatus.FAILURE;
				message.response.description = "Group with this name already exist";
			} else {
				// Renamed in place, so clones handed out earlier keep the old name.
				groupSummary.name = newGroupName;
			}

			DelayedCall.ExecuteAfterSeconds(() => { deleg(message); }, SIMULATED_DELAY);
		}

		public void RemovePlayerFromGroup(string groupName, string groupType, string playerId, RemovePlayerFromGroupMessage.OnResponse deleg, float? timeoutInSeconds) {
			// The group is found by groupName. An unknown groupName
			// gives null here.
			GroupSummary groupSummary = _groups.Find(g => g.name == groupName);
			// A playerId that is not a member gives null here. Remove(null) then removes nothing,
			// groupSize stays the same and the reply still reports SUCCESS.
			PlayerInfo playerInfo = groupSummary.members.Find(m => m.playerId == playerId);

			RemovePlayerFromGroupMessage message = new RemovePlayerFromGroupMessage(groupName, groupType, playerId) { response = new RemovePlayerFromGroupResponse { status = TelbetoResponseStatus.SUCCESS } };

			groupSummary.members.Remove(playerInfo);
			groupSummary.groupSize = groupSummary.members.Count;

			DelayedCall.ExecuteAfterSeconds(() => { deleg(message); }, SIMULATED_DELAY);
		}

		public void SetGroupAttributes(string groupName, string groupType, List<GroupAttribute> attributes, SetGroupAttributesMessage.OnResponse deleg, float? timeoutInSeconds) {
			AssertThatPlayerInGroup();

			// Each attribute given takes the place of the group's one of that name; the others stay.
			GroupSummary groupSummary = _groups.Find(g => g.name == groupName);
			// Example: a group holding [desc, rank] given [desc] ends as [rank, desc], since a
			// replaced attribute moves to the end. A name given twice keeps only its last value.
			foreach (GroupAttribute attribute in attributes) {
				groupSummary.attributes.RemoveAll(a => a.name == attribute.name);
				groupSummary.attributes.Add(attribute);
			}

			SetGroupAttributesMessage message = new SetGroupAttributesMessage(groupName, groupType, attributes) { response = new SetGroupAttributesResponse { status = TelbetoResponseStatus.SUCCESS } };

			DelayedCall.ExecuteAfterSeconds(() => { deleg(message); }, SIMULATED_DELAY);
		}

		/// <summary>
		/// The join happens at once, with no pending request, and maxGroupSize is only recorded. A
		/// second call adds the player again, and groupSize counts both entries.
		/// </summary>
		public void SendJoinGroupRequest(string groupName, string groupType, int maxGroupSize, SendJoinGroupRequestMessage.OnResponse deleg, float? timeoutInSeconds) {
			GroupSummary groupSummary = _groups.Find(g => g.name == groupName);
			groupSummary.members.Add(PlayerInfo);
			groupSummary.groupSize = groupSummary.members.Count;

			SendJoinGroupRequestMessage message = new SendJoinGroupRequestMessage(groupName, groupType, maxGroupSize) { response = new SendJoinGroupRequestResponse { status = TelbetoResponseStatus.SUCCESS } };

			DelayedCall.ExecuteAfterSeconds(() => { deleg(message); }, SIMULATED_DELAY);
		}

		/// <summary>
		/// Every member is listed in one page, as a new PlayerInfo with only id and nickname and an
		/// empty attribute list. attributeNames, pageNumber and pageSize only go into the message.
		/// </summary>
		public void GetPaginatedGroupMemberAttributes(string groupName, string groupType, List<string> attributeNames, int pageNumber, int pageSize, GetPaginatedGroupMemberAttributesMessage.OnResponse deleg, float? timeoutInSeconds) {
			GroupSummary groupSummary = _groups.Find(g => g.name == groupName);
			var attributes = new List<PlayerAndAttributes>();
			foreach (PlayerInfo playerInfo in groupSummary.members) {
				attributes.Add(new PlayerAndAttributes {
					playerInfo = new PlayerInfo(playerInfo.playerId, playerInfo.nickName),
					attributes = new List<PlayerAttribute>()
				});
			}

			GetPaginatedGroupMemberAttributesMessage message = new GetPaginatedGroupMemberAttributesMessage(groupName, groupType, attributeNames, pageNumber, pageSize) { response = new GetPaginatedGroupMemberAttributesResponse { status = TelbetoResponseStatus.SUCCESS }};
			message.response.playersAndAttributes = attributes;

			DelayedCall.ExecuteAfterSeconds(() => { deleg(message); }, SIMULATED_DELAY);
		}

		/// <summary>
		/// Stores nothing and only replies SUCCESS, which fits GetPaginatedGroupMemberAttributes
		/// returning empty attribute lists.
		/// </summary>
		public void SetGroupMemberAttributes(string groupName, string groupType, List<string> playerIds, List<PlayerAttribute> attributes, SetGroupMemberAttributesMessage.OnResponse deleg, float? timeoutInSeconds) {
			AssertThatPlayerInGroup();
			SetGroupMemberAttributesMessage message = new SetGroupMemberAttributesMessage(groupName, groupType, playerIds, attributes) { response = new SetGroupMemberAttributesResponse { status = TelbetoResponseStatus.SUCCESS } };

			DelayedCall.ExecuteAfterSeconds(() => { deleg(message); }, SIMULATED_DELAY);
		}

		/// <summary>
		/// Both callbacks are dropped, and this class raises no membership notifications.
		/// </summary>
		public void AddGroupMembershipModifiedCallback(zenmetor.Telbeto.Telbeto.OnGroupMembershipModifiedNotification deleg) {}
		public void RemoveGroupMembershipModifiedCallback(zenmetor.Telbeto.Telbeto.OnGroupMembershipModifiedNotification deleg) {}

		/// <summary>
		/// This and the five other NotSupportedException members throw from the call itself, so
		/// their delegates are never called.
		/// </summary>
		public void GetReceivedJoinGroupRequests(string groupType, GetReceivedJoinGroupRequestsMessage.OnResponse deleg, float? timeoutInSeconds) {
			throw new NotSupportedException();
		}

		public void DeleteJoinGroupRequest(string requestId, DeleteJoinGroupRequestMessage.OnResponse deleg, float? timeoutInSeconds) {
			throw new NotSupportedException();
		}

		public void SendJoinGroupInvite(string groupName, string groupType, string playerId, long expirationInMillis, SendJoinGroupInviteMessage.OnResponse deleg, float? timeoutInSeconds) {
			throw new NotSupportedException();
		}

		public void GetMyReceivedGroupInvites(string groupType, GetMyReceivedGroupInvitesMessage.OnResponse deleg, float? timeoutInSeconds) {
			throw new NotSupportedException();
		}

		public void GetGroupsAttributes(List<GroupDescriptor> groups, GetGroupsAttributesMessage.OnResponse deleg, float? timeoutInSeconds) {
			throw new NotSupportedException();
		}

		public void GetGroupAttributes(string groupName, string groupType, List<string> attributeNames, GetGroupAttributesMessage.OnResponse deleg, float? timeoutInSeconds) {
			// The group's kept attributes of the names asked for, from a clone, so that changes the
			// caller makes never reach _groups. A name never set is left out.
			GroupSummary clonedGroup = CloneGroup(_groups.Find(g => g.name == groupName));

			// Results follow the group's stored attribute order, not the order of attributeNames,
			// and a name listed twice still yields one entry.
			GetGroupAttributesMessage message = new GetGroupAttributesMessage(groupName, groupType, attributeNames) { response = new GetGroupAttributesResponse {
				status = TelbetoResponseStatus.SUCCESS,
				attributes = clonedGroup.attributes.FindAll(a => attributeNames.Contains(a.name))
			} };

			DelayedCall.ExecuteAfterSeconds(() => { deleg(message); }, SIMULATED_DELAY);
		}

		public void DeleteJoinGroupInvite(string invitiationId, DeleteJoinGroupInviteMessage.OnResponse deleg, float? timeoutInSeconds) {
			throw new NotSupportedException();
		}

		private void AssertThatPlayerInGroup() {
		}

		private void AssertThatPlayerNotInGroup() {
		}

		private bool PlayerIsInSomeGroup() {
			// Ownership and membership are checked separately: a generated group's owner is one of
			// its members, a created group's is the player.
			bool isOwner = GetUserOwnedGroup(PlayerInfo.playerId) != null;
			bool isMember = GetGroupWithUser(PlayerInfo.playerId) != null;
			return isOwner || isMember;
		}

		/// <summary>
		/// Returns the first group whose owner has this id. Removing the owner from members leaves
		/// ownerPlayerInfo in place, so that player still counts as owner.
		/// </summary>
		private GroupSummary GetUserOwnedGroup(string playerId) {
			return _groups.Find(g => g.ownerPlayerInfo.playerId == playerId);
		}

		/// <summary>
		/// Scans in list order, so a player in several groups leaves only the earliest one per
		/// LeaveGroup call.
		/// </summary>
		private GroupSummary GetGroupWithUser(string playerId) {
			foreach (GroupSummary group in _groups) {
				if (group.members.Find(m => m.playerId == playerId) != null) {
					return group;
				}
			}
			return null;
		}

		#region Players and groups generation
		private static PlayerInfo CreatePlayer(string id, string name) {
			return new PlayerInfo {
				playerId = id,
				nickName = name
			};
		}

		private static List<GroupSummary> CreateGroups(int groupsCount, int membersInGroupCount) {
			List<GroupSummary> result = new List<GroupSummary>();
			for (int i = 0; i < groupsCount; ++i) {
				result.Add(CreateGroup(membersInGroupCount));
			}

			return result;
		}

		private static GroupSummary CreateGroup(int membersCount) {
			GroupSummary groupSummary = new GroupSummary {
				name = GenerateGuildName(),
				type = "clan",
				groupSize = membersCount,
				isOpen = true,
				attributes = new List<GroupAttribute> { new GroupAttribute("desc", GenerateGuildDescription())}
			};

			groupSummary.members = CreateGroupMembers(membersCount);
			// Random.Range with int bounds excludes the upper bound, so the owner is one of
			// members 0 to Count-1. membersCount must be at least 1 for that index to exist.
			groupSummary.ownerPlayerInfo = groupSummary.members[UnityEngine.Random.Range(0, groupSummary.members.Count)];

			return groupSummary;
		}

		private static List<PlayerInfo> CreateGroupMembers(int count) {
			List<PlayerInfo> result = new List<PlayerInfo>();
			for (int i = 0; i < count; ++i) {
				result.Add(CreatePlayer(GeneratePlayerId(), GeneratePlayerName()));
			}
			return result;
		}

		/// <summary>
		/// Counters shared by every instance and never reset. Each generator call uses the current
		/// value, then adds one.
		/// </summary>
		private static int _guildNameParam = 1;

		private static string GenerateGuildName() {
			return string.Format("GUILD{0}", _guildNameParam++);
		}

		private static int _guildDescriptionParam = 1;

		private static string GenerateGuildDescription() {
			return string.Format("Description_{0}", _guildDescriptionParam++);
		}

		private static int _playerIdParam = 1;

		/// <summary>
		/// The id and name counters are separate, but CreateGroupMembers calls both generators in
		/// pairs. So id_7 goes with Player_7 as long as neither is called alone elsewhere.
		/// </summary>
		public static string GeneratePlayerId() {
			return string.Format("id_{0}", _playerIdParam++);
		}

		private static int _playerNameParam = 1;

		public static string GeneratePlayerName() {
			return string.Format("Player_{0}", _playerNameParam++);
		}

		#endregion

		/// <summary>
		/// The else-if keeps a group the player both owns and belongs to, such as one from
		/// CreateGroup, from being added twice.
		/// </summary>
		private List<GroupSummary> GetPlayerGroups() {
			List<GroupSummary> result = new List<GroupSummary>();

			foreach (GroupSummary group in _groups) {
				if (group.ownerPlayerInfo.playerId == _playerInfo.playerId) {
					result.Add(CloneGroup(group));
				}
				else if (group.members.Find(member => member.playerId == _playerInfo.playerId) != null) {
						result.Add(CloneGroup(group));
				}
			}

			return result;
		}

		/// <summary>
		/// Deep copy through a JSON encode and decode, so the clone's member and attribute lists
		/// are new objects and edits on it never reach _groups.
		/// </summary>
		private static GroupSummary CloneGroup(GroupSummary group) {
			string str = JSONCodec.Encode(group, false);
			return JSONCodec.Decode<GroupSummary>(str, "Zenmetor.ContractKiller3.Game.Server.");
		}
	}
}

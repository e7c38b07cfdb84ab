/*
 * Each member makes one call on zenmetor.Telbeto.Telbeto.Instance with the same arguments in the
 * same order, so replies, errors and timeouts all come from that singleton. The class keeps no
 * fields and reads Instance anew on every call, so it holds no state of its own and does nothing
 * at construction.
 */
using System.Collections.Generic;
using Zenmetor;
using Zenmetor.ContractKiller3.Model;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Online clan API that forwards every call unchanged to the shared Telbeto instance. Responses
	/// arrive through the given delegate, and no call checks its arguments or the reply here.
	/// </summary>
	public class ClanAPITelbeTo : IClanAPI
	{
		/// <summary>
		/// This is read from the Telbeto singleton on each access and never cached, so it always
		/// reflects the player that Telbeto currently holds.
		/// </summary>
		public PlayerInfo PlayerInfo { get { return zenmetor.Telbeto.Telbeto.Instance.playerInfo; } }

		/// <summary>
		/// A null timeoutInSeconds is passed on as null, so the timeout used is whatever Telbeto
		/// applies.
		/// </summary>
		public void GetMyGroups(string groupType, GetMyGroupsMessage.OnResponse deleg, float? timeoutInSeconds) {
			zenmetor.Telbeto.Telbeto.Instance.GetMyGroups(groupType, deleg, timeoutInSeconds);
		}


		/// <summary>
		/// groupSizeMin, groupSizeMax and maxGroupsReturned reach Telbeto as given. ClanAPIOffline
		/// ignores all three and replies with every stored group, so offline runs do not exercise
		/// these limits.
		/// </summary>
		public void GetRandomGroups(string groupType, int groupSizeMin, int groupSizeMax, int maxGroupsReturned, GetRandomGroupsMessage.OnResponse deleg, float? timeoutInSeconds) {
			zenmetor.Telbeto.Telbeto.Instance.GetRandomGroups(groupType, groupSizeMin, groupSizeMax, maxGroupsReturned, deleg, timeoutInSeconds);
		}

		/// <summary>
		/// Offline, pageIndex 0 is the first page and totalGroupsFound counts matches before
		/// paging. Here both come from Telbeto's reply.
		/// </summary>
		public void SearchForGroups(SearchForGroupsRequest.SearchType searchType, string searchString, string groupType, int pageSize, int pageIndex, SearchForGroupsMessage.OnResponse deleg, float? timeoutInSeconds) {
			zenmetor.Telbeto.Telbeto.Instance.SearchForGroups(searchType, searchString, groupType, pageSize, pageIndex, deleg, timeoutInSeconds);
		}

		/// <summary>
		/// ownerAbandonBehaviour only takes effect through Telbeto. ClanAPIOffline just records it
		/// in the message.
		/// </summary>
		public void CreateGroup(string groupName, string groupType, List<GroupAttribute> attributes, bool isGroupOpen, CreateGroupRequest.OwnerAbandonBehaviour ownerAbandonBehaviour, CreateGroupMessage.OnResponse deleg, float? timeoutInSeconds) {
			zenmetor.Telbeto.Telbeto.Instance.CreateGroup(groupName, groupType, attributes, isGroupOpen, ownerAbandonBehaviour, deleg, timeoutInSeconds);
		}

		/// <summary>
		/// groupName and groupType are sent on here, while ClanAPIOffline ignores them and picks
		/// the group from the player's id.
		/// </summary>
		public void LeaveGroup(string groupName, string groupType, LeaveGroupMessage.OnResponse deleg, float? timeoutInSeconds) {
			zenmetor.Telbeto.Telbeto.Instance.LeaveGroup(groupName, groupType, deleg, timeoutInSeconds);
		}

		public void ChangeGroupName(string groupName, string groupType, string newGroupName, ChangeGroupNameMessage.OnResponse deleg, float? timeoutInSeconds) {
			zenmetor.Telbeto.Telbeto.Instance.ChangeGroupName(groupName, groupType, newGroupName, deleg, timeoutInSeconds);
		}

		/// <summary>
		/// ClanAPIOffline removes the member at once and reports SUCCESS even for an unknown
		/// playerId. Here the outcome is whatever Telbeto replies.
		/// </summary>
		public void RemovePlayerFromGroup(string groupName, string groupType, string playerId, RemovePlayerFromGroupMessage.OnResponse deleg, float? timeoutInSeconds) {
			zenmetor.Telbeto.Telbeto.Instance.RemovePlayerFromGroup(groupName, groupType, playerId, deleg, timeoutInSeconds);
		}

		public void SetGroupAttributes(string groupName, string groupType, List<GroupAttribute> attributes, SetGroupAttributesMessage.OnResponse deleg, float? timeoutInSeconds) {
			zenmetor.Telbeto.Telbeto.Instance.SetGroupAttributes(groupName, groupType, attributes, deleg, timeoutInSeconds);
		}

		/// <summary>
		/// ClanAPIOffline adds the player to the group immediately. Here the call sends a request,
		/// and its outcome is whatever Telbeto replies.
		/// </summary>
		public void SendJoinGroupRequest(string groupName, string groupType, int maxGroupSize, SendJoinGroupRequestMessage.OnResponse deleg, float? timeoutInSeconds) {
			zenmetor.Telbeto.Telbeto.Instance.SendJoinGroupRequest(groupName, groupType, maxGroupSize, deleg, timeoutInSeconds);
		}

		/// <summary>
		/// pageNumber and pageSize are passed on. ClanAPIOffline ignores them and returns every
		/// member with empty attributes.
		/// </summary>
		public void GetPaginatedGroupMemberAttributes(string groupName, string groupType, List<string> attributeNames, int pageNumber, int pageSize, GetPaginatedGroupMemberAttributesMessage.OnResponse deleg, float? timeoutInSeconds) {
			zenmetor.Telbeto.Telbeto.Instance.GetPaginatedGroupMemberAttributes(groupName, groupType, attributeNames, pageNumber, pageSize, deleg, timeoutInSeconds);
		}

		/// <summary>
		/// ClanAPIOffline stores nothing for this call, so member attributes set there are never
		/// read back.
		/// </summary>
		public void SetGroupMemberAttributes(string groupName, string groupType, List<string> playerIds, List<PlayerAttribute> attributes, SetGroupMemberAttributesMessage.OnResponse deleg, float? timeoutInSeconds) {
			zenmetor.Telbeto.Telbeto.Instance.SetGroupMemberAttributes(groupName, groupType, playerIds, attributes, deleg, timeoutInSeconds);
		}

		/// <summary>
		/// The Add and Remove calls on ClanAPIOffline do nothing, so a handler only gets
		/// notifications through this class.
		/// </summary>
		public void AddGroupMembershipModifiedCallback(zenmetor.Telbeto.Telbeto.OnGroupMembershipModifiedNotification deleg) {
			zenmetor.Telbeto.Telbeto.Instance.AddGroupMembershipModifiedCallback(deleg);
		}

		public void RemoveGroupMembershipModifiedCallback(zenmetor.Telbeto.Telbeto.OnGroupMembershipModifiedNotification deleg) {
			zenmetor.Telbeto.Telbeto.Instance.RemoveGroupMembershipModifiedCallback(deleg);
		}

		/// <summary>
		/// This call and the next five reach Telbeto here, but ClanAPIOffline throws
		/// NotSupportedException for each, so code that must run on both cannot use them offline.
		/// </summary>
		public void GetReceivedJoinGroupRequests(string groupType, GetReceivedJoinGroupRequestsMessage.OnResponse deleg, float? timeoutInSeconds) {
			zenmetor.Telbeto.Telbeto.Instance.GetReceivedJoinGroupRequests(groupType, deleg, timeoutInSeconds);
		}

		public void DeleteJoinGroupRequest(string requestId, DeleteJoinGroupRequestMessage.OnResponse deleg, float? timeoutInSeconds) {
			zenmetor.Telbeto.Telbeto.Instance.DeleteJoinGroupRequest(requestId, deleg, timeoutInSeconds);
		}
		public void SendJoinGroupInvite(string groupName, string groupType, string playerId, long expirationInMillis, SendJoinGroupInviteMessage.OnResponse deleg, float? timeoutInSeconds) {
			zenmetor.Telbeto.Telbeto.Instance.SendJoinGroupInvite(groupName, groupType, playerId, expirationInMillis, deleg, timeoutInSeconds);
		}

		public void GetMyReceivedGroupInvites(string groupType, GetMyReceivedGroupInvitesMessage.OnResponse deleg, float? timeoutInSeconds) {
			zenmetor.Telbeto.Telbeto.Instance.GetMyReceivedGroupInvites(groupType, deleg, timeoutInSeconds);
		}

		public void GetGroupsAttributes(List<GroupDescriptor> groups, GetGroupsAttributesMessage.OnResponse deleg, float? timeoutInSeconds) {
			zenmetor.Telbeto.Telbeto.Instance.GetGroupsAttributes(groups, deleg, timeoutInSeconds);
		}

		public void DeleteJoinGroupInvite(string invitiationId, DeleteJoinGroupInviteMessage.OnResponse deleg, float? timeoutInSeconds) {
			zenmetor.Telbeto.Telbeto.Instance.DeleteJoinGroupInvite(invitiationId, deleg, timeoutInSeconds);
		}
		
		/// <summary>
		/// ClanAPIOffline answers this from a clone, keeping only attributes already set under the
		/// requested names.
		/// </summary>
		public void GetGroupAttributes(string groupName, string groupType, List<string> attributeNames, GetGroupAttributesMessage.OnResponse deleg, float? timeoutInSeconds) {
			zenmetor.Telbeto.Telbeto.Instance.GetGroupAttributes(groupName, groupType, attributeNames, deleg, timeoutInSeconds);
		}
	}
}

/*
 * Declares the group operations used for clans: finding, creating and leaving groups, editing
 * group and member attributes, and handling join requests and invites. Every method returns void
 * and takes a response delegate, so results come back through that delegate. Most also take an
 * optional timeout in seconds, and null passes no timeout at all.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Most calls identify a group by groupName together with groupType.
    /// </summary>
    public interface IClanAPI
    {
        zenmetor.Telbeto.PlayerInfo PlayerInfo { get; }

        /// <summary>
        /// Lists groups by groupType alone, with no group name.
        /// </summary>
        void GetMyGroups( string groupType, zenmetor.Telbeto.GetMyGroupsMessage.OnResponse deleg, float? timeoutInSeconds );
        /// <summary>
        /// The size bounds and the result cap are passed on as given. Any check that min is at most
        /// max is left to the implementation.
        /// </summary>
        void GetRandomGroups( string groupType, int groupSizeMin, int groupSizeMax, int maxGroupsReturned, zenmetor.Telbeto.GetRandomGroupsMessage.OnResponse deleg, float? timeoutInSeconds );
        /// <summary>
        /// Paged by pageIndex, while GetPaginatedGroupMemberAttributes pages by pageNumber. Whether
        /// each counts from zero is set by the implementation.
        /// </summary>
        void SearchForGroups( zenmetor.Telbeto.SearchForGroupsRequest.SearchType searchType, string searchString, string groupType, int pageSize, int pageIndex, zenmetor.Telbeto.SearchForGroupsMessage.OnResponse deleg, float? timeoutInSeconds );
        /// <summary>
        /// Attributes, openness and the owner-abandon behaviour are all fixed in this one call. The
        /// behaviour is an enum of the Telbeto CreateGroupRequest type.
        /// </summary>
        void CreateGroup( string groupName, string groupType, List<zenmetor.Telbeto.GroupAttribute> attributes, bool isGroupOpen, zenmetor.Telbeto.CreateGroupRequest.OwnerAbandonBehaviour ownerAbandonBehaviour, zenmetor.Telbeto.CreateGroupMessage.OnResponse deleg, float? timeoutInSeconds );
        void LeaveGroup( string groupName, string groupType, zenmetor.Telbeto.LeaveGroupMessage.OnResponse deleg, float? timeoutInSeconds );
        void ChangeGroupName( string groupName, string groupType, string newGroupName, zenmetor.Telbeto.ChangeGroupNameMessage.OnResponse deleg, float? timeoutInSeconds );
        void RemovePlayerFromGroup( string groupName, string groupType, string playerId, zenmetor.Telbeto.RemovePlayerFromGroupMessage.OnResponse deleg, float? timeoutInSeconds );
        void SetGroupAttributes( string groupName, string groupType, List<zenmetor.Telbeto.GroupAttribute> attributes, zenmetor.Telbeto.SetGroupAttributesMessage.OnResponse deleg, float? timeoutInSeconds );
        /// <summary>
        /// Unlike the other group calls, it also carries maxGroupSize alongside the group name and
        /// type.
        /// </summary>
        void SendJoinGroupRequest( string groupName, string groupType, int maxGroupSize, zenmetor.Telbeto.SendJoinGroupRequestMessage.OnResponse deleg, float? timeoutInSeconds );
        void GetPaginatedGroupMemberAttributes( string groupName, string groupType, List<string> attributeNames, int pageNumber, int pageSize, zenmetor.Telbeto.GetPaginatedGroupMemberAttributesMessage.OnResponse deleg, float? timeoutInSeconds );
        /// <summary>
        /// Applies one attribute list to every player in playerIds within a single request.
        /// </summary>
        void SetGroupMemberAttributes(string groupName, string groupType, List<string> playerIds, List<zenmetor.Telbeto.PlayerAttribute> attributes, zenmetor.Telbeto.SetGroupMemberAttributesMessage.OnResponse deleg, float? timeoutInSeconds);
        /// <summary>
        /// Takes a notification delegate and no timeout, since it registers for notifications
        /// rather than making one request.
        /// </summary>
        void AddGroupMembershipModifiedCallback( zenmetor.Telbeto.Telbeto.OnGroupMembershipModifiedNotification deleg );
        /// <summary>
        /// Counterpart of AddGroupMembershipModifiedCallback, with the same delegate type.
        /// </summary>
        void RemoveGroupMembershipModifiedCallback( zenmetor.Telbeto.Telbeto.OnGroupMembershipModifiedNotification deleg );
        void GetReceivedJoinGroupRequests( string groupType, zenmetor.Telbeto.GetReceivedJoinGroupRequestsMessage.OnResponse deleg, float? timeoutInSeconds );
        /// <summary>
        /// Identifies the request by requestId alone, not by group name and type.
        /// </summary>
        void DeleteJoinGroupRequest( string requestId, zenmetor.Telbeto.DeleteJoinGroupRequestMessage.OnResponse deleg, float? timeoutInSeconds );
        /// <summary>
        /// A long holds millisecond values beyond the int limit of 2,147,483,647, which is about
        /// 24.8 days.
        /// </summary>
        void SendJoinGroupInvite( string groupName, string groupType, string playerId, long expirationInMillis, zenmetor.Telbeto.SendJoinGroupInviteMessage.OnResponse deleg, float? timeoutInSeconds );
        void GetMyReceivedGroupInvites( string groupType, zenmetor.Telbeto.GetMyReceivedGroupInvitesMessage.OnResponse deleg, float? timeoutInSeconds );
        /// <summary>
        /// Queries several groups in one call through a list of GroupDescriptor, whereas
        /// GetGroupAttributes names a single group and filters by attributeNames.
        /// </summary>
        void GetGroupsAttributes( List<zenmetor.Telbeto.GroupDescriptor> groups, zenmetor.Telbeto.GetGroupsAttributesMessage.OnResponse deleg, float? timeoutInSeconds );
        void GetGroupAttributes( string groupName, string groupType, List<string> attributeNames, zenmetor.Telbeto.GetGroupAttributesMessage.OnResponse deleg, float? timeoutInSeconds );
        /// <summary>
        /// Identifies the invite by invitiationId alone, as DeleteJoinGroupRequest does for
        /// requests.
        /// </summary>
        void DeleteJoinGroupInvite( string invitiationId, zenmetor.Telbeto.DeleteJoinGroupInviteMessage.OnResponse deleg, float? timeoutInSeconds );
    }
}

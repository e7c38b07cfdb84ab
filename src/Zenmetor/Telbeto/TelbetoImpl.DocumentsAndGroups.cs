/*
 * Turns each API call into a message object. Every override builds the matching ...Message from
 * its arguments, sends it at once through one of four Send overloads, and hands the sent message
 * back; the overload depends on whether a response callback and a timeout were given. All but one
 * CreateGroup overload wrap construction and sending in a try/catch that reports the exception to
 * the TelbetoClient.Instance error log and returns null, so a null result is how failure reaches
 * callers. The methods share no state with each other; their one common dependency is that logging
 * singleton, and none of them needs to be called before another.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	public sealed partial class TelbetoImpl : Telbeto
	{
        #region overrides
        /// <summary>
        /// Builds a SendRoomMessageMessage from room and message and sends it at once. The returned
        /// instance is the one that was sent, so the caller can keep it. A null return means the
        /// constructor or Send threw.
        /// </summary>
        public override SendRoomMessageMessage SendRoomMessage(string room, string message, SendRoomMessageMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            // Declared outside the try so both blocks can see it. The catch still returns a
            // literal null, so a request that was built but whose Send threw is dropped rather
            // than handed back.
            SendRoomMessageMessage request = null;
            try
            {
                // Arguments go to the constructor unchanged, and nothing here checks room or
                // message for null or empty.
                request = new SendRoomMessageMessage(room, message);
                // Picks the Send overload from which optional inputs are present. Example: with
                // deleg set and timeoutInSeconds = 2.5 it calls Send(deleg, 2.5); with deleg null
                // and 2.5 it calls Send(2.5); with deleg set and no timeout it calls Send(deleg);
                // with neither it calls Send(). The combined case is tested first, so neither
                // value is dropped when both are given. A null deleg is never passed to Send, and
                // .Value is only read after the null check.
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                // Reached only after Send returned without throwing, so the caller gets a message
                // that has already been dispatched, not one still waiting to be sent.
                return (request);
            }
            catch (Exception acException)
            {
                // Logs the caught exception together with Environment.StackTrace, the stack at
                // this catch site. The log then shows both where the failure was thrown and the
                // call path into this override.
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                // The exception is swallowed, not rethrown. Callers must test the result for null
                // instead of catching, and they get no detail beyond what went to the error log.
                return (null);
            }
        }

        /// <summary>
        /// Sends a delete for the single document named by documentId. The id is passed through
        /// unchecked, so a null or empty id reaches DeleteDocumentByIdMessage as given.
        /// </summary>
        public override DeleteDocumentByIdMessage DeleteDocumentById(string documentId, DeleteDocumentByIdMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            DeleteDocumentByIdMessage request = null;
            try
            {
                request = new DeleteDocumentByIdMessage(documentId);
                // Same four-way dispatch as in SendRoomMessage: whether deleg and timeoutInSeconds
                // are present selects one of the Send overloads.
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                // Any exception from either the constructor or Send lands here. The result is null
                // whichever of the two failed, so callers cannot tell them apart from the return
                // value.
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Deletes by tag list rather than by id. The caller's List&lt;string&gt; goes straight to
        /// the constructor with no null or empty check in this method.
        /// </summary>
        public override DeleteDocumentsMessage DeleteDocuments(List<string> tags, DeleteDocumentsMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            DeleteDocumentsMessage request = null;
            try
            {
                // An empty tags list is passed through as is and is not treated as a no-op here.
                request = new DeleteDocumentsMessage(tags);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                // Failure is logged and reported as null, as in the other try-wrapped overrides in
                // this class.
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Requests one document by id. This method returns the sent GetDocumentByIdMessage, not
        /// the document itself.
        /// </summary>
        public override GetDocumentByIdMessage GetDocumentById(string documentId, GetDocumentByIdMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            GetDocumentByIdMessage request = null;
            try
            {
                request = new GetDocumentByIdMessage(documentId);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                // The returned message is what a caller can keep to match the response; on failure
                // null comes back instead.
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Queries documents by ownerType, ownerId and tags. All three are forwarded without
        /// checks, and how they combine is left to GetDocumentsMessage.
        /// </summary>
        public override GetDocumentsMessage GetDocuments(DocumentOwnerType ownerType, string ownerId, List<string> tags, GetDocumentsMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            GetDocumentsMessage request = null;
            try
            {
                request = new GetDocumentsMessage(ownerType, ownerId, tags);
                // When timeoutInSeconds is null, only the timeout-free overloads run, so no
                // timeout value is supplied to Send at all.
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Stores a document under a caller-chosen documentId. The byte payload comes first and the
        /// id last, in the same order the SetDocumentByIdMessage constructor receives them.
        /// </summary>
        public override SetDocumentByIdMessage SetDocumentById(byte[] document, List<string> tags, string documentId, SetDocumentByIdMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            SetDocumentByIdMessage request = null;
            try
            {
                // The byte array and tag list are forwarded as given; this method does not reject
                // a null or zero-length document.
                request = new SetDocumentByIdMessage(document, tags, documentId);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Stores a document without a caller-given id. The ExistingDocumentMode value in mode is
        /// forwarded with the payload and tags.
        /// </summary>
        public override SetDocumentMessage SetDocument(byte[] document, List<string> tags, ExistingDocumentMode mode, SetDocumentMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            SetDocumentMessage request = null;
            try
            {
                // Takes the same inputs as SetDocumentById, except that mode replaces documentId.
                request = new SetDocumentMessage(document, tags, mode);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Despite their names, ownerId and targetId are EscrowAccount values, not strings. They
        /// are forwarded with the items list, queueName and queueMaxWeight.
        /// </summary>
        public override AddQueuedItemsMessage AddQueuedItems(EscrowAccount ownerId, EscrowAccount targetId, List<EscrowItem> items, string queueName, int queueMaxWeight, AddQueuedItemsMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            AddQueuedItemsMessage request = null;
            try
            {
                // queueMaxWeight is an int passed unchanged. No range check happens here, so a
                // zero or negative value reaches AddQueuedItemsMessage as given.
                request = new AddQueuedItemsMessage(ownerId, targetId, items, queueName, queueMaxWeight);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// First of three claim calls that take the same inputs, an EscrowAccount and a list of
        /// item ids; this one sends ClaimQueuedItemsBeginMessage.
        /// </summary>
        public override ClaimQueuedItemsBeginMessage ClaimQueuedItemsBegin(EscrowAccount accountId, List<string> itemIds, ClaimQueuedItemsBeginMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            ClaimQueuedItemsBeginMessage request = null;
            try
            {
                // Nothing in this class records that a begin was sent. Pairing it with a later
                // commit or rollback for the same itemIds is up to the caller.
                request = new ClaimQueuedItemsBeginMessage(accountId, itemIds);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Sends ClaimQueuedItemsCommitMessage for the given account and item ids. This method does
        /// not check that a matching ClaimQueuedItemsBegin was sent first.
        /// </summary>
        public override ClaimQueuedItemsCommitMessage ClaimQueuedItemsCommit(EscrowAccount accountId, List<string> itemIds, ClaimQueuedItemsCommitMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            ClaimQueuedItemsCommitMessage request = null;
            try
            {
                // accountId and itemIds are forwarded in the same order as in the begin and
                // rollback calls, so one argument pair can be reused across all three.
                request = new ClaimQueuedItemsCommitMessage(accountId, itemIds);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Sends ClaimQueuedItemsRollbackMessage. Like commit, it keeps no state, and the caller
        /// must supply the same account and item ids used for the begin.
        /// </summary>
        public override ClaimQueuedItemsRollbackMessage ClaimQueuedItemsRollback(EscrowAccount accountId, List<string> itemIds, ClaimQueuedItemsRollbackMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            ClaimQueuedItemsRollbackMessage request = null;
            try
            {
                request = new ClaimQueuedItemsRollbackMessage(accountId, itemIds);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                // A null return from this method means the constructor or Send threw; otherwise
                // the sent rollback message comes back.
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// filter is of the nested GetQueuedItemsRequest.Filter type, while the message built is a
        /// GetQueuedItemsMessage. queueName is forwarded alongside it.
        /// </summary>
        public override GetQueuedItemsMessage GetQueuedItems(EscrowAccount accountId, GetQueuedItemsRequest.Filter filter, string queueName, GetQueuedItemsMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            GetQueuedItemsMessage request = null;
            try
            {
                // All three inputs go to the constructor unchanged; a null filter or queueName is
                // not replaced with a default here.
                request = new GetQueuedItemsMessage(accountId, filter, queueName);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Accepts an invite by invitiationId, forwarded with maxGroupSize, an int passed without
        /// range checks.
        /// </summary>
        public override AcceptJoinGroupInviteMessage AcceptJoinGroupInvite(string invitiationId, int maxGroupSize, AcceptJoinGroupInviteMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            AcceptJoinGroupInviteMessage request = null;
            try
            {
                // maxGroupSize travels with the acceptance message; this class holds no group
                // state that could supply or check it.
                request = new AcceptJoinGroupInviteMessage(invitiationId, maxGroupSize);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// delta is a signed long, so a negative value such as -5 is forwarded unchanged, along
        /// with groupName, groupType and attributeName.
        /// </summary>
        public override ApplyDeltaToGroupAttributeMessage ApplyDeltaToGroupAttribute(string groupName, string groupType, string attributeName, long delta, ApplyDeltaToGroupAttributeMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            ApplyDeltaToGroupAttributeMessage request = null;
            try
            {
                // This method does no arithmetic with delta; it only places the value in the
                // message.
                request = new ApplyDeltaToGroupAttributeMessage(groupName, groupType, attributeName, delta);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Approves a join request by requestId. Like AcceptJoinGroupInvite, it carries a
        /// maxGroupSize int forwarded without checks.
        /// </summary>
        public override ApproveJoinGroupRequestMessage ApproveJoinGroupRequest(string requestId, int maxGroupSize, ApproveJoinGroupRequestMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            ApproveJoinGroupRequestMessage request = null;
            try
            {
                request = new ApproveJoinGroupRequestMessage(requestId, maxGroupSize);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                // Returns the sent approval message, or null from the catch if the constructor or
                // Send threw.
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// The current groupName and groupType identify the group, and newGroupName is forwarded
        /// after them.
        /// </summary>
        public override ChangeGroupNameMessage ChangeGroupName(string groupName, string groupType, string newGroupName, ChangeGroupNameMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            ChangeGroupNameMessage request = null;
            try
            {
                // All three arguments are strings passed by position. Swapping groupName and
                // newGroupName would still compile but send the wrong values.
                request = new ChangeGroupNameMessage(groupName, groupType, newGroupName);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// The group is identified by groupName and groupType, as in the other group calls here,
        /// and playerId is forwarded last.
        /// </summary>
        public override ChangeGroupOwnerMessage ChangeGroupOwner(string groupName, string groupType, string playerId, ChangeGroupOwnerMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            ChangeGroupOwnerMessage request = null;
            try
            {
                // As in ChangeGroupName, three string parameters are passed by position, so their
                // order must match the ChangeGroupOwnerMessage constructor exactly.
                request = new ChangeGroupOwnerMessage(groupName, groupType, playerId);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Sends a check for groupName within groupType. The outcome is not computed here; this
        /// method only returns the sent message.
        /// </summary>
        public override CheckGroupNameMessage CheckGroupName(string groupName, string groupType, CheckGroupNameMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            CheckGroupNameMessage request = null;
            try
            {
                request = new CheckGroupNameMessage(groupName, groupType);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Fuller CreateGroup overload: seven settings are forwarded, including the two uniqueness
        /// flags that the shorter overload below omits.
        /// </summary>
        public override CreateGroupMessage CreateGroup(string groupName, string groupType, List<GroupAttribute> attributes, bool isGroupOpen, CreateGroupRequest.OwnerAbandonBehaviour ownerAbandonBehaviour, bool uniqueInvitesOnly, bool uniqueJoinRequestsOnly, CreateGroupMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            CreateGroupMessage request = null;
            try
            {
                // The two trailing bools, uniqueInvitesOnly and uniqueJoinRequestsOnly, sit next
                // to each other and share a type, so swapping them would compile without error.
                request = new CreateGroupMessage(groupName, groupType, attributes, isGroupOpen, ownerAbandonBehaviour, uniqueInvitesOnly, uniqueJoinRequestsOnly);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Shorter CreateGroup overload without the two uniqueness flags. It uses the five-argument
        /// CreateGroupMessage constructor, so whatever that constructor sets for those flags
        /// applies.
        /// </summary>
        public override CreateGroupMessage CreateGroup(string groupName, string groupType, List<GroupAttribute> attributes, bool isGroupOpen, CreateGroupRequest.OwnerAbandonBehaviour ownerAbandonBehaviour, CreateGroupMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            // Unlike every other override in this class, there is no try/catch here. An exception
            // from the constructor or from Send propagates to the caller instead of being logged
            // and turned into null.
            CreateGroupMessage request = new CreateGroupMessage(groupName, groupType, attributes, isGroupOpen, ownerAbandonBehaviour);
            if (timeoutInSeconds != null && deleg != null)
                request.Send(deleg, timeoutInSeconds.Value);
            else if (timeoutInSeconds != null)
                request.Send(timeoutInSeconds.Value);
            else if (deleg != null)
                request.Send(deleg);
            else
                request.Send();
            // On this path a null return cannot come from a caught failure; reaching this line
            // means the request was built and sent.
            return (request);
        }

        /// <summary>
        /// Takes only groupName and groupType, with no attribute list, in contrast to
        /// DeleteGroupAttributes, which takes attributeNames.
        /// </summary>
        public override DeleteAllGroupAttributesMessage DeleteAllGroupAttributes(string groupName, string groupType, DeleteAllGroupAttributesMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            DeleteAllGroupAttributesMessage request = null;
            try
            {
                request = new DeleteAllGroupAttributesMessage(groupName, groupType);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Forwards playerIds with the group identifiers, without null or empty checks on the list.
        /// </summary>
        public override DeleteAllGroupMemberAttributesMessage DeleteAllGroupMemberAttributes(string groupName, string groupType, List<string> playerIds, DeleteAllGroupMemberAttributesMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            DeleteAllGroupMemberAttributesMessage request = null;
            try
            {
                request = new DeleteAllGroupMemberAttributesMessage(groupName, groupType, playerIds);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Like DeleteAllGroupMemberAttributes, but with no player list, so this method supplies no
        /// player id.
        /// </summary>
        public override DeleteAllMyGroupMemberAttributesMessage DeleteAllMyGroupMemberAttributes(string groupName, string groupType, DeleteAllMyGroupMemberAttributesMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            DeleteAllMyGroupMemberAttributesMessage request = null;
            try
            {
                request = new DeleteAllMyGroupMemberAttributesMessage(groupName, groupType);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// attributeNames is forwarded as given; an empty list is passed through rather than
        /// short-circuited.
        /// </summary>
        public override DeleteGroupAttributesMessage DeleteGroupAttributes(string groupName, string groupType, List<string> attributeNames, DeleteGroupAttributesMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            DeleteGroupAttributesMessage request = null;
            try
            {
                request = new DeleteGroupAttributesMessage(groupName, groupType, attributeNames);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Takes attributeNames but no playerIds, in contrast to DeleteGroupMemberAttributes below,
        /// which takes both.
        /// </summary>
        public override DeleteGroupMemberAttributesForAllMembersMessage DeleteGroupMemberAttributesForAllMembers(string groupName, string groupType, List<string> attributeNames, DeleteGroupMemberAttributesForAllMembersMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            DeleteGroupMemberAttributesForAllMembersMessage request = null;
            try
            {
                request = new DeleteGroupMemberAttributesForAllMembersMessage(groupName, groupType, attributeNames);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Takes two List&lt;string&gt; arguments, playerIds then attributeNames. Swapping them
        /// would compile but send each list in the other's place.
        /// </summary>
        public override DeleteGroupMemberAttributesMessage DeleteGroupMemberAttributes(string groupName, string groupType, List<string> playerIds, List<string> attributeNames, DeleteGroupMemberAttributesMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            DeleteGroupMemberAttributesMessage request = null;
            try
            {
                request = new DeleteGroupMemberAttributesMessage(groupName, groupType, playerIds, attributeNames);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Sends a DeleteGroupMessage built from just groupName and groupType.
        /// </summary>
        public override DeleteGroupMessage DeleteGroup(string groupName, string groupType, DeleteGroupMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            DeleteGroupMessage request = null;
            try
            {
                request = new DeleteGroupMessage(groupName, groupType);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Deletes an invite by invitiationId, the same parameter name AcceptJoinGroupInvite uses.
        /// </summary>
        public override DeleteJoinGroupInviteMessage DeleteJoinGroupInvite(string invitiationId, DeleteJoinGroupInviteMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            DeleteJoinGroupInviteMessage request = null;
            try
            {
                request = new DeleteJoinGroupInviteMessage(invitiationId);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Deletes a join request by requestId. It mirrors ApproveJoinGroupRequest but takes no
        /// maxGroupSize.
        /// </summary>
        public override DeleteJoinGroupRequestMessage DeleteJoinGroupRequest(string requestId, DeleteJoinGroupRequestMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            DeleteJoinGroupRequestMessage request = null;
            try
            {
                request = new DeleteJoinGroupRequestMessage(requestId);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Uses only groupName, groupType and attributeNames; no player id is passed.
        /// </summary>
        public override DeleteMyGroupMemberAttributesMessage DeleteMyGroupMemberAttributes(string groupName, string groupType, List<string> attributeNames, DeleteMyGroupMemberAttributesMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            DeleteMyGroupMemberAttributesMessage request = null;
            try
            {
                request = new DeleteMyGroupMemberAttributesMessage(groupName, groupType, attributeNames);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Takes no names list, in contrast to GetGroupAttributes, which takes attributeNames.
        /// </summary>
        public override GetAllGroupAttributesMessage GetAllGroupAttributes(string groupName, string groupType, GetAllGroupAttributesMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            GetAllGroupAttributesMessage request = null;
            try
            {
                request = new GetAllGroupAttributesMessage(groupName, groupType);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Paged read for the players in playerIds. For example, pageIndex 2 and memberSize 20 are
        /// sent as 2 and 20; no validation or conversion happens here.
        /// </summary>
        public override GetAllGroupMemberAttributesMessage GetAllGroupMemberAttributes(string groupName, string groupType, List<string> playerIds, int pageIndex, int memberSize, GetAllGroupMemberAttributesMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            GetAllGroupMemberAttributesMessage request = null;
            try
            {
                request = new GetAllGroupMemberAttributesMessage(groupName, groupType, playerIds, pageIndex, memberSize);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Paged like GetAllGroupMemberAttributes, but without playerIds, and its size parameter is
        /// named attributeSize rather than memberSize.
        /// </summary>
        public override GetAllMyGroupMemberAttributesMessage GetAllMyGroupMemberAttributes(string groupName, string groupType, int pageIndex, int attributeSize, GetAllMyGroupMemberAttributesMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            GetAllMyGroupMemberAttributesMessage request = null;
            try
            {
                // pageIndex and attributeSize go to the constructor in that order. Both are ints,
                // so swapping them would compile without warning.
                request = new GetAllMyGroupMemberAttributesMessage(groupName, groupType, pageIndex, attributeSize);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// Reads only the listed group attributes; attributeNames is forwarded unchanged.
        /// </summary>
        public override GetGroupAttributesMessage GetGroupAttributes(string groupName, string groupType, List<string> attributeNames, GetGroupAttributesMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            GetGroupAttributesMessage request = null;
            try
            {
                request = new GetGroupAttributesMessage(groupName, groupType, attributeNames);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }

        /// <summary>
        /// playerIds comes before attributeNames, the same order DeleteGroupMemberAttributes uses.
        /// </summary>
        public override GetGroupMemberAttributesForPlayersMessage GetGroupMemberAttributesForPlayers(string groupName, string groupType, List<string> playerIds, List<string> attributeNames, GetGroupMemberAttributesForPlayersMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            GetGroupMemberAttributesForPlayersMessage request = null;
            try
            {
                request = new GetGroupMemberAttributesForPlayersMessage(groupName, groupType, playerIds, attributeNames);
                if (timeoutInSeconds != null && deleg != null)
                    request.Send(deleg, timeoutInSeconds.Value);
                else if (timeoutInSeconds != null)
                    request.Send(timeoutInSeconds.Value);
                else if (deleg != null)
                    request.Send(deleg);
                else
                    request.Send();
                // As in every try-wrapped override, this returns the sent message on success and
                // null after a logged failure.
                return (request);
            }
            catch (Exception acException)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(acException, System.Environment.StackTrace);
                return (null);
            }
        }
        #endregion
    }
}

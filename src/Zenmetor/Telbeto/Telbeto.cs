/*
 * Defines the game-facing client of the social server: an abstract base that holds the signed-in
 * player's state and the notification delegate fields, with one abstract method for each server
 * request, login step and connection step. Each request method takes a response delegate and an
 * optional timeout in seconds, and returns the request message it built. The single live object is
 * reached through Instance, which builds a TelbetoImpl on first use. That object's base
 * constructor is what stores it, so the last Telbeto constructed is the one Instance returns. The
 * game calls InitTelbeto before any login, and Think hands control to the underlying client.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// The social server's client as the game sees it: the signed-in player's state, the
	/// notification delegates, and one method a request. TelbetoImpl is the implementation; the
	/// one created is Instance.
	/// </summary>
	public abstract class Telbeto
	{
		/// <summary>
		/// Logout reports to OnLogoutDelegate. Each of the other delegates takes one server
		/// notification, and the matching Add and Remove callback methods combine them into the
		/// protected fields below.
		/// </summary>
		public delegate void OnLogoutDelegate();
		public delegate void OnMailMessageNotification(MailMessageNotification notification);
		public delegate void OnGroupMembershipModifiedNotification(GroupMembershipModifiedNotification notification);
		public delegate void OnGroupAttributesModifiedNotification(GroupAttributesModifiedNotification notification);
		public delegate void OnGroupInviteNotification(GroupInviteNotification notification);
		public delegate void OnGroupStateModifiedNotification(GroupStateModifiedNotification notification);
		public delegate void OnCustomGameServerNotification(CustomGameServerNotification notification);
		public delegate void OnReceivePrivateMessageNotification(ReceivePrivateMessageNotification notification);
		public delegate void OnReceiveRoomMessageNotification(ReceiveRoomMessageNotification notification);

		/// <summary>
		/// Only the constructor sets this, and nothing here clears it, so once any Telbeto exists
		/// Instance stops creating new ones.
		/// </summary>
		private static Telbeto _instance;

		public static Telbeto Instance
		{
			get
			{
				if (_instance == null)
				{
					// The new object is not assigned here; the base constructor stores it in
					// _instance, which the next line returns.
					new TelbetoImpl();
				}
				return _instance;
			}
		}

		protected Telbeto()
		{
			// Every construction replaces the singleton: building a second TelbetoImpl makes
			// Instance point at it, and the first one is no longer reachable through Instance.
			_instance = this;
			// Both start on for every new client, and the game may change these public fields
			// afterwards.
			this.encryption = true;
			this.compression = true;
			// NONE means no login has finished. In TelbetoImpl, LogInToTelbeto tests this value
			// and Logout, Disconnect and DisconnectInternal reset it to NONE.
			this.loginType = LoginType.NONE;
			// Failing login paths overwrite loginError and usually loginErrorDescription. A
			// successful FinishLogin puts NO_ERROR back and clears the description.
			this.loginError = ErrorType.NO_ERROR;
			// Until a login sets it, as offline, the player is the device's own.
			this.playerInfo = new PlayerInfo(UnityEngine.SystemInfo.deviceUniqueIdentifier);
		}

		public bool encryption;
		public bool compression;
		/// <summary>
		/// Replaced by the server's player record only when a login succeeds. A failed login leaves
		/// the previous value, whether that is the device-based one or an earlier login's.
		/// </summary>
		public PlayerInfo playerInfo;
		/// <summary>
		/// The id the device login signs in with. When it is empty, TelbetoImpl fills it from
		/// PlayerPrefs or the device identifier, and saves it only after a successful login. The
		/// Facebook calls also send it.
		/// </summary>
		public string loginId;
		public string zenmetorId;
		public string emailAddress;
		public LoginType loginType;
		public ErrorType loginError;
		public string loginErrorDescription;

		/// <summary>
		/// Multicast delegates combined with += and -=, as TelbetoImpl does for group membership. A
		/// handler added twice runs twice per notification until it is removed twice.
		/// </summary>
		protected OnMailMessageNotification onMailMessage;
		protected OnGroupMembershipModifiedNotification onGroupMembershipModified;
		protected OnGroupAttributesModifiedNotification onGroupAttributesModified;
		protected OnGroupInviteNotification onGroupInvite;
		protected OnGroupStateModifiedNotification onGroupStateModified;
		protected OnCustomGameServerNotification onCustomGameServer;
		protected OnReceivePrivateMessageNotification onReceivePrivateMessage;
		protected OnReceiveRoomMessageNotification onReceiveRoomMessage;

		/// <summary>
		/// In TelbetoImpl's group calls, a null timeoutInSeconds sends without a timeout and a null
		/// deleg sends without a response handler. An exception while building or sending is logged
		/// and null is returned instead of the message.
		/// </summary>
		public abstract GetCurrentUTCTimeMessage GetCurrentUTCTime(GetCurrentUTCTimeMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract ForgotEmailPasswordMessage ForgotEmailPassword(string email, string gameId, ForgotEmailPasswordMessage.OnResponse deleg, float? timeoutInSeconds = null);
		/// <summary>
		/// Same as the overload above, plus languageCode.
		/// </summary>
		public abstract ForgotEmailPasswordMessage ForgotEmailPassword(string email, string gameId, string languageCode, ForgotEmailPasswordMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract UpdateEmailPasswordMessage UpdateEmailPassword(string email, string oldPassword, string newPassword, string gameId, UpdateEmailPasswordMessage.OnResponse deleg, float? timeoutInSeconds = null);
		/// <summary>
		/// Both the list form and the single form take an int timezone; the list form also bounds
		/// the query by the long startTime and endTime.
		/// </summary>
		public abstract GetCalendarEventSummariesMessage GetCalendarEventSummaries(List<string> calendarNames, List<string> eventNames, long startTime, long endTime, int timezone, GetCalendarEventSummariesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetCalendarEventSummaryMessage GetCalendarEventSummary(string calendarName, string eventName, int timezone, GetCalendarEventSummaryMessage.OnResponse deleg, float? timeoutInSeconds = null);
		/// <summary>
		/// Paged: pageIndex picks the page and productsPerPage sets its size, and the variant
		/// catalog names and sort list are sent with the base catalog name.
		/// </summary>
		public abstract GetCatalogMessage GetCatalog(string baseCatalogName, List<string> variantCatalogNames, List<CatalogSort> sorting, int pageIndex, int productsPerPage, GetCatalogMessage.OnResponse deleg, float? timeoutInSeconds = null);
		/// <summary>
		/// The payload is an untyped object addressed by cgsId. CustomGameServerNotification values
		/// reach the delegates registered with AddCustomGameServerCallback, apart from this call's
		/// own response delegate.
		/// </summary>
		public abstract CustomGameServerMessageMessage CustomGameServerMessage(object payload, string cgsId, CustomGameServerMessageMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract void AddCustomGameServerCallback(OnCustomGameServerNotification deleg);
		public abstract void RemoveCustomGameServerCallback(OnCustomGameServerNotification deleg);
		/// <summary>
		/// Rooms are addressed by name for listing players, joining and leaving. Incoming room and
		/// private messages arrive through the two callback pairs below, separate from the send
		/// calls' responses.
		/// </summary>
		public abstract GetJoinedRoomsMessage GetJoinedRooms(GetJoinedRoomsMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetPlayersInRoomMessage GetPlayersInRoom(string roomName, GetPlayersInRoomMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract JoinRoomMessage JoinRoom(string roomName, JoinRoomMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract LeaveRoomMessage LeaveRoom(string roomName, LeaveRoomMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract void AddReceivePrivateMessageCallback(OnReceivePrivateMessageNotification deleg);
		public abstract void RemoveReceivePrivateMessageCallback(OnReceivePrivateMessageNotification deleg);
		public abstract void AddReceiveRoomMessageCallback(OnReceiveRoomMessageNotification deleg);
		public abstract void RemoveReceiveRoomMessageCallback(OnReceiveRoomMessageNotification deleg);
		public abstract SendPrivateMessageMessage SendPrivateMessage(string to, string message, SendPrivateMessageMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract SendRoomMessageMessage SendRoomMessage(string room, string message, SendRoomMessageMessage.OnResponse deleg, float? timeoutInSeconds = null);
		/// <summary>
		/// Documents are addressed either by id or by a tag list. GetDocuments also selects by
		/// owner type and owner id, and SetDocument passes an ExistingDocumentMode where
		/// SetDocumentById passes the id.
		/// </summary>
		public abstract DeleteDocumentByIdMessage DeleteDocumentById(string documentId, DeleteDocumentByIdMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract DeleteDocumentsMessage DeleteDocuments(List<string> tags, DeleteDocumentsMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetDocumentByIdMessage GetDocumentById(string documentId, GetDocumentByIdMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetDocumentsMessage GetDocuments(DocumentOwnerType ownerType, string ownerId, List<string> tags, GetDocumentsMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract SetDocumentByIdMessage SetDocumentById(byte[] document, List<string> tags, string documentId, SetDocumentByIdMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract SetDocumentMessage SetDocument(byte[] document, List<string> tags, ExistingDocumentMode mode, SetDocumentMessage.OnResponse deleg, float? timeoutInSeconds = null);
		/// <summary>
		/// Items are added with both an owner and a target EscrowAccount, a queue name and
		/// queueMaxWeight. The three claim calls below take the same accountId and itemIds
		/// parameters.
		/// </summary>
		public abstract AddQueuedItemsMessage AddQueuedItems(EscrowAccount ownerId, EscrowAccount targetId, List<EscrowItem> items, string queueName, int queueMaxWeight, AddQueuedItemsMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract ClaimQueuedItemsBeginMessage ClaimQueuedItemsBegin(EscrowAccount accountId, List<string> itemIds, ClaimQueuedItemsBeginMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract ClaimQueuedItemsCommitMessage ClaimQueuedItemsCommit(EscrowAccount accountId, List<string> itemIds, ClaimQueuedItemsCommitMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract ClaimQueuedItemsRollbackMessage ClaimQueuedItemsRollback(EscrowAccount accountId, List<string> itemIds, ClaimQueuedItemsRollbackMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetQueuedItemsMessage GetQueuedItems(EscrowAccount accountId, GetQueuedItemsRequest.Filter filter, string queueName, GetQueuedItemsMessage.OnResponse deleg, float? timeoutInSeconds = null);
		/// <summary>
		/// From here on, groups are identified by the pair groupName and groupType; invites and
		/// join requests are identified by their own id strings.
		/// </summary>
		public abstract AcceptJoinGroupInviteMessage AcceptJoinGroupInvite(string invitiationId, int maxGroupSize, AcceptJoinGroupInviteMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract ApplyDeltaToGroupAttributeMessage ApplyDeltaToGroupAttribute(string groupName, string groupType, string attributeName, long delta, ApplyDeltaToGroupAttributeMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract ApproveJoinGroupRequestMessage ApproveJoinGroupRequest(string requestId, int maxGroupSize, ApproveJoinGroupRequestMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract ChangeGroupNameMessage ChangeGroupName(string groupName, string groupType, string newGroupName, ChangeGroupNameMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract ChangeGroupOwnerMessage ChangeGroupOwner(string groupName, string groupType, string playerId, ChangeGroupOwnerMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract CheckGroupNameMessage CheckGroupName(string groupName, string groupType, CheckGroupNameMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract CreateGroupMessage CreateGroup(string groupName, string groupType, List<GroupAttribute> attributes, bool isGroupOpen, CreateGroupRequest.OwnerAbandonBehaviour ownerAbandonBehaviour, bool uniqueInvitesOnly, bool uniqueJoinRequestsOnly, CreateGroupMessage.OnResponse deleg, float? timeoutInSeconds = null);
		/// <summary>
		/// Same as the overload above, but without uniqueInvitesOnly and uniqueJoinRequestsOnly.
		/// </summary>
		public abstract CreateGroupMessage CreateGroup(string groupName, string groupType, List<GroupAttribute> attributes, bool isGroupOpen, CreateGroupRequest.OwnerAbandonBehaviour ownerAbandonBehaviour, CreateGroupMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract DeleteAllGroupAttributesMessage DeleteAllGroupAttributes(string groupName, string groupType, DeleteAllGroupAttributesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract DeleteAllGroupMemberAttributesMessage DeleteAllGroupMemberAttributes(string groupName, string groupType, List<string> playerIds, DeleteAllGroupMemberAttributesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract DeleteAllMyGroupMemberAttributesMessage DeleteAllMyGroupMemberAttributes(string groupName, string groupType, DeleteAllMyGroupMemberAttributesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract DeleteGroupAttributesMessage DeleteGroupAttributes(string groupName, string groupType, List<string> attributeNames, DeleteGroupAttributesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract DeleteGroupMemberAttributesForAllMembersMessage DeleteGroupMemberAttributesForAllMembers(string groupName, string groupType, List<string> attributeNames, DeleteGroupMemberAttributesForAllMembersMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract DeleteGroupMemberAttributesMessage DeleteGroupMemberAttributes(string groupName, string groupType, List<string> playerIds, List<string> attributeNames, DeleteGroupMemberAttributesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract DeleteGroupMessage DeleteGroup(string groupName, string groupType, DeleteGroupMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract DeleteJoinGroupInviteMessage DeleteJoinGroupInvite(string invitiationId, DeleteJoinGroupInviteMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract DeleteJoinGroupRequestMessage DeleteJoinGroupRequest(string requestId, DeleteJoinGroupRequestMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract DeleteMyGroupMemberAttributesMessage DeleteMyGroupMemberAttributes(string groupName, string groupType, List<string> attributeNames, DeleteMyGroupMemberAttributesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetAllGroupAttributesMessage GetAllGroupAttributes(string groupName, string groupType, GetAllGroupAttributesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		/// <summary>
		/// Paged by pageIndex, with memberSize as the page size; GetAllMyGroupMemberAttributes
		/// below pages by attributeSize instead.
		/// </summary>
		public abstract GetAllGroupMemberAttributesMessage GetAllGroupMemberAttributes(string groupName, string groupType, List<string> playerIds, int pageIndex, int memberSize, GetAllGroupMemberAttributesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetAllMyGroupMemberAttributesMessage GetAllMyGroupMemberAttributes(string groupName, string groupType, int pageIndex, int attributeSize, GetAllMyGroupMemberAttributesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetGroupAttributesMessage GetGroupAttributes(string groupName, string groupType, List<string> attributeNames, GetGroupAttributesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetGroupMemberAttributesForPlayersMessage GetGroupMemberAttributesForPlayers(string groupName, string groupType, List<string> playerIds, List<string> attributeNames, GetGroupMemberAttributesForPlayersMessage.OnResponse deleg, float? timeoutInSeconds = null);
		/// <summary>
		/// Every leaderboard read passes an EntityType. Rank and score ranges are long bounds, and
		/// the score-range reads also page by page and pageSize.
		/// </summary>
		public abstract GetLeaderboardEntriesByRankRangeMessage GetLeaderboardEntriesByRankRange(string leaderboardName, long minRank, long maxRank, EntityType type, GetLeaderboardEntriesByRankRangeMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetLeaderboardEntriesByScoreRangeMessage GetLeaderboardEntriesByScoreRange(string leaderboardName, long minScore, long maxScore, int page, int pageSize, EntityType type, LeaderboardSortingOrder sortOrder, GetLeaderboardEntriesByScoreRangeMessage.OnResponse deleg, float? timeoutInSeconds = null);
		/// <summary>
		/// Same as the overload above, but without sortOrder.
		/// </summary>
		public abstract GetLeaderboardEntriesByScoreRangeMessage GetLeaderboardEntriesByScoreRange(string leaderboardName, long minScore, long maxScore, int page, int pageSize, EntityType type, GetLeaderboardEntriesByScoreRangeMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetLeaderboardEntriesMessage GetLeaderboardEntries(string leaderboardName, List<string> ownerIds, EntityType type, GetLeaderboardEntriesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetLeaderboardsSizeMessage GetLeaderboardsSize(List<string> leaderboardNames, GetLeaderboardsSizeMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract RemoveLeaderboardEntryMessage RemoveLeaderboardEntry(string leaderboardName, string ownerId, RemoveLeaderboardEntryMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract SetLeaderboardEntriesMessage SetLeaderboardEntries(List<LeaderboardEntry> entries, SetLeaderboardEntriesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract SetLeaderboardEntryAsAccumulationMessage SetLeaderboardEntryAsAccumulation(string sourceLeaderboardName, List<string> sourceOwnerIds, string targetLeaderboardName, string targetOwnerId, SetLeaderboardEntryAsAccumulationMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract SetLeaderboardEntryMessage SetLeaderboardEntry(LeaderboardEntry entry, SetLeaderboardEntryMessage.OnResponse deleg, float? timeoutInSeconds = null);
		/// <summary>
		/// Mail is addressed singly by id, or in pages by page and size, optionally narrowed by
		/// tags and by unread state.
		/// </summary>
		public abstract DeleteMailMessage DeleteMail(string id, DeleteMailMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract DeleteReadMailMessagesMessage DeleteReadMailMessages(string recipientPlayerId, List<string> tags, DeleteReadMailMessagesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetInboxStatusMessage GetInboxStatus(List<string> tags, GetInboxStatusMessage.OnResponse deleg, float? timeoutInSeconds = null);
		/// <summary>
		/// Same as the overload above, but without the tag list.
		/// </summary>
		public abstract GetInboxStatusMessage GetInboxStatus(GetInboxStatusMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetMailMessageByIdMessage GetMailMessageById(string id, GetMailMessageByIdMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetMailMessage GetMail(int page, int size, bool unreadMessagesOnly, List<string> tags, GetMailMessage.OnResponse deleg, float? timeoutInSeconds = null);
		/// <summary>
		/// Same as the overload above, but without the tag list.
		/// </summary>
		public abstract GetMailMessage GetMail(int page, int size, bool unreadMessagesOnly, GetMailMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetSentMailMessagesMessage GetSentMailMessages(int page, int size, List<string> tags, GetSentMailMessagesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		/// <summary>
		/// Same as the overload above, but without the tag list.
		/// </summary>
		public abstract GetSentMailMessagesMessage GetSentMailMessages(int page, int size, GetSentMailMessagesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract void AddMailMessageCallback(Telbeto.OnMailMessageNotification deleg);
		public abstract void RemoveMailMessageCallback(Telbeto.OnMailMessageNotification deleg);
		public abstract MarkMailAsReadMessage MarkMailAsRead(string id, MarkMailAsReadMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract MarkMailMessagesAsReadMessage MarkMailMessagesAsRead(string recipientPlayerId, List<string> tags, MarkMailMessagesAsReadMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract SendMailMessage SendMail(string fromPlayerId, string toPlayerId, string subject, string body, List<string> tags, DateTime? expiryDate, SendMailMessage.OnResponse deleg, float? timeoutInSeconds = null);
		/// <summary>
		/// Same as the overload above, but without the nullable expiryDate.
		/// </summary>
		public abstract SendMailMessage SendMail(string fromPlayerId, string toPlayerId, string subject, string body, List<string> tags, SendMailMessage.OnResponse deleg, float? timeoutInSeconds = null);
		/// <summary>
		/// Matchmaking scores can be set outright or changed by delta. Players are marked active by
		/// id, or inactive with a PlayerAndTTL each, across a list of matchmaking ids.
		/// </summary>
		public abstract ApplyDeltaToMatchmakingScoresMessage ApplyDeltaToMatchmakingScores(List<MatchmakingScoreDelta> matchmakingScores, ApplyDeltaToMatchmakingScoresMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetMatchesByScoreRangeMessage GetMatchesByScoreRange(string matchmakingId, PresenceType presenceType, string playerId, long minScore, long maxScore, int numMatches, GetMatchesByScoreRangeMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetMatchmakingBoardsSizeMessage GetMatchmakingBoardsSize(List<string> matchmakingIds, PresenceType type, GetMatchmakingBoardsSizeMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetPlayersWhoLockedMeMessage GetPlayersWhoLockedMe(int maxResultsToReturn, int firstResult, List<string> attributeNames, GetPlayersWhoLockedMeMessage.OnResponse deleg, float? timeoutInSeconds = null);
		/// <summary>
		/// lockDurationSeconds and optimisticLocking are sent with the attribute names and player
		/// ids; SetAttributesAndUnlock takes a list of PlayerAndAttributes.
		/// </summary>
		public abstract LockAndGetAttributesMessage LockAndGetAttributes(List<string> attributeNames, int lockDurationSeconds, bool optimisticLocking, List<string> playerIds, LockAndGetAttributesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract SetAttributesAndUnlockMessage SetAttributesAndUnlock(List<PlayerAndAttributes> playerAndAttributes, SetAttributesAndUnlockMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract SetMatchmakingPlayersActiveMessage SetMatchmakingPlayersActive(List<string> listMatchmakingIds, List<string> playerIds, SetMatchmakingPlayersActiveMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract SetMatchmakingPlayersInactiveMessage SetMatchmakingPlayersInactive(List<string> listMatchmakingIds, List<PlayerAndTTL> listPlayersAndTTLs, SetMatchmakingPlayersInactiveMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract SetMatchmakingScoresMessage SetMatchmakingScores(List<MatchmakingScore> matchmakingScores, SetMatchmakingScoresMessage.OnResponse deleg, float? timeoutInSeconds = null);
		/// <summary>
		/// Currency calls identify the currency by an int currencyType. Receipts are passed as
		/// strings to the purchase calls and, with a provider type and an initial ReceiptState, to
		/// CreateWalletReceipt.
		/// </summary>
		public abstract ApplyCurrencyDeltaMessage ApplyCurrencyDelta(int currencyType, int delta, ApplyCurrencyDeltaMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract CheckNickNameMessage CheckNickName(string nickName, string gameId, CheckNickNameMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract ConsumeInAppPurchaseMessage ConsumeInAppPurchase(string receipt, ConsumeInAppPurchaseMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract CreateWalletReceiptMessage CreateWalletReceipt(int currencyType, string providerType, string receiptData, ReceiptState initialState, CreateWalletReceiptMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract DeleteAllAttributesMessage DeleteAllAttributes(string playerId, DeleteAllAttributesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract DeleteAttributesMessage DeleteAttributes(string playerId, List<string> attributeNames, DeleteAttributesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetAllAttributesMessage GetAllAttributes(string playerId, GetAllAttributesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetAttributesForPlayersMessage GetAttributesForPlayers(List<string> playerIds, List<string> attributeNames, GetAttributesForPlayersMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetAttributesMessage GetAttributes(string playerId, List<string> attributeNames, GetAttributesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetCurrenciesMessage GetCurrencies(GetCurrenciesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetPlayersOnlineMessage GetPlayersOnline(List<string> playerIds, GetPlayersOnlineMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract SearchForPlayersMessage SearchForPlayers(PlayerCredentialType playerCredentialType, List<string> identifiers, int maxPlayersToReturn, SearchForPlayersMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract SendPlayerPushNotificationMessage SendPlayerPushNotification(List<string> playerIds, string message, string localizedViewButtonKey, string localizedMessageKey, string[] localizedMessageKeyArgs, string launchImage, int displayNumber, string soundFileName, List<string> tags, Dictionary<string, string> customData, List<DateTime> scheduledTime, SendPlayerPushNotificationMessage.OnResponse deleg, float? timeoutInSeconds = null);
		/// <summary>
		/// The shorter overload leaves out the localized keys and arguments, launch image, display
		/// number and sound file of the one above.
		/// </summary>
		public abstract SendPlayerPushNotificationMessage SendPlayerPushNotification(List<string> playerIds, string message, List<string> tags, Dictionary<string, string> customData, List<DateTime> scheduledTime, SendPlayerPushNotificationMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract SetAttributesForPlayersMessage SetAttributesForPlayers(List<PlayerAndAttributes> playerAndAttributes, SetAttributesForPlayersMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract SetAttributesMessage SetAttributes(string playerId, List<PlayerAttribute> attributes, SetAttributesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract SetCurrenciesMessage SetCurrencies(List<Currency> currencies, SetCurrenciesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract ValidateInAppPurchaseMessage ValidateInAppPurchase(string receipt, ValidateInAppPurchaseMessage.OnResponse deleg, float? timeoutInSeconds = null);

		/// <summary>
		/// Unlike the request methods, the email calls return a LoginState at once and report
		/// completion through OnEmailLoginCompleteDelegate.
		/// </summary>
		public abstract LoginState RegisterEmail(string email, string password, LoginEmailFlow.OnEmailLoginCompleteDelegate onEmailLoginComplete);
		public abstract LoginState AssociateEmailToAdditionalPlayer(string email, string password, LoginEmailFlow.OnEmailLoginCompleteDelegate onEmailLoginComplete);
		public abstract GetMyGroupsMessage GetMyGroups(string groupType, GetMyGroupsMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetRandomGroupsMessage GetRandomGroups(string groupType, int groupSizeMin, int groupSizeMax, int maxGroupsReturned, GetRandomGroupsMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract SearchForGroupsMessage SearchForGroups(SearchForGroupsRequest.SearchType searchType, string searchString, string groupType, int pageSize, int pageIndex, SearchForGroupsMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract LeaveGroupMessage LeaveGroup(string groupName, string groupType, LeaveGroupMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract RemovePlayerFromGroupMessage RemovePlayerFromGroup(string groupName, string groupType, string playerId, RemovePlayerFromGroupMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract SetGroupAttributesMessage SetGroupAttributes(string groupName, string groupType, List<GroupAttribute> attributes, SetGroupAttributesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract SendJoinGroupRequestMessage SendJoinGroupRequest(string groupName, string groupType, int maxGroupSize, SendJoinGroupRequestMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetPaginatedGroupMemberAttributesMessage GetPaginatedGroupMemberAttributes(string groupName, string groupType, List<string> attributeNames, int pageNumber, int pageSize, GetPaginatedGroupMemberAttributesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract SetGroupMemberAttributesMessage SetGroupMemberAttributes(string groupName, string groupType, List<string> playerIds, List<PlayerAttribute> attributes, SetGroupMemberAttributesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetReceivedJoinGroupRequestsMessage GetReceivedJoinGroupRequests(string groupType, GetReceivedJoinGroupRequestsMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract SendJoinGroupInviteMessage SendJoinGroupInvite(string groupName, string groupType, string playerId, long expirationInMillis, SendJoinGroupInviteMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetMyReceivedGroupInvitesMessage GetMyReceivedGroupInvites(string groupType, GetMyReceivedGroupInvitesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetGroupsAttributesMessage GetGroupsAttributes(List<GroupDescriptor> groups, GetGroupsAttributesMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetGroupsAttributesByIdMessage GetGroupsAttributesById(List<string> groupIds, List<string> attributeNames, GetGroupsAttributesByIdMessage.OnResponse deleg, float? timeoutInSeconds = null);
		public abstract GetGroupsMetaDataMessage GetGroupsMetaData(List<GroupDescriptor> groups, GetGroupsMetaDataMessage.OnResponse deleg, float? timeoutInSeconds = null);
		/// <summary>
		/// These attach to and detach from onGroupMembershipModified with += and -=.
		/// </summary>
		public abstract void AddGroupMembershipModifiedCallback(OnGroupMembershipModifiedNotification deleg);
		public abstract void RemoveGroupMembershipModifiedCallback(OnGroupMembershipModifiedNotification deleg);

		/// <summary>
		/// Must run before any login: the login methods read the gameId, store and Facebook wrapper
		/// that it stores. It also wires the client's log, exception and disconnect handlers and
		/// its edge address.
		/// </summary>
		public abstract void InitTelbeto(string gameId, FacebookWrapper facebookWrapper, TelbetoClient.OnLogMessageDelegate onLogMessage, TelbetoClient.OnDisconnectedDelegateWithDescription onDisconnected, TelbetoClient.OnExceptionDelegate onException, string edgeDistributorUri, string store = null);
		/// <summary>
		/// TelbetoImpl treats Login as the device login.
		/// </summary>
		public abstract LoginState Login(Action<bool> onLoginComplete);
		public abstract LoginState LogInToTelbeto(Action<bool> onLoginComplete);
		public abstract LoginState LoginFacebookPlayer(Action<bool> onLoginComplete);
		public abstract LoginState RegisterFacebook(Action<bool> onRegisterComplete);
		/// <summary>
		/// In TelbetoImpl this returns true for non-email logins after starting the disconnect;
		/// email logins return LogoutEmail's result.
		/// </summary>
		public abstract bool Logout(OnLogoutDelegate onLogout);
		public abstract void Think();
		public abstract void Disconnect();

		/// <summary>
		/// A read-only view of loginId; the public field itself can still be written directly.
		/// </summary>
		public string LoginId
		{
			get
			{
				return this.loginId;
			}
		}
	}
}

/*
 * Turns each call into one request object of a matching message type and sends it. The request is
 * built from the caller's arguments, and one of four Send overloads is picked by which of the
 * callback and the timeout were supplied. The same object is then returned so the caller keeps a
 * handle on it. Most methods wrap construction and sending in a try/catch that logs through
 * TelbetoClient.Instance and returns null. Five shorter overloads have no try/catch. The remaining
 * pair adds and removes handlers on the shared onMailMessage delegate. The calls cover
 * leaderboards, mail, matchmaking, attribute locking, currency and purchase receipts, and nickname
 * checks.
 */
using System;
using System.Collections.Generic;
namespace zenmetor.Telbeto
{
	public sealed partial class TelbetoImpl : Telbeto
	{
		/// <summary>
		/// Requests leaderboard entries whose rank lies between minRank and maxRank for the given
		/// entity type. Neither the range nor the name is checked here, so a reversed or empty
		/// range goes out as given. Returns the sent message, or null if building or sending it
		/// threw.
		/// </summary>
		public override GetLeaderboardEntriesByRankRangeMessage GetLeaderboardEntriesByRankRange(string leaderboardName, long minRank, long maxRank, EntityType type, GetLeaderboardEntriesByRankRangeMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			// Declared outside the try so that both the success path and the catch block can
			// assign it before the single return.
			GetLeaderboardEntriesByRankRangeMessage result;
			try
			{
				GetLeaderboardEntriesByRankRangeMessage getLeaderboardEntriesByRankRangeMessage = new GetLeaderboardEntriesByRankRangeMessage(leaderboardName, minRank, maxRank, type);
				// Picks the Send overload by which optional inputs are present. With a timeout of
				// 5 and a callback, Send(deleg, 5) runs. With only a timeout of 5, Send(5) runs.
				// With only a callback, Send(deleg) runs. With neither, the bare Send() runs. The
				// order of the tests matters, because the combined case has to be checked before
				// either single case would catch it.
				if (timeoutInSeconds != null && deleg != null)
				{
					// timeoutInSeconds.Value is read only inside branches where the nullable has
					// been tested as non-null, so it cannot throw here.
					getLeaderboardEntriesByRankRangeMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					getLeaderboardEntriesByRankRangeMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					getLeaderboardEntriesByRankRangeMessage.Send(deleg);
				}
				else
				{
					getLeaderboardEntriesByRankRangeMessage.Send();
				}
				// The returned object is the same instance that was sent, not a copy, so a caller
				// holding it sees whatever the message type later stores on it.
				result = getLeaderboardEntriesByRankRangeMessage;
			}
			catch (Exception ex)
			{
				// Environment.StackTrace is taken inside the catch, so it records the call path
				// that reached this method alongside the exception's own trace.
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				// Any exception, from the constructor or from Send, becomes a null return, so
				// callers must null-check before using the message.
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Pages through leaderboard entries whose score lies between minScore and maxScore.
		/// Results come back in the given sortOrder. page and pageSize are handed to the message
		/// unchanged. Any exception is logged and turns into a null result.
		/// </summary>
		public override GetLeaderboardEntriesByScoreRangeMessage GetLeaderboardEntriesByScoreRange(string leaderboardName, long minScore, long maxScore, int page, int pageSize, EntityType type, LeaderboardSortingOrder sortOrder, GetLeaderboardEntriesByScoreRangeMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			GetLeaderboardEntriesByScoreRangeMessage result;
			try
			{
				// sortOrder is the only argument that separates this constructor call from the
				// shorter overload below.
				GetLeaderboardEntriesByScoreRangeMessage getLeaderboardEntriesByScoreRangeMessage = new GetLeaderboardEntriesByScoreRangeMessage(leaderboardName, minScore, maxScore, page, pageSize, type, sortOrder);
				// Same four-way choice of Send overload as the other requests. For example, a null
				// timeout with a non-null callback ends in Send(deleg).
				if (timeoutInSeconds != null && deleg != null)
				{
					getLeaderboardEntriesByScoreRangeMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					getLeaderboardEntriesByScoreRangeMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					getLeaderboardEntriesByScoreRangeMessage.Send(deleg);
				}
				else
				{
					getLeaderboardEntriesByScoreRangeMessage.Send();
				}
				result = getLeaderboardEntriesByScoreRangeMessage;
			}
			catch (Exception ex)
			{
				// Logged with the current stack so the failing request can be traced, then
				// swallowed.
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Overload without a sort order. It has no try/catch, so an exception from the constructor
		/// or from Send reaches the caller instead of producing a null return.
		/// </summary>
		public override GetLeaderboardEntriesByScoreRangeMessage GetLeaderboardEntriesByScoreRange(string leaderboardName, long minScore, long maxScore, int page, int pageSize, EntityType type, GetLeaderboardEntriesByScoreRangeMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			// No sortOrder is passed, so the ordering is whatever this shorter constructor sets.
			GetLeaderboardEntriesByScoreRangeMessage getLeaderboardEntriesByScoreRangeMessage = new GetLeaderboardEntriesByScoreRangeMessage(leaderboardName, minScore, maxScore, page, pageSize, type);
			if (timeoutInSeconds != null && deleg != null)
			{
				getLeaderboardEntriesByScoreRangeMessage.Send(deleg, timeoutInSeconds.Value);
			}
			else if (timeoutInSeconds != null)
			{
				getLeaderboardEntriesByScoreRangeMessage.Send(timeoutInSeconds.Value);
			}
			else if (deleg != null)
			{
				getLeaderboardEntriesByScoreRangeMessage.Send(deleg);
			}
			else
			{
				getLeaderboardEntriesByScoreRangeMessage.Send();
			}
			// Only reached when nothing threw, so the return value here is never null.
			return getLeaderboardEntriesByScoreRangeMessage;
		}

		/// <summary>
		/// Fetches the entries belonging to the listed owner ids on one leaderboard for the given
		/// entity type. The ownerIds list reference is passed straight to the message constructor.
		/// Returns null after logging if anything throws.
		/// </summary>
		public override GetLeaderboardEntriesMessage GetLeaderboardEntries(string leaderboardName, List<string> ownerIds, EntityType type, GetLeaderboardEntriesMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			GetLeaderboardEntriesMessage result;
			try
			{
				GetLeaderboardEntriesMessage getLeaderboardEntriesMessage = new GetLeaderboardEntriesMessage(leaderboardName, ownerIds, type);
				// The callback and the timeout are independent options. Either one, both or
				// neither can be supplied, and each combination maps to its own Send overload.
				if (timeoutInSeconds != null && deleg != null)
				{
					getLeaderboardEntriesMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					getLeaderboardEntriesMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					getLeaderboardEntriesMessage.Send(deleg);
				}
				else
				{
					getLeaderboardEntriesMessage.Send();
				}
				result = getLeaderboardEntriesMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				// A null here means the request failed locally. It does not signal a server
				// response.
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Asks for the size of each named leaderboard in a single request. The whole list goes
		/// into one message rather than one request per name.
		/// </summary>
		public override GetLeaderboardsSizeMessage GetLeaderboardsSize(List<string> leaderboardNames, GetLeaderboardsSizeMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			GetLeaderboardsSizeMessage result;
			try
			{
				// The list is handed over as is, with no copy or check in this method, so a null
				// or empty list reaches the message constructor unchanged.
				GetLeaderboardsSizeMessage getLeaderboardsSizeMessage = new GetLeaderboardsSizeMessage(leaderboardNames);
				if (timeoutInSeconds != null && deleg != null)
				{
					getLeaderboardsSizeMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					getLeaderboardsSizeMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					getLeaderboardsSizeMessage.Send(deleg);
				}
				else
				{
					getLeaderboardsSizeMessage.Send();
				}
				result = getLeaderboardsSizeMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				// Construction or send failures are logged and reported as null, as in the other
				// wrapped requests.
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Removes the entry owned by ownerId from the named leaderboard. It follows the same
		/// build, dispatch, return pattern, and exceptions are logged and mapped to null.
		/// </summary>
		public override RemoveLeaderboardEntryMessage RemoveLeaderboardEntry(string leaderboardName, string ownerId, RemoveLeaderboardEntryMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			RemoveLeaderboardEntryMessage result;
			try
			{
				// Both identifiers are passed through without validation.
				RemoveLeaderboardEntryMessage removeLeaderboardEntryMessage = new RemoveLeaderboardEntryMessage(leaderboardName, ownerId);
				if (timeoutInSeconds != null && deleg != null)
				{
					removeLeaderboardEntryMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					removeLeaderboardEntryMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					removeLeaderboardEntryMessage.Send(deleg);
				}
				else
				{
					removeLeaderboardEntryMessage.Send();
				}
				result = removeLeaderboardEntryMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Writes several leaderboard entries in one request. Each LeaderboardEntry carries its own
		/// target, because no leaderboard name is taken separately here.
		/// </summary>
		public override SetLeaderboardEntriesMessage SetLeaderboardEntries(List<LeaderboardEntry> entries, SetLeaderboardEntriesMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			SetLeaderboardEntriesMessage result;
			try
			{
				// The list is given to the message constructor by reference.
				SetLeaderboardEntriesMessage setLeaderboardEntriesMessage = new SetLeaderboardEntriesMessage(entries);
				if (timeoutInSeconds != null && deleg != null)
				{
					setLeaderboardEntriesMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					setLeaderboardEntriesMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					setLeaderboardEntriesMessage.Send(deleg);
				}
				else
				{
					setLeaderboardEntriesMessage.Send();
				}
				result = setLeaderboardEntriesMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				// On failure none of the entries' outcome is known to the caller, only that null
				// came back.
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Builds one request naming source owners on a source leaderboard and a single target
		/// owner on a target leaderboard. The combined value is worked out by whatever handles
		/// SetLeaderboardEntryAsAccumulationMessage, not by this method.
		/// </summary>
		public override SetLeaderboardEntryAsAccumulationMessage SetLeaderboardEntryAsAccumulation(string sourceLeaderboardName, List<string> sourceOwnerIds, string targetLeaderboardName, string targetOwnerId, SetLeaderboardEntryAsAccumulationMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			SetLeaderboardEntryAsAccumulationMessage result;
			try
			{
				// The argument order here, source name, source owners, target name, target owner,
				// must match the constructor's parameter order, since the two names and the two
				// owner arguments share types.
				SetLeaderboardEntryAsAccumulationMessage setLeaderboardEntryAsAccumulationMessage = new SetLeaderboardEntryAsAccumulationMessage(sourceLeaderboardName, sourceOwnerIds, targetLeaderboardName, targetOwnerId);
				// Dispatch follows the usual rule. For example, a timeout of 10 with no callback
				// ends in Send(10).
				if (timeoutInSeconds != null && deleg != null)
				{
					setLeaderboardEntryAsAccumulationMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					setLeaderboardEntryAsAccumulationMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					setLeaderboardEntryAsAccumulationMessage.Send(deleg);
				}
				else
				{
					setLeaderboardEntryAsAccumulationMessage.Send();
				}
				result = setLeaderboardEntryAsAccumulationMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Single-entry counterpart of SetLeaderboardEntries. It wraps one LeaderboardEntry in its
		/// own message and sends it.
		/// </summary>
		public override SetLeaderboardEntryMessage SetLeaderboardEntry(LeaderboardEntry entry, SetLeaderboardEntryMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			SetLeaderboardEntryMessage result;
			try
			{
				SetLeaderboardEntryMessage setLeaderboardEntryMessage = new SetLeaderboardEntryMessage(entry);
				if (timeoutInSeconds != null && deleg != null)
				{
					setLeaderboardEntryMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					setLeaderboardEntryMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					setLeaderboardEntryMessage.Send(deleg);
				}
				else
				{
					setLeaderboardEntryMessage.Send();
				}
				result = setLeaderboardEntryMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				// Exceptions are logged, not rethrown, so the caller sees only a null result.
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Deletes one mail message by its id. Returns the sent request, or null after logging any
		/// exception.
		/// </summary>
		public override DeleteMailMessage DeleteMail(string id, DeleteMailMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			DeleteMailMessage result;
			try
			{
				// The id is not checked for null or empty before it goes into the message.
				DeleteMailMessage deleteMailMessage = new DeleteMailMessage(id);
				if (timeoutInSeconds != null && deleg != null)
				{
					deleteMailMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					deleteMailMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					deleteMailMessage.Send(deleg);
				}
				else
				{
					deleteMailMessage.Send();
				}
				result = deleteMailMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Deletes mail already read by recipientPlayerId, narrowed by the given tags. Which
		/// messages actually match is decided outside this method.
		/// </summary>
		public override DeleteReadMailMessagesMessage DeleteReadMailMessages(string recipientPlayerId, List<string> tags, DeleteReadMailMessagesMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			DeleteReadMailMessagesMessage result;
			try
			{
				// recipientPlayerId and tags are forwarded in this order, and both are strings or
				// lists of strings, so swapping them would still compile.
				DeleteReadMailMessagesMessage deleteReadMailMessagesMessage = new DeleteReadMailMessagesMessage(recipientPlayerId, tags);
				if (timeoutInSeconds != null && deleg != null)
				{
					deleteReadMailMessagesMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					deleteReadMailMessagesMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					deleteReadMailMessagesMessage.Send(deleg);
				}
				else
				{
					deleteReadMailMessagesMessage.Send();
				}
				result = deleteReadMailMessagesMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				// Logged and mapped to null, the same as the other wrapped mail calls.
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Inbox status filtered by tags. Its tagless overload below has no exception handling.
		/// </summary>
		public override GetInboxStatusMessage GetInboxStatus(List<string> tags, GetInboxStatusMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			GetInboxStatusMessage result;
			try
			{
				// The tags list is forwarded as given.
				GetInboxStatusMessage getInboxStatusMessage = new GetInboxStatusMessage(tags);
				if (timeoutInSeconds != null && deleg != null)
				{
					getInboxStatusMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					getInboxStatusMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					getInboxStatusMessage.Send(deleg);
				}
				else
				{
					getInboxStatusMessage.Send();
				}
				result = getInboxStatusMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Tagless overload. It has no try/catch, so an exception from building or sending the
		/// message reaches the caller rather than producing null.
		/// </summary>
		public override GetInboxStatusMessage GetInboxStatus(GetInboxStatusMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			// Uses the parameterless constructor, so no tag filter is set on the message.
			GetInboxStatusMessage getInboxStatusMessage = new GetInboxStatusMessage();
			if (timeoutInSeconds != null && deleg != null)
			{
				getInboxStatusMessage.Send(deleg, timeoutInSeconds.Value);
			}
			else if (timeoutInSeconds != null)
			{
				getInboxStatusMessage.Send(timeoutInSeconds.Value);
			}
			else if (deleg != null)
			{
				getInboxStatusMessage.Send(deleg);
			}
			else
			{
				getInboxStatusMessage.Send();
			}
			// The returned message is never null on this path, because failures surface as
			// exceptions instead.
			return getInboxStatusMessage;
		}

		/// <summary>
		/// Fetches a single mail message by id. Exceptions are logged and give a null result.
		/// </summary>
		public override GetMailMessageByIdMessage GetMailMessageById(string id, GetMailMessageByIdMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			GetMailMessageByIdMessage result;
			try
			{
				GetMailMessageByIdMessage getMailMessageByIdMessage = new GetMailMessageByIdMessage(id);
				if (timeoutInSeconds != null && deleg != null)
				{
					getMailMessageByIdMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					getMailMessageByIdMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					getMailMessageByIdMessage.Send(deleg);
				}
				else
				{
					getMailMessageByIdMessage.Send();
				}
				result = getMailMessageByIdMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Pages through mail with an optional unread-only filter and a tag filter. page and size
		/// are forwarded as given, with no range checks, so zero or negative values reach the
		/// message constructor unchanged.
		/// </summary>
		public override GetMailMessage GetMail(int page, int size, bool unreadMessagesOnly, List<string> tags, GetMailMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			GetMailMessage result;
			try
			{
				// Parameter order is page, size, unread flag, then tags. page and size are both
				// int, so swapping them would still compile.
				GetMailMessage getMailMessage = new GetMailMessage(page, size, unreadMessagesOnly, tags);
				if (timeoutInSeconds != null && deleg != null)
				{
					getMailMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					getMailMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					getMailMessage.Send(deleg);
				}
				else
				{
					getMailMessage.Send();
				}
				result = getMailMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				// Failures give null after logging.
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Overload without tags. It has no try/catch, so an exception reaches the caller instead
		/// of becoming null.
		/// </summary>
		public override GetMailMessage GetMail(int page, int size, bool unreadMessagesOnly, GetMailMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			// The three-argument constructor leaves the tag filter to that constructor's own
			// handling.
			GetMailMessage getMailMessage = new GetMailMessage(page, size, unreadMessagesOnly);
			if (timeoutInSeconds != null && deleg != null)
			{
				getMailMessage.Send(deleg, timeoutInSeconds.Value);
			}
			else if (timeoutInSeconds != null)
			{
				getMailMessage.Send(timeoutInSeconds.Value);
			}
			else if (deleg != null)
			{
				getMailMessage.Send(deleg);
			}
			else
			{
				getMailMessage.Send();
			}
			return getMailMessage;
		}

		/// <summary>
		/// Pages through mail sent by the current player, filtered by tags. Wrapped in the usual
		/// try/catch that logs and returns null.
		/// </summary>
		public override GetSentMailMessagesMessage GetSentMailMessages(int page, int size, List<string> tags, GetSentMailMessagesMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			GetSentMailMessagesMessage result;
			try
			{
				GetSentMailMessagesMessage getSentMailMessagesMessage = new GetSentMailMessagesMessage(page, size, tags);
				if (timeoutInSeconds != null && deleg != null)
				{
					getSentMailMessagesMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					getSentMailMessagesMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					getSentMailMessagesMessage.Send(deleg);
				}
				else
				{
					getSentMailMessagesMessage.Send();
				}
				result = getSentMailMessagesMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				// Null return after logging, so callers must not dereference the result unchecked.
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Tagless overload of GetSentMailMessages. Exceptions propagate to the caller because
		/// there is no try/catch.
		/// </summary>
		public override GetSentMailMessagesMessage GetSentMailMessages(int page, int size, GetSentMailMessagesMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			// Only page and size go to this constructor.
			GetSentMailMessagesMessage getSentMailMessagesMessage = new GetSentMailMessagesMessage(page, size);
			if (timeoutInSeconds != null && deleg != null)
			{
				getSentMailMessagesMessage.Send(deleg, timeoutInSeconds.Value);
			}
			else if (timeoutInSeconds != null)
			{
				getSentMailMessagesMessage.Send(timeoutInSeconds.Value);
			}
			else if (deleg != null)
			{
				getSentMailMessagesMessage.Send(deleg);
			}
			else
			{
				getSentMailMessagesMessage.Send();
			}
			return getSentMailMessagesMessage;
		}

		/// <summary>
		/// Subscribes a handler to mail notifications by combining it into the shared onMailMessage
		/// delegate. Adding the same handler twice makes it run twice per notification. Combining
		/// with null leaves the delegate unchanged.
		/// </summary>
		public override void AddMailMessageCallback(Telbeto.OnMailMessageNotification deleg)
		{
			// onMailMessage is declared elsewhere in this partial class. Whatever raises it is not
			// in this method.
			this.onMailMessage += deleg;
		}

		/// <summary>
		/// Unsubscribes a handler. Delegate removal drops the last matching entry in the invocation
		/// list, and removing a handler that was never added leaves the delegate unchanged without
		/// throwing.
		/// </summary>
		public override void RemoveMailMessageCallback(Telbeto.OnMailMessageNotification deleg)
		{
			this.onMailMessage -= deleg;
		}

		/// <summary>
		/// Marks one mail message as read by id. Returns the sent message, or null after logging an
		/// exception.
		/// </summary>
		public override MarkMailAsReadMessage MarkMailAsRead(string id, MarkMailAsReadMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			MarkMailAsReadMessage result;
			try
			{
				MarkMailAsReadMessage markMailAsReadMessage = new MarkMailAsReadMessage(id);
				if (timeoutInSeconds != null && deleg != null)
				{
					markMailAsReadMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					markMailAsReadMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					markMailAsReadMessage.Send(deleg);
				}
				else
				{
					markMailAsReadMessage.Send();
				}
				result = markMailAsReadMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Marks as read the mail for recipientPlayerId that matches the given tags. This is the
		/// bulk counterpart of MarkMailAsRead.
		/// </summary>
		public override MarkMailMessagesAsReadMessage MarkMailMessagesAsRead(string recipientPlayerId, List<string> tags, MarkMailMessagesAsReadMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			MarkMailMessagesAsReadMessage result;
			try
			{
				MarkMailMessagesAsReadMessage markMailMessagesAsReadMessage = new MarkMailMessagesAsReadMessage(recipientPlayerId, tags);
				if (timeoutInSeconds != null && deleg != null)
				{
					markMailMessagesAsReadMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					markMailMessagesAsReadMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					markMailMessagesAsReadMessage.Send(deleg);
				}
				else
				{
					markMailMessagesAsReadMessage.Send();
				}
				result = markMailMessagesAsReadMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				// Logged and returned as null.
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Sends mail from fromPlayerId to toPlayerId with subject, body, tags and an optional
		/// expiry. A null expiryDate is passed on as null, not replaced with a default here.
		/// </summary>
		public override SendMailMessage SendMail(string fromPlayerId, string toPlayerId, string subject, string body, List<string> tags, DateTime? expiryDate, SendMailMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			SendMailMessage result;
			try
			{
				// Six positional arguments, four of them strings, so the order must match the
				// constructor exactly. A swapped subject and body would still compile.
				SendMailMessage sendMailMessage = new SendMailMessage(fromPlayerId, toPlayerId, subject, body, tags, expiryDate);
				// Dispatch is the same four-way rule. For example, a callback with a null timeout
				// ends in Send(deleg).
				if (timeoutInSeconds != null && deleg != null)
				{
					sendMailMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					sendMailMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					sendMailMessage.Send(deleg);
				}
				else
				{
					sendMailMessage.Send();
				}
				result = sendMailMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				// Failure to build or send the mail gives null after logging.
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Overload without an expiry date. It has no try/catch, so exceptions reach the caller
		/// rather than becoming a null return.
		/// </summary>
		public override SendMailMessage SendMail(string fromPlayerId, string toPlayerId, string subject, string body, List<string> tags, SendMailMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			// The five-argument constructor is used, so any expiry is left to that constructor's
			// handling.
			SendMailMessage sendMailMessage = new SendMailMessage(fromPlayerId, toPlayerId, subject, body, tags);
			if (timeoutInSeconds != null && deleg != null)
			{
				sendMailMessage.Send(deleg, timeoutInSeconds.Value);
			}
			else if (timeoutInSeconds != null)
			{
				sendMailMessage.Send(timeoutInSeconds.Value);
			}
			else if (deleg != null)
			{
				sendMailMessage.Send(deleg);
			}
			else
			{
				sendMailMessage.Send();
			}
			return sendMailMessage;
		}

		/// <summary>
		/// Sends a list of matchmaking score deltas in one request. How each delta is applied is
		/// outside this method. Exceptions are logged and give null.
		/// </summary>
		public override ApplyDeltaToMatchmakingScoresMessage ApplyDeltaToMatchmakingScores(List<MatchmakingScoreDelta> matchmakingScores, ApplyDeltaToMatchmakingScoresMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			ApplyDeltaToMatchmakingScoresMessage result;
			try
			{
				// The list reference goes to the constructor unchanged.
				ApplyDeltaToMatchmakingScoresMessage applyDeltaToMatchmakingScoresMessage = new ApplyDeltaToMatchmakingScoresMessage(matchmakingScores);
				if (timeoutInSeconds != null && deleg != null)
				{
					applyDeltaToMatchmakingScoresMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					applyDeltaToMatchmakingScoresMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					applyDeltaToMatchmakingScoresMessage.Send(deleg);
				}
				else
				{
					applyDeltaToMatchmakingScoresMessage.Send();
				}
				result = applyDeltaToMatchmakingScoresMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Asks for up to numMatches candidates for playerId whose score falls between minScore and
		/// maxScore on one matchmaking board, for the given presence type.
		/// </summary>
		public override GetMatchesByScoreRangeMessage GetMatchesByScoreRange(string matchmakingId, PresenceType presenceType, string playerId, long minScore, long maxScore, int numMatches, GetMatchesByScoreRangeMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			GetMatchesByScoreRangeMessage result;
			try
			{
				// Argument order is id, presence type, player, min score, max score, count.
				// minScore and maxScore are both long, so swapping them would still compile.
				GetMatchesByScoreRangeMessage getMatchesByScoreRangeMessage = new GetMatchesByScoreRangeMessage(matchmakingId, presenceType, playerId, minScore, maxScore, numMatches);
				if (timeoutInSeconds != null && deleg != null)
				{
					getMatchesByScoreRangeMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					getMatchesByScoreRangeMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					getMatchesByScoreRangeMessage.Send(deleg);
				}
				else
				{
					getMatchesByScoreRangeMessage.Send();
				}
				result = getMatchesByScoreRangeMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				// Any exception yields null after logging.
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Asks for the sizes of several matchmaking boards for one presence type in a single
		/// request.
		/// </summary>
		public override GetMatchmakingBoardsSizeMessage GetMatchmakingBoardsSize(List<string> matchmakingIds, PresenceType type, GetMatchmakingBoardsSizeMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			GetMatchmakingBoardsSizeMessage result;
			try
			{
				GetMatchmakingBoardsSizeMessage getMatchmakingBoardsSizeMessage = new GetMatchmakingBoardsSizeMessage(matchmakingIds, type);
				if (timeoutInSeconds != null && deleg != null)
				{
					getMatchmakingBoardsSizeMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					getMatchmakingBoardsSizeMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					getMatchmakingBoardsSizeMessage.Send(deleg);
				}
				else
				{
					getMatchmakingBoardsSizeMessage.Send();
				}
				result = getMatchmakingBoardsSizeMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				// Logged and mapped to null.
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Lists players holding locks on the current player, paged by firstResult and
		/// maxResultsToReturn, and returning the named attributes.
		/// </summary>
		public override GetPlayersWhoLockedMeMessage GetPlayersWhoLockedMe(int maxResultsToReturn, int firstResult, List<string> attributeNames, GetPlayersWhoLockedMeMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			GetPlayersWhoLockedMeMessage result;
			try
			{
				// The constructor takes maxResultsToReturn before firstResult, which is the
				// reverse of the usual offset-then-count order, and both are int.
				GetPlayersWhoLockedMeMessage getPlayersWhoLockedMeMessage = new GetPlayersWhoLockedMeMessage(maxResultsToReturn, firstResult, attributeNames);
				if (timeoutInSeconds != null && deleg != null)
				{
					getPlayersWhoLockedMeMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					getPlayersWhoLockedMeMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					getPlayersWhoLockedMeMessage.Send(deleg);
				}
				else
				{
					getPlayersWhoLockedMeMessage.Send();
				}
				result = getPlayersWhoLockedMeMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Requests a lock of lockDurationSeconds on the listed players and the named attributes,
		/// with the optimisticLocking flag passed through. It is the first step before
		/// SetAttributesAndUnlock, although this method does not enforce that order.
		/// </summary>
		public override LockAndGetAttributesMessage LockAndGetAttributes(List<string> attributeNames, int lockDurationSeconds, bool optimisticLocking, List<string> playerIds, LockAndGetAttributesMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			LockAndGetAttributesMessage result;
			try
			{
				// attributeNames comes first and playerIds last, and both are List<string>, so the
				// order must match the constructor's parameters.
				LockAndGetAttributesMessage lockAndGetAttributesMessage = new LockAndGetAttributesMessage(attributeNames, lockDurationSeconds, optimisticLocking, playerIds);
				if (timeoutInSeconds != null && deleg != null)
				{
					lockAndGetAttributesMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					lockAndGetAttributesMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					lockAndGetAttributesMessage.Send(deleg);
				}
				else
				{
					lockAndGetAttributesMessage.Send();
				}
				result = lockAndGetAttributesMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				// Null after logging means the lock request was never sent or failed while being
				// built.
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Writes attributes for each player in the list and releases their locks. It pairs with
		/// LockAndGetAttributes above.
		/// </summary>
		public override SetAttributesAndUnlockMessage SetAttributesAndUnlock(List<PlayerAndAttributes> playerAndAttributes, SetAttributesAndUnlockMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			SetAttributesAndUnlockMessage result;
			try
			{
				SetAttributesAndUnlockMessage setAttributesAndUnlockMessage = new SetAttributesAndUnlockMessage(playerAndAttributes);
				if (timeoutInSeconds != null && deleg != null)
				{
					setAttributesAndUnlockMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					setAttributesAndUnlockMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					setAttributesAndUnlockMessage.Send(deleg);
				}
				else
				{
					setAttributesAndUnlockMessage.Send();
				}
				result = setAttributesAndUnlockMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				// Exceptions are logged and give null.
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Marks the listed players active on the listed matchmaking boards. Both lists are
		/// forwarded as given.
		/// </summary>
		public override SetMatchmakingPlayersActiveMessage SetMatchmakingPlayersActive(List<string> listMatchmakingIds, List<string> playerIds, SetMatchmakingPlayersActiveMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			SetMatchmakingPlayersActiveMessage result;
			try
			{
				// Both arguments are List<string>, so the boards list must come before the players
				// list to match the constructor.
				SetMatchmakingPlayersActiveMessage setMatchmakingPlayersActiveMessage = new SetMatchmakingPlayersActiveMessage(listMatchmakingIds, playerIds);
				if (timeoutInSeconds != null && deleg != null)
				{
					setMatchmakingPlayersActiveMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					setMatchmakingPlayersActiveMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					setMatchmakingPlayersActiveMessage.Send(deleg);
				}
				else
				{
					setMatchmakingPlayersActiveMessage.Send();
				}
				result = setMatchmakingPlayersActiveMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Marks players inactive on the listed boards. Each PlayerAndTTL pairs a player with its
		/// own time-to-live value.
		/// </summary>
		public override SetMatchmakingPlayersInactiveMessage SetMatchmakingPlayersInactive(List<string> listMatchmakingIds, List<PlayerAndTTL> listPlayersAndTTLs, SetMatchmakingPlayersInactiveMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			SetMatchmakingPlayersInactiveMessage result;
			try
			{
				SetMatchmakingPlayersInactiveMessage setMatchmakingPlayersInactiveMessage = new SetMatchmakingPlayersInactiveMessage(listMatchmakingIds, listPlayersAndTTLs);
				if (timeoutInSeconds != null && deleg != null)
				{
					setMatchmakingPlayersInactiveMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					setMatchmakingPlayersInactiveMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					setMatchmakingPlayersInactiveMessage.Send(deleg);
				}
				else
				{
					setMatchmakingPlayersInactiveMessage.Send();
				}
				result = setMatchmakingPlayersInactiveMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Sets absolute matchmaking scores, as opposed to the deltas taken by
		/// ApplyDeltaToMatchmakingScores.
		/// </summary>
		public override SetMatchmakingScoresMessage SetMatchmakingScores(List<MatchmakingScore> matchmakingScores, SetMatchmakingScoresMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			SetMatchmakingScoresMessage result;
			try
			{
				SetMatchmakingScoresMessage setMatchmakingScoresMessage = new SetMatchmakingScoresMessage(matchmakingScores);
				if (timeoutInSeconds != null && deleg != null)
				{
					setMatchmakingScoresMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					setMatchmakingScoresMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					setMatchmakingScoresMessage.Send(deleg);
				}
				else
				{
					setMatchmakingScoresMessage.Send();
				}
				result = setMatchmakingScoresMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Applies a signed delta to the currency identified by currencyType. The int delta is
		/// forwarded unchecked, so negative and zero values pass through.
		/// </summary>
		public override ApplyCurrencyDeltaMessage ApplyCurrencyDelta(int currencyType, int delta, ApplyCurrencyDeltaMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			ApplyCurrencyDeltaMessage result;
			try
			{
				// currencyType and delta are both int, so swapping them would still compile.
				ApplyCurrencyDeltaMessage applyCurrencyDeltaMessage = new ApplyCurrencyDeltaMessage(currencyType, delta);
				if (timeoutInSeconds != null && deleg != null)
				{
					applyCurrencyDeltaMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					applyCurrencyDeltaMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					applyCurrencyDeltaMessage.Send(deleg);
				}
				else
				{
					applyCurrencyDeltaMessage.Send();
				}
				result = applyCurrencyDeltaMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Checks nickName within the scope of gameId. Both strings are forwarded in this order.
		/// </summary>
		public override CheckNickNameMessage CheckNickName(string nickName, string gameId, CheckNickNameMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			CheckNickNameMessage result;
			try
			{
				CheckNickNameMessage checkNickNameMessage = new CheckNickNameMessage(nickName, gameId);
				if (timeoutInSeconds != null && deleg != null)
				{
					checkNickNameMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					checkNickNameMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					checkNickNameMessage.Send(deleg);
				}
				else
				{
					checkNickNameMessage.Send();
				}
				result = checkNickNameMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Sends a purchase receipt to be consumed. The receipt string goes to the message
		/// unchanged.
		/// </summary>
		public override ConsumeInAppPurchaseMessage ConsumeInAppPurchase(string receipt, ConsumeInAppPurchaseMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			ConsumeInAppPurchaseMessage result;
			try
			{
				ConsumeInAppPurchaseMessage consumeInAppPurchaseMessage = new ConsumeInAppPurchaseMessage(receipt);
				if (timeoutInSeconds != null && deleg != null)
				{
					consumeInAppPurchaseMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					consumeInAppPurchaseMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					consumeInAppPurchaseMessage.Send(deleg);
				}
				else
				{
					consumeInAppPurchaseMessage.Send();
				}
				result = consumeInAppPurchaseMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				// Logged and mapped to null, so a failed consume is seen only as a null return.
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Creates a wallet receipt for a currency type and provider with the given initial state.
		/// receiptData is forwarded as given.
		/// </summary>
		public override CreateWalletReceiptMessage CreateWalletReceipt(int currencyType, string providerType, string receiptData, ReceiptState initialState, CreateWalletReceiptMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			CreateWalletReceiptMessage result;
			try
			{
				// providerType and receiptData are both strings and must keep this order.
				CreateWalletReceiptMessage createWalletReceiptMessage = new CreateWalletReceiptMessage(currencyType, providerType, receiptData, initialState);
				if (timeoutInSeconds != null && deleg != null)
				{
					createWalletReceiptMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					createWalletReceiptMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					createWalletReceiptMessage.Send(deleg);
				}
				else
				{
					createWalletReceiptMessage.Send();
				}
				result = createWalletReceiptMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Deletes every attribute of playerId in one request. It follows the same dispatch rule
		/// and the log-then-null handling for exceptions.
		/// </summary>
		public override DeleteAllAttributesMessage DeleteAllAttributes(string playerId, DeleteAllAttributesMessage.OnResponse deleg, float? timeoutInSeconds)
		{
			DeleteAllAttributesMessage result;
			try
			{
				DeleteAllAttributesMessage deleteAllAttributesMessage = new DeleteAllAttributesMessage(playerId);
				if (timeoutInSeconds != null && deleg != null)
				{
					deleteAllAttributesMessage.Send(deleg, timeoutInSeconds.Value);
				}
				else if (timeoutInSeconds != null)
				{
					deleteAllAttributesMessage.Send(timeoutInSeconds.Value);
				}
				else if (deleg != null)
				{
					deleteAllAttributesMessage.Send(deleg);
				}
				else
				{
					deleteAllAttributesMessage.Send();
				}
				result = deleteAllAttributesMessage;
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.ExceptionDetailsToErrorLog(ex, Environment.StackTrace);
				// Null tells the caller the delete request was not sent successfully from this
				// side.
				result = null;
			}
			return result;
		}
	}
}

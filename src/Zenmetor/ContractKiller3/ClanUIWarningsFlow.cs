/*
 * Maps clan warning and confirmation codes to localization keys and shows the resolved text in
 * dialogs. Callers pass a WARNING_TYPES or NOTIFICATION_TYPES value, optionally with a parameter,
 * and the key from one of two static tables is resolved through Strings.GetStringFormat. Success
 * messages open a GirlStandardDialog with an OK button, warnings open an OK dialog and
 * notifications open a yes/no dialog. The shorter overloads fill in an empty parameter, the clan
 * warning title and null callbacks, then delegate to the fullest overload. A code with no table
 * entry gives an empty message rather than an exception.
 */
namespace Zenmetor.ContractKiller3
{
	using System;
	using System.Collections.Generic;

	public static class ClanUIWarningsFlow
	{
		/// <summary>
		/// Result codes for clan operations, covering both failures and successes;
		/// ShowSuccessDialog and ShowWarningDialog read the same table. Every member except NONE
		/// has an entry in _warnings, so NONE resolves to an empty message.
		/// </summary>
		public enum WARNING_TYPES
		{
			NONE,
			CLAN_WAS_SUCCESSFULLY_CREATED,
			CANT_FIND_RANDOM_CLANS,
			CANT_FIND_CLAN_BY_NAME,
			ERROR_ON_FIND_CLAN,
			YOU_HAVENT_CLAN_INVITES,
			YOU_CANT_GET_CLAN_INVITES,
			YOU_SUCCESSFULLY_SEND_INVITE_TO_PLAYER_WITH_NICK,
			YOU_CANT_SEND_INVITE_TO_THIS_PLAYER,
			YOU_ALREADY_SEND_INVITE_TO_THIS_PLAYER,
			YOU_CANT_SEND_INVITE_PLAYER_NOT_FOUND,
			YOU_CANT_DISBAND_CLAN_WITH_MEMBERS,
			YOU_HAVE_NO_CLAN_ALREADY,
			YOU_HAVENT_REQUESTS_TO_JOIN_THE_CLAN,
			YOU_CANT_GET_REQUESTS_TO_JOIN_THE_CLAN,
			YOU_ALREADY_HAVE_CLAN,
			CREATE_CLAN_ERROR_NAME_EXIST,
			CREATE_CLAN_ERROR_INVALID_NAME,
			CREATE_CLAN_ERROR_INVALID_DESCRIPTION,
			CREATE_CLAN_ERROR_INVALID_RESTRICTIONS,
			CREATE_CLAN_ERROR_NOT_ENOUGH_CURRENCY,
			CANT_PROMOTE_MEMBER,
			CANT_DEMOTE_MEMBER,
			CANT_KICK_MEMBER,
			CANT_KICK_INVALID_ACCESS_LEVEL,
			LEADER_CANT_BE_KICKED,
			CANT_DECLINE_MEMBER_REQUEST,
			CANT_ACCEPT_MEMBER_REQUEST_CLAN_FILLED,
			CANT_ACCEPT_MEMBER_REQUEST_ALREADY_IN_CLAN,
			REQUEST_TO_JOIN_WAS_SUCCESSFULLY_SENDED,
			CANT_DECLINE_CLAN_INVITE,
			PLAYER_ALREADY_NOT_IN_CLAN,
			CANT_ACCEPT_INVITE_CLAN_NO_MORE_EXIST,
			CANT_ACCEPT_INVITE_CLAN_IS_FULL,
			CANT_JOIN_BY_RESTRICTION,
			CANT_JOIN_BY_CLAN_LEAVE_TIME,
			CANT_PLAYER_JOIN_BY_CLAN_LEAVE_TIME,
			REJECTED_ON_JOIN_TO_CLAN,
			CANT_JOIN_TO_THIS_CLAN,
			CANT_JOIN_CLAN_IS_FILLED,
			YOU_ALREADY_SEND_REQUEST_TO_THIS_CLAN,
			YOU_SUCCESSFULLY_JOIN_TO_CLAN,
			CLAN_DOES_NOT_EXIST,

			/// <summary>
			/// War slot, clan base and map equip codes. Several separate an access level failure
			/// from a state conflict, such as a map that is already equipped.
			/// </summary>
			WAR_SLOTS_ALREADY_CHANGED,
			YOU_SELECT_TOO_MANY_WAR_SLOTS,
			NEW_WAR_SLOTS_HAS_NO_CHANGES,
			CANT_CHANGE_WAR_SLOTS_INVALID_ACCESS_LEVEL,
			CANT_EDIT_CLAN_BASE_INVALID_ACCESS_LEVEL,
			CANT_SWAP_DEFENDERS_INVALID_ACCESS_LEVEL,
			CANT_SWAP_DEFENDERS_NOT_ACTUAL_CELLS_INFO,
			CANT_EQUIP_CLAN_BASE_MAP_INVALID_ACCESS_LEVEL,
			CANT_EQUIP_CLAN_BASE_MAP_ALREADY_EQUIPPED,
			CANT_ADD_CLAN_ITEM_FAIL_TO_SYNCHRONIZE,
			CLANWAR_NOT_ENDED,

			/// <summary>
			/// Clan war search and base setup validation codes, ending with the two UNKNOWN_ERROR
			/// codes.
			/// </summary>
			CANNOT_FIND_CLAN_FOR_CLAN_WAR,
			NOT_DEFENDED_CELLS_FOUND,
			INVALID_MEMBER_FOUND,
			UNASSIGNED_DEFENDER,
			SHOULD_ASSIGN_MORE_MEMBERS,
			TOO_MANY_BRIDGES,
			UNLINKED_CELL_DETECTED,
			BASE_SETUP_UNKNOWN_ERROR,
			MAP_EQUIP_UNKNOWN_ERROR
		}

		/// <summary>
		/// Confirmation prompts shown in yes/no dialogs by ShowNotificationDialog; all six members
		/// have a key in _notifications.
		/// </summary>
		public enum NOTIFICATION_TYPES
		{
			YOU_REALY_WANT_DISBAND_CLAN,
			YOU_REALY_WANT_LEAVE_CLAN,
			YOU_REALY_WANT_PROMOTE_MEMBER_WITH_NICK,
			YOU_REALY_WANT_PROMOTE_OFFICER_WITH_NICK,
			YOU_REALY_WANT_DEMOTE_OFFICER_WITH_NICK,
			YOU_REALY_WANT_KICK_PLAYER_WITH_NICK
		}

		/// <summary>
		/// Lookup from warning code to localization key, built once when the class is first used.
		/// Entry order does not matter. A duplicate key would make Dictionary.Add throw during type
		/// initialization, breaking every member of this class. A code left out only yields an
		/// empty message, because GetWarningMessage checks ContainsKey first.
		/// </summary>
		private static Dictionary<WARNING_TYPES, string> _warnings = new Dictionary<WARNING_TYPES, string>()
		{
			{WARNING_TYPES.CANT_FIND_RANDOM_CLANS, "LID_YOU_FIRST_WHO_CAN_CREATE_CLAN"},
			{WARNING_TYPES.CANT_FIND_CLAN_BY_NAME, "LID_CANT_FIND_CLAN_BY_NAME"},
			{WARNING_TYPES.ERROR_ON_FIND_CLAN, "LID_ERROR_ON_FIND_CLAN"},
			{WARNING_TYPES.YOU_HAVENT_CLAN_INVITES, "LID_YOU_HAVENT_CLAN_INVITES"},
			{WARNING_TYPES.YOU_CANT_GET_CLAN_INVITES, "LID_YOU_CANT_GET_CLAN_INVITES"},
			{WARNING_TYPES.YOU_SUCCESSFULLY_SEND_INVITE_TO_PLAYER_WITH_NICK, "LID_YOU_SUCCESFULLY_SEND_INVITE_TO_PLAYER_WITH_NICK"},
			{WARNING_TYPES.YOU_CANT_SEND_INVITE_TO_THIS_PLAYER, "LID_YOU_CANT_SEND_INVITE_TO_THIS_PLAYER"},
			{WARNING_TYPES.YOU_CANT_DISBAND_CLAN_WITH_MEMBERS, "LID_YOU_CANT_DISBAND_CLAN_WITH_MEMBERS"},
			{WARNING_TYPES.YOU_HAVENT_REQUESTS_TO_JOIN_THE_CLAN, "LID_YOU_HAVENT_REQUESTS_TO_JOIN_THE_CLAN"},
			{WARNING_TYPES.YOU_CANT_GET_REQUESTS_TO_JOIN_THE_CLAN, "LID_YOU_CANT_GET_REQUESTS_TO_JOIN_THE_CLAN"},

			{WARNING_TYPES.CREATE_CLAN_ERROR_NAME_EXIST, "LID_CREATE_CLAN_ERROR_NAME_EXIST"},
			{WARNING_TYPES.CREATE_CLAN_ERROR_INVALID_NAME, "LID_CREATE_CLAN_ERROR_INVALID_NAME"},
			{WARNING_TYPES.CREATE_CLAN_ERROR_INVALID_DESCRIPTION, "LID_CREATE_CLAN_ERROR_INVALID_DESCRIPTION"},
			{WARNING_TYPES.CREATE_CLAN_ERROR_NOT_ENOUGH_CURRENCY, "LID_CREATE_CLAN_ERROR_NOT_ENOUGH_CURRENCY"},

			{WARNING_TYPES.CANT_PROMOTE_MEMBER, "LID_YOU_CANT_PROMOTE_MEMBER"},
			{WARNING_TYPES.CANT_DEMOTE_MEMBER, "LID_YOU_CANT_DEMOTE_MEMBER"},
			{WARNING_TYPES.CANT_KICK_MEMBER, "LID_YOU_CANT_KICK_MEMBER"},
			{WARNING_TYPES.CANT_DECLINE_MEMBER_REQUEST, "LID_YOU_CANT_DECLINE_THIS_REQUEST"},
			{WARNING_TYPES.CANT_ACCEPT_MEMBER_REQUEST_CLAN_FILLED, "LID_CANT_ACCEPT_MEMBER_REQUEST_CLAN_FILLED"},
			{WARNING_TYPES.CANT_ACCEPT_MEMBER_REQUEST_ALREADY_IN_CLAN, "LID_THIS_PLAYER_IS_ALREADY_IN_THE_CLAN"},
			{WARNING_TYPES.REQUEST_TO_JOIN_WAS_SUCCESSFULLY_SENDED, "LID_REQUEST_TO JOIN_WAS_SUCCESFULLY_SENDED"},

			{WARNING_TYPES.CANT_DECLINE_CLAN_INVITE, "LID_YOU_CANT_DECLINE_CLAN_INVITE"},
			{WARNING_TYPES.CANT_ACCEPT_INVITE_CLAN_NO_MORE_EXIST, "LID_YOU_CANT_ACCEPT_INVITE_CLAN_NO_MORE_EXIST"},
			{WARNING_TYPES.CANT_ACCEPT_INVITE_CLAN_IS_FULL, "LID_YOU_CANT_ACCEPT_INVITE_CLAN_IS_FULL"},
			{WARNING_TYPES.CANT_JOIN_BY_RESTRICTION, "LID_CANT_JOIN_BY_RESTRICTION"},
			{WARNING_TYPES.CANT_JOIN_BY_CLAN_LEAVE_TIME, "LID_CANT_JOIN_BY_CLAN_LEAVE_TIME"},
			{WARNING_TYPES.CANT_PLAYER_JOIN_BY_CLAN_LEAVE_TIME, "LID_CANT_PLAYER_JOIN_BY_CLAN_LEAVE_TIME"},
			{WARNING_TYPES.REJECTED_ON_JOIN_TO_CLAN, "LID_YOU_REJECTED_ON_JOIN_TO_CLAN"},
			{WARNING_TYPES.CANT_JOIN_TO_THIS_CLAN, "LID_YOU_CANT_JOIN_TO_THIS_CLAN"},
			{WARNING_TYPES.CANT_JOIN_CLAN_IS_FILLED, "LID_CANT_JOIN_CLAN_IS_FILLED"},

			{WARNING_TYPES.YOU_ALREADY_SEND_INVITE_TO_THIS_PLAYER, "LID_YOU_ALREADY_SEND_INVITE_TO_THIS_PLAYER"},
			{WARNING_TYPES.YOU_CANT_SEND_INVITE_PLAYER_NOT_FOUND, "LID_YOU_CANT_SEND_INVITE_PLAYER_WITH_NICK_NOT_FOUND"},
			{WARNING_TYPES.YOU_ALREADY_SEND_REQUEST_TO_THIS_CLAN, "LID_YOU_ALREADY_SEND_REQUEST_TO_THIS_CLAN"},
			{WARNING_TYPES.CREATE_CLAN_ERROR_INVALID_RESTRICTIONS, "LID_CREATE_CLAN_ERROR_INVALID_RESTRICTIONS"},

			{WARNING_TYPES.PLAYER_ALREADY_NOT_IN_CLAN, "LID_PLAYER_ALREADY_NOT_IN_CLAN"},
			{WARNING_TYPES.YOU_ALREADY_HAVE_CLAN, "LID_YOU_ALREADY_HAVE_CLAN"},
			{WARNING_TYPES.CLAN_WAS_SUCCESSFULLY_CREATED, "LID_CLAN_WAS_SUCCESSFULLY_CREATED"},
			{WARNING_TYPES.CLAN_DOES_NOT_EXIST, "LID_CLAN_DOES_NOT_EXIST"},
			{WARNING_TYPES.CANT_KICK_INVALID_ACCESS_LEVEL, "LID_CANT_KICK_INVALID_ACCESS_LEVEL"},
			{WARNING_TYPES.LEADER_CANT_BE_KICKED, "LID_LEADER_CANT_BE_KICKED"},
			{WARNING_TYPES.YOU_SUCCESSFULLY_JOIN_TO_CLAN, "LID_YOU_SUCCESFULLY_JOIN_TO_CLAN"},
			{WARNING_TYPES.YOU_HAVE_NO_CLAN_ALREADY, "LID_YOU_HAVE_NO_CLAN_ALREADY"},

			{WARNING_TYPES.CANT_SWAP_DEFENDERS_INVALID_ACCESS_LEVEL, "LID_CANT_SWAP_DEFENDERS_INVALID_ACCESS_LEVEL"},
			{WARNING_TYPES.CANT_SWAP_DEFENDERS_NOT_ACTUAL_CELLS_INFO, "LID_CANT_SWAP_DEFENDERS_NOT_ACTUAL_CELLS_INFO"},
			{WARNING_TYPES.CANT_EDIT_CLAN_BASE_INVALID_ACCESS_LEVEL, "LID_CANT_EDIT_CLAN_BASE_INVALID_ACCESS_LEVEL"},
			{WARNING_TYPES.CLANWAR_NOT_ENDED, "LID_CLANWAR_NOT_ENDED"},

			{WARNING_TYPES.CANT_CHANGE_WAR_SLOTS_INVALID_ACCESS_LEVEL, "LID_CANT_CHANGE_WAR_SLOTS_INVALID_ACCESS_LEVEL"},
			{WARNING_TYPES.WAR_SLOTS_ALREADY_CHANGED, "LID_WAR_SLOTS_ALREADY_CHANGED"},
			{WARNING_TYPES.YOU_SELECT_TOO_MANY_WAR_SLOTS, "LID_YOU_SELECT_TOO_MANY_WAR_SLOTS"},
			{WARNING_TYPES.NEW_WAR_SLOTS_HAS_NO_CHANGES, "LID_NEW_WAR_SLOTS_HAS_NO_CHANGES"},

			{WARNING_TYPES.CANT_EQUIP_CLAN_BASE_MAP_INVALID_ACCESS_LEVEL, "LID_CANT_EQUIP_CLAN_BASE_MAP_INVALID_ACCESS_LEVEL"},
			{WARNING_TYPES.CANT_EQUIP_CLAN_BASE_MAP_ALREADY_EQUIPPED, "LID_CANT_EQUIP_CLAN_BASE_MAP_ALREADY_EQUIPPED"},
			{WARNING_TYPES.CANT_ADD_CLAN_ITEM_FAIL_TO_SYNCHRONIZE, "LID_CANT_ADD_CLAN_ITEM_FAIL_TO_SYNCHRONIZE"},

			{WARNING_TYPES.CANNOT_FIND_CLAN_FOR_CLAN_WAR, "LID_CANNOT_FIND_CLAN_FOR_CLAN_WAR"},
			{WARNING_TYPES.NOT_DEFENDED_CELLS_FOUND, "LID_NOT_DEFENDED_CELLS_FOUND"},
			{WARNING_TYPES.INVALID_MEMBER_FOUND, "LID_INVALID_MEMBER_FOUND"},
			{WARNING_TYPES.UNASSIGNED_DEFENDER, "LID_UNASSIGNED_DEFENDER"},
			{WARNING_TYPES.SHOULD_ASSIGN_MORE_MEMBERS, "LID_SHOULD_ASSIGN_MORE_MEMBERS"},
			{WARNING_TYPES.TOO_MANY_BRIDGES, "LID_TOO_MANY_BRIDGES"},
			{WARNING_TYPES.UNLINKED_CELL_DETECTED, "LID_UNLINKED_CELL_DETECTED"},
			{WARNING_TYPES.BASE_SETUP_UNKNOWN_ERROR, "LID_BASE_SETUP_UNKNOWN_ERROR"},
			{WARNING_TYPES.MAP_EQUIP_UNKNOWN_ERROR, "LID_MAP_EQUIP_UNKNOWN_ERROR"}
		};

		/// <summary>
		/// Same scheme for confirmation prompts; every key here carries the LID_MESSAGE_ prefix.
		/// </summary>
		private static Dictionary<NOTIFICATION_TYPES, string> _notifications = new Dictionary<NOTIFICATION_TYPES, string>()
		{
			{NOTIFICATION_TYPES.YOU_REALY_WANT_DISBAND_CLAN, "LID_MESSAGE_YOU_REALY_WANT_DISBAND_CLAN"},
			{NOTIFICATION_TYPES.YOU_REALY_WANT_LEAVE_CLAN, "LID_MESSAGE_YOU_REALY_WANT_LEAVE_CLAN"},
			{NOTIFICATION_TYPES.YOU_REALY_WANT_PROMOTE_MEMBER_WITH_NICK, "LID_MESSAGE_YOU_REALY_WANT_PROMOTE_MEMBER_WITH_NICK"},
			{NOTIFICATION_TYPES.YOU_REALY_WANT_PROMOTE_OFFICER_WITH_NICK, "LID_MESSAGE_YOU_REALY_WANT_PROMOTE_OFFICER_WITH_NICK"},
			{NOTIFICATION_TYPES.YOU_REALY_WANT_DEMOTE_OFFICER_WITH_NICK, "LID_MESSAGE_YOU_REALY_WANT_DEMOTE_OFFICER_WITH_NICK"},
			{NOTIFICATION_TYPES.YOU_REALY_WANT_KICK_PLAYER_WITH_NICK, "LID_MESSAGE_YOU_REALY_WANT_KICK_PLAYER_WITH_NICK"}
		};

		/// <summary>
		/// Single-argument form: string.Empty is still passed on as the format parameter.
		/// </summary>
		public static string GetWarningMessage(WARNING_TYPES warning)
		{
			return GetWarningMessage(warning, string.Empty);
		}

		/// <summary>
		/// Looks up the key and formats it with parameter through the localization layer. Example:
		/// CANT_KICK_MEMBER resolves to "LID_YOU_CANT_KICK_MEMBER" and is formatted. NONE finds no
		/// key, so result stays empty and string.Empty is returned without calling localization.
		/// </summary>
		public static string GetWarningMessage(WARNING_TYPES warning, string parameter)
		{
			string result = string.Empty;
			// Checking ContainsKey before the indexer means an unmapped code never raises
			// KeyNotFoundException.
			if (_warnings.ContainsKey(warning))
			{
				result = _warnings[warning];
			}
			return !string.IsNullOrEmpty(result) ? Zenmetor.Localization.Strings.GetStringFormat(result, parameter) : string.Empty;
		}

		/// <summary>
		/// Forwards the notification with an empty parameter.
		/// </summary>
		public static string GetNotificationMessage(NOTIFICATION_TYPES warning)
		{
			return GetNotificationMessage(warning, string.Empty);
		}

		/// <summary>
		/// Mirrors GetWarningMessage over _notifications. Every declared member is mapped, so an
		/// empty result only comes from a value outside the declared members, e.g. one cast from an
		/// int.
		/// </summary>
		public static string GetNotificationMessage(NOTIFICATION_TYPES notification, string parameter)
		{
			string result = string.Empty;
			if (_notifications.ContainsKey(notification))
			{
				result = _notifications[notification];
			}
			return !string.IsNullOrEmpty(result) ? Zenmetor.Localization.Strings.GetStringFormat(result, parameter) : string.Empty;
		}

		/// <summary>
		/// Shortcuts that default to an empty parameter and no callback.
		/// </summary>
		public static void ShowSuccessDialog(WARNING_TYPES warning)
		{
			ShowSuccessDialog(warning, string.Empty, null);
		}

		public static void ShowSuccessDialog(WARNING_TYPES warning, string parameter)
		{
			ShowSuccessDialog(warning, parameter, null);
		}

		/// <summary>
		/// Titles the dialog with "LID_TITLE_CLAN_SUCCESS_OPERATION" and shows the formatted
		/// warning text with an OK button. The OK handler is a lambda around LangUtils.InvokeEvent,
		/// so the dialog always receives a non-null delegate even when okAction is null.
		/// </summary>
		public static void ShowSuccessDialog(WARNING_TYPES warning, string parameter, Action okAction)
		{
			string title = Zenmetor.Localization.Strings.GetString("LID_TITLE_CLAN_SUCCESS_OPERATION");
			string message = GetWarningMessage(warning, parameter);
			GirlStandardDialog.Create(title, message, Zenmetor.Localization.Strings.GetString("LID_OK"), () =>
			{
				LangUtils.InvokeEvent(okAction);
			}, string.Empty, null);
		}

		/// <summary>
		/// These overloads fill in whatever the caller omits: "LID_TITLE_CLAN_WARNING" as the
		/// title, string.Empty as the parameter and null as the callback. They then call the
		/// four-argument form.
		/// </summary>
		public static void ShowWarningDialog(WARNING_TYPES warning)
		{
			ShowWarningDialog(warning, string.Empty, Zenmetor.Localization.Strings.GetString("LID_TITLE_CLAN_WARNING"), null);
		}

		public static void ShowWarningDialog(WARNING_TYPES warning, Action okAction)
		{
			ShowWarningDialog(warning, string.Empty, Zenmetor.Localization.Strings.GetString("LID_TITLE_CLAN_WARNING"), okAction);
		}

		public static void ShowWarningDialog(WARNING_TYPES warning, string parameter)
		{
			ShowWarningDialog(warning, parameter, Zenmetor.Localization.Strings.GetString("LID_TITLE_CLAN_WARNING"), null);
		}

		public static void ShowWarningDialog(WARNING_TYPES warning, string parameter, Action okAction)
		{
			ShowWarningDialog(warning, parameter, Zenmetor.Localization.Strings.GetString("LID_TITLE_CLAN_WARNING"), okAction);
		}

		/// <summary>
		/// This is the only ShowWarningDialog overload that takes a custom title. okAction goes
		/// straight to StandardDialog.CreateOK without the wrapping ShowSuccessDialog applies.
		/// </summary>
		public static void ShowWarningDialog(WARNING_TYPES warning, string parameter, string title, Action okAction)
		{
			string message = GetWarningMessage(warning, parameter);
			// A code with no key still opens the dialog, just with an empty message.
			StandardDialog.CreateOK(title, message, okAction);
		}

		/// <summary>
		/// Uses an empty parameter and the clan warning title. Both callbacks are passed through
		/// unchanged, so either may be null.
		/// </summary>
		public static void ShowNotificationDialog(NOTIFICATION_TYPES notification, Action yesAction, Action noAction)
		{
			ShowNotificationDialog(notification, string.Empty, Zenmetor.Localization.Strings.GetString("LID_TITLE_CLAN_WARNING"), yesAction, noAction);
		}

		/// <summary>
		/// Because noAction defaults to null, a call with a notification, a parameter and only a
		/// yes handler binds here.
		/// </summary>
		public static void ShowNotificationDialog(NOTIFICATION_TYPES notification, string parameter, Action yesAction, Action noAction = null)
		{
			ShowNotificationDialog(notification, parameter, Zenmetor.Localization.Strings.GetString("LID_TITLE_CLAN_WARNING"), yesAction, noAction);
		}

		/// <summary>
		/// Resolves the prompt text, including the parameter, and opens a yes/no dialog. An
		/// unmapped notification still opens the dialog with an empty message.
		/// </summary>
		public static void ShowNotificationDialog(NOTIFICATION_TYPES notification, string parameter, string title, Action yesAction, Action noAction)
		{
			string message = GetNotificationMessage(notification, parameter);
			StandardDialog.CreateYesNo(title, message, yesAction, noAction);
		}
	}
}

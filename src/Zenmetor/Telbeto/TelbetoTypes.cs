/*
 * Declares the value sets used for authentication and login progress, calendar events, catalog
 * sorting, disconnects, documents, server endpoints, errors and recovery, social login,
 * leaderboards, logging, matchmaking, platforms, receipts, recurrence and service kinds, plus a
 * social-login wrapper interface. Each enum here uses implicit numbering from 0 in declaration
 * order, so inserting or reordering a member changes the numeric value of every member after it.
 */
using System;

namespace zenmetor.Telbeto {
    /// <summary>
    /// ALREADY_AUTHENTICATED is 1 and ERROR is 2; EDGE_SERVER_LOGIN_IN_PROGRESS comes last at 3
    /// rather than beside AUTHENTICATING.
    /// </summary>
    public enum AuthenticationState {
        AUTHENTICATING,
        ALREADY_AUTHENTICATED,
        ERROR,
        EDGE_SERVER_LOGIN_IN_PROGRESS
    }

    /// <summary>
    /// ACTIVE is 0 and so the default; CalendarEventTransitionState below tracks start and end
    /// separately, with NOT_STARTED as its default.
    /// </summary>
    public enum CalendarEventState {
        ACTIVE,
        CONSUMING,
        CONSUMED
    }

    public enum CalendarEventTransitionState {
        NOT_STARTED,
        STARTED,
        ENDED
    }

    /// <summary>
    /// Each sort key is paired ascending then descending, so even values are ASC and odd values
    /// DESC, and value / 2 gives the key: PRICE_DESC is 3, and 3 / 2 = 1, the price pair.
    /// </summary>
    public enum CatalogSort {
        NAME_ASC,
        NAME_DESC,
        PRICE_ASC,
        PRICE_DESC,
        CURRENCY_ASC,
        CURRENCY_DESC,
        CUSTOM_ASC,
        CUSTOM_DESC
    }

    /// <summary>
    /// ClientInitiated is 0, so an unset reason reads as a client-initiated disconnect.
    /// </summary>
    public enum DisconnectReason {
        ClientInitiated,
        ServerDisconnected,
        NetworkError
    }

    public enum DocumentOwnerType {
        PLAYER,
        GAME,
        GROUP,
        ADMINISTRATOR
    }

    /// <summary>
    /// Twenty environments numbered LOCAL 0 to PROD_CHINA_AND 19; names do not match values, since
    /// DEV is 4 and DEV4 is 7.
    /// </summary>
    public enum Endpoint {
        LOCAL,
        STAGE1,
        STAGE2,
        PREPROD,
        DEV,
        DEV2,
        DEV3,
        DEV4,
        DEV5,
        TEST,
        TEST2,
        TEST3,
        TEST4,
        LOAD,
        CERT,
        SUBMISSION,
        PROD,
        PROD2,
        PROD_CHINA_IOS,
        PROD_CHINA_AND
    }

    public enum EntityType {
        PLAYER,
        GROUP
    }

    /// <summary>
    /// DISCARD is 0 and thus the default recovery choice.
    /// </summary>
    public enum ErrorAction {
        DISCARD,
        HOLD_AND_RESEND,
        FIX_AND_RESEND
    }

    /// <summary>
    /// Holds 106 codes with implicit values; NO_ERROR is 104 and CGS_ERROR 105, so an uninitialized
    /// ErrorType is DUPLICATE_TRANSACTION (0), not NO_ERROR, and a success test has to compare
    /// against NO_ERROR explicitly.
    /// </summary>
    public enum ErrorType {
        DUPLICATE_TRANSACTION,
        DUPLICATE_TRANSACTION_FAILURE,
        DUPLICATE_TRANSACTION_SUCCESS,
        DUPLICATE_TRANSACTION_WAITING,
        UNKNOWN_ERROR,
        CANNOT_PROCESS_REQUEST,
        INVALID_REQUEST_MESSAGE,
        INVALID_GAMEID,
        INVALID_PLAYERID,
        INVALID_REQUEST_DEPRECATED,
        INVALID_REQUEST_PARAMETERS,
        INVALID_PLAYERNAME,
        MESSAGE_RATE_EXCEEDED,
        USER_COUNT_EXCEEDED,
        INVALID_SESSION,
        SESSION_EXPIRED,
        USER_NOT_FOUND,
        USER_ALREADY_PRESENT,
        PLAYER_ALREADY_EXISTS,
        PLAYER_EXISTS_ON_SEPARATE_STORE,
        PLAYER_EXISTS_ON_SEPARATE_GAME,
        PLAYER_NOT_FOUND,
        ACCOUNT_NAME_TAKEN,
        AUTHENTICATION_FAILURE,
        REGISTRATION_FAILURE,
        CREDENTIAL_NOT_FOUND,
        UNSUPPORTED_ACCOUNT_TYPE,
        CREATE_PLAYER_ERROR,
        RETIRE_PLAYER_ERROR,
        INVALID_MATCH_MAKER_NAME,
        CREDENTIAL_ALREADY_ATTACHED_TO_SAME_PLAYER,
        CREDENTIAL_ATTACHED_TO_DIFFERENT_PLAYER,
        RESOLVE_CONFLICT_ERROR,
        FACEBOOK_CREDENTIAL_VALIDATION_ERROR,
        CURRENT_NICKNAME_INVALID,
        PLAYER_ATTACHED_TO_DIFFERENT_CREDENTIAL,
        INVALID_EMAIL,
        INVALID_PASSWORD,
        NEED_NEW_PASSWORD,
        TEMPORARY_PASSWORD_EXPIRED,
        EMAIL_ALREADY_REGISTERED,
        FACEBOOK_ALREADY_REGISTERED,
        PLAYER_ALREADY_REGISTERED,
        AUTH_TOKEN_EXPIRED,
        DEVICE_BANNED,
        LOCK_EXISTS,
        GROUP_ERROR,
        GROUP_ALREADY_EXISTS,
        GROUP_DOES_NOT_EXIST,
        CANNOT_UPDATE_ATTRIBUTE,
        CANNOT_ADD_MEMBER,
        OWNER_CANNOT_LEAVE_GROUP,
        DUPLICATE_GROUP_MEMBER,
        GROUP_JOIN_REQUEST_ALREADY_EXISTS,
        GROUP_INVITATION_ALREADY_EXISTS,
        UNKNOWN_MAIL_RECEIPENT,
        INVALID_MAIL_ID,
        UNKNOWN_CHAT_RECEIPENT,
        PLAYER_MUTED,
        PLAYER_NOT_JOINED_ROOM,
        LEADERBOARD_SERVER_DOWN,
        LEADERBOARD_NO_DATA,
        MATCHMAKING_SERVER_DOWN,
        ALREADY_CONSUMED,
        RECEIPT_NOT_FOUND,
        BAD_PLAYER_ID,
        UNKNOWN_PRODUCT,
        NOT_VALID,
        DECODE_FAILED,
        BAD_BID,
        RETRIEVED_BID_MISMATCH,
        VERIFY_EXCEPTION,
        RETRIEVED_PLAYER_MISMATCH,
        INVALID_IAP_RECEIPT_VERIFICATION_URL,
        IAP_INVALID,
        IAP_GAME_MISMATCH,
        IAP_PLAYER_MISMATCH,
        IAP_DOES_NOT_EXIST,
        IAP_ALREADY_CONSUMED,
        IAP_CONSUME_FAILED,
        IAP_PARSE_FAILED,
        FILE_EXISTS,
        NON_UNIQUE,
        FILE_TRANSFER_ERROR,
        FILE_NOT_FOUND,
        QUEUE_FULL,
        ITEMS_NOT_AVAILABLE,
        EMPTY_TOPOLOGY,
        URBAN_AIRSHIP_KEY_OR_SECRET_NOT_AVAILABLE,
        GLUID_DISABLED,
        EMPTY_EDGELB_RESPONSE,
        SERVER_MAINTENANCE,
        OUT_OF_SERVICE,
        UPDATE_REQUIRED,
        INVALID_REGION,
        UNKNOWN_EDGELB_RESPONSE,
        INVALID_PARAMETERS,
        TIMEOUT,
        CANCELLED,
        NOT_CONNECTED,
        ALREADY_LOGGED_IN,
        NOT_LOGGED_IN,
        EXCEPTION,
        SEND_ERROR,
        NO_ERROR,
        CGS_ERROR
    }

    /// <summary>
    /// REPLACE is 0 and therefore the default mode.
    /// </summary>
    public enum ExistingDocumentMode {
        REPLACE,
        OVERWRITE,
        ABORT,
        IGNORE
    }

    /// <summary>
    /// ERROR is 0, so a default FacebookStatus reads as an error rather than NOT_STARTED (1).
    /// </summary>
    public enum FacebookStatus {
        ERROR,
        NOT_STARTED,
        LOGGING_IN,
        COMPLETE,
        LOGGED_IN,
        LOGIN_REQUIRED
    }

    /// <summary>
    /// Login reports its outcome through the bool callback instead of a return value; auth, id,
    /// name and status are read-only.
    /// </summary>
    public interface FacebookWrapper {
        void Login(Action<bool> onFacebookLoggedIn);
        void Logout();
        string auth { get; }
        string id { get; }
        string name { get; }
        FacebookStatus status { get; }
    }

    /// <summary>
    /// SUCCESS is 0; PublicKeyStatus and SessionStatus below repeat this same two-value shape.
    /// </summary>
    public enum TelbetoResponseStatus {
        SUCCESS,
        FAILURE
    }

    public enum JoinGroupRequestStatus {
        PENDING,
        ACCEPTED,
        REJECTED,
        ERROR
    }

    public enum LeaderboardSortingOrder {
        DEFAULT,
        ASCENDING,
        DESCENDING
    }

    /// <summary>
    /// Severity rises from DEBUG 0 to ERROR 3, so a numeric test such as level &gt;= LOG_LEVEL_WARN
    /// selects warnings and errors.
    /// </summary>
    public enum LogLevel {
        LOG_LEVEL_DEBUG,
        LOG_LEVEL_INFO,
        LOG_LEVEL_WARN,
        LOG_LEVEL_ERROR
    }

    public enum LoginState {
        LOGIN_IN_PROGRESS,
        ALREADY_LOGGED_IN,
        ERROR,
        STARTED
    }

    /// <summary>
    /// NONE is 3, not 0, so a default LoginType is DEVICE.
    /// </summary>
    public enum LoginType {
        DEVICE,
        FACEBOOK,
        EMAIL,
        NONE
    }

    /// <summary>
    /// NONE is 0 and SUCCESS is 1, so a default value is not a success.
    /// </summary>
    public enum MatchmakingErrorType {
        NONE,
        SUCCESS,
        INVALID_TTL,
        ACTIVE_PID_NOT_FOUND,
        INACTIVE_PID_NOT_FOUND
    }

    public enum PlatformType {
        IOS,
        ANDROID,
        MAC,
        PC,
        WEB,
        UNKNOWN
    }

    public enum PlayerCredentialType {
        LOCAL,
        EMAIL,
        TWITTER,
        FACEBOOK,
        NICKNAME
    }

    public enum PresenceType {
        ONLINE,
        OFFLINE,
        EITHER
    }

    public enum ReceiptState {
        RECEIVED,
        SENT,
        DENIED,
        ACCEPTED
    }

    public enum RecurrenceType {
        HOURLY,
        DAILY,
        WEEKLY,
        MONTHLY,
        ANNUAL
    }

    /// <summary>
    /// UNKNOWN is 10, the last member; the default ServiceType is BUS_SERVER.
    /// </summary>
    public enum ServiceType {
        BUS_SERVER,
        EDGE_SERVER,
        CHAT_SERVICE,
        MAIL_SERVICE,
        GROUP_SERVICE,
        PLAYER_SERVICE,
        PLAYER_SERVICE_RDBMS,
        LEADERBOARD_SERVICE,
        METRICS_SERVICE,
        STORE_SERVICE,
        UNKNOWN
    }

    public enum TestUser {
        TESTUSER_1,
        TESTUSER_2,
        TESTUSER_3,
        TESTUSER_4
    }

    public enum PublicKeyStatus {
        SUCCESS,
        FAILURE
    }

    public enum SessionStatus {
        SUCCESS,
        FAILURE
    }
}

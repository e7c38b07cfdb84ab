/*
 * Declares service-layer contracts and codes: IService gives a service a state flag plus start-up,
 * shut-down, update, GUI drawing and pause hooks, IOperationStatus is a status display with
 * create, destroy and write-only text, and three enums with explicit numbers classify operations,
 * errors and failures.
 */
namespace Services {
    public interface IOperationStatus {
        void Create();
        void Destroy();
        string text { set; }
    }

    public interface IService {
        SrvState srvState { get; set; }
        void StartUp();
        void ShutDown();
        void Update();
        void DrawUnityGUI();
        void OnApplicationPause(bool pause);
    }

    /// <summary>
    /// Internal, so it is visible only within its own assembly; it exposes a uniqueness domain
    /// object and a time-critical flag.
    /// </summary>
    internal interface IUniqueCommand {
        object UniquenessDomain { get; }
        bool IsTimeCritical { get; }
    }

    /// <summary>
    /// Codes are grouped by tens: 10s startup, 20s server requests, 30 purchases, 40s Zenmetor
    /// callbacks, 50 network.
    /// </summary>
    public enum OperationCode {
        DCPUpdate = 10,
        TelbeToInit = 11,
        StatusCheck = 12,
        ServerRequest = 20,
        RequestFindOpponent = 21,
        RequestDuplicate = 22,
        ResendRequestLater = 23,
        RequestRetrivePlayerError = 24,
        RequestIAPValidate = 25,
        RequestIAPGVSValidate = 26,
        RequestIAPGSSValidate = 27,
        IAPPurchase = 30,
        TelbeToAuthenticate = 40,
        TelbeToCGSMessage = 41,
        TelbeToLBPlayerEntry = 42,
        TelbeToLBEntriesByRankRange = 43,
        TelbeToABTesting = 44,
        TelbeToMail = 45,
        NetworkConnection = 50
    }

    /// <summary>
    /// NO_ERROR is 0, so an unset OperationErrorCode means no error; the explicit values leave 6 to
    /// 9, 18 to 19 and 26 to 29 unused.
    /// </summary>
    public enum OperationErrorCode {
        NO_ERROR = 0,
        TIMEOUT = 1,
        INVALID_VERSION = 2,
        FORCE_UPDATE_IS_NOT_CONFIRMED_ONLINE = 3,
        MAINTENANCE = 4,
        THROTTLING = 5,
        NO_URL = 10,
        NO_INTERNET_CONNECTION = 11,
        NO_SERVER_RESPONSE = 12,
        NOT_SUPPORTED_SERVER_RESPONSE = 13,
        NO_CONTENT_FOUND = 14,
        NO_ACCESS = 15,
        BAD_INTERNET_CONNECTION = 16,
        DISK_OUT_OF_FREE_SPACE = 17,
        ARINV_LIMIT_OUT = 20,
        ERROR_ON_LOAD_ENVIRONMENT_CONFIGS = 21,
        ERROR_ON_DECODE_ENVIRONMENT_CONFIGS = 22,
        ERROR_ON_LOAD_GAME_CONFIGS = 23,
        ERROR_ON_DECODE_REFERENCE_CONFIGS = 24,
        ERROR_ON_READ_SUPER_PACK = 25,
        CGS_FAILURE = 30,
        BANNED = 31
    }

    /// <summary>
    /// No member is 0, so default(OperationFailCode) holds an unnamed value; codes are grouped by
    /// tens, from the timeout at 10 to the config-loading failures at 80 to 84.
    /// </summary>
    public enum OperationFailCode {
        OperationTimeout = 10,
        AuthenticationFail = 20,
        AuthenticationTimeout = 21,
        ServerResponseTimeout = 30,
        ServerResponsedFail = 31,
        ServerChangedVersion = 32,
        ServerExchangeLost = 33,
        ServerMaintenance = 34,
        ServerThrottle = 35,
        TelbetoMessageError = 40,
        TelbetoException = 41,
        IAPProductsValidationFail = 50,
        IAPTransactionFail = 51,
        IAPPurchaseValidationFail = 52,
        IAPPurchaseValidationReject = 53,
        DCPFailed = 60,
        DCPClientObsolete = 61,
        DCPClientDeprecated = 62,
        DCPConfigsFailed = 63,
        PlayerIsBanned = 64,
        DiskOutOfFreeSpace = 70,
        ErrorOnLoadEnvironmentConfig = 80,
        ErrorOnLoadMaintenanceConfig = 81,
        ErrorOnLoadReferenceConfig = 82,
        ErrorOnLoadRefOverrideConfig = 83,
        ErrorOnLoadSuperPackConfig = 84
    }

    /// <summary>
    /// Undefined is 0, so it is the state before any assignment.
    /// </summary>
    public enum SrvState {
        Undefined,
        Running,
        Stoped
    }
}

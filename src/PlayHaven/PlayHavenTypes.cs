/*
 * Declares callback signatures that mostly carry an integer request id, plus enums with explicit
 * numbers for dismissal reasons, purchase outcomes and request kinds.
 */
namespace PlayHaven {
    public delegate void BadgeUpdateHandler(int requestId, string badge);
    public delegate void DidDisplayContentHandler(int requestId);
    public delegate void DismissHandler(int requestId, DismissType dismissType);
    public delegate void ErrorHandler(int requestId, Error error);
    public delegate void PurchasePresentedTriggerHandler(int requestId, Purchase purchase);
    public delegate void RequestCompletedHandler(int requestId);
    public delegate void RequestRegisteredHandler(int requestId);
    public delegate void RewardTriggerHandler(int requestId, Reward reward);
    public delegate void SimpleDismissHandler();
    public delegate void SuccessHandler(int requestId);
    public delegate void WillDisplayContentHandler(int requestId);

    /// <summary>
    /// Values are fixed explicitly from 0 to 9, so reordering members keeps their numbers; Unknown
    /// is 0 and so the default.
    /// </summary>
    public enum DismissType {
        Unknown = 0,
        NoContent = 1,
        BackButton = 2,
        Emergency = 3,
        Launch = 4,
        NoThanks = 5,
        OptIn = 6,
        Purchase = 7,
        Reward = 8,
        SelfClose = 9
    }

    /// <summary>
    /// Unset is 5, not 0, so a default PurchaseResolution reads as Bought.
    /// </summary>
    public enum PurchaseResolution {
        Bought = 0,
        Cancelled = 1,
        Error = 2,
        Invalid = 3,
        Owned = 4,
        Unset = 5
    }

    /// <summary>
    /// Open is 0, making it the default RequestType.
    /// </summary>
    public enum RequestType {
        Open = 0,
        Metadata = 1,
        Content = 2,
        Preload = 3,
        CrossPromotionWidget = 4
    }
}

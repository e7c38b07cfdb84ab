/*
 * Enums and constants for a networking client: debug gizmo shapes, authentication and encryption
 * options, cloud regions, connection states, disconnect causes and room event caching modes.
 * Values are assigned explicitly and are not always sequential.
 */
using System;

namespace ExitGames.Client.GUI
{
    public enum GizmoType
    {
        WireSphere = 0,
        Sphere = 1,
        WireCube = 2,
        Cube = 3,
    }
}

namespace ExitGames.PUN
{
    public enum AuthModeOption
    {
        Auth = 0,
        AuthOnce = 1,
        AuthOnceWss = 2,
    }

    public enum CloudRegionCode
    {
        eu = 0,
        us = 1,
        asia = 2,
        jp = 3,
        au = 5,
        usw = 6,
        sa = 7,
        cae = 8,
        /// <summary>
        /// none is 4 while au is 5, so the codes do not follow declaration order.
        /// </summary>
        none = 4,
    }

    /// <summary>
    /// Unlike CloudRegionCode, each region is its own bit so several combine in one value, and
    /// there is no none member.
    /// </summary>
    [Flags]
    public enum CloudRegionFlag
    {
        eu = 1,
        us = 2,
        asia = 4,
        jp = 8,
        au = 16,
        usw = 32,
        sa = 64,
        cae = 128,
    }

    public enum ConnectionState
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        Disconnecting = 3,
        InitializingApplication = 4,
    }

    public enum CustomAuthenticationType : byte
    {
        Custom = 0,
        Steam = 1,
        Facebook = 2,
        /// <summary>
        /// Stored as a byte, with None at the top value 255.
        /// </summary>
        None = 255,
    }

    public enum DisconnectCause
    {
        /// <summary>
        /// Codes fall in two bands, 1022 to 1043 and 32753 to 32767, listed out of numeric order.
        /// </summary>
        DisconnectByServerUserLimit = 1042,
        ExceptionOnConnect = 1023,
        DisconnectByServerTimeout = 1041,
        DisconnectByServerLogic = 1043,
        Exception = 1026,
        InvalidAuthentication = 32767,
        MaxCcuReached = 32757,
        InvalidRegion = 32756,
        SecurityExceptionOnConnect = 1022,
        DisconnectByClientTimeout = 1040,
        InternalReceiveException = 1039,
        AuthenticationTicketExpired = 32753,
    }

    public static class EncryptionDataParameters
    {
        public const byte Mode = 0;
        public const byte Secret1 = 1;
        public const byte Secret2 = 2;
    }

    public enum EncryptionMode
    {
        PayloadEncryption = 0,
        DatagramEncryption = 10,
    }

    public enum EventCaching : byte
    {
        DoNotCache = 0,
        /// <summary>
        /// Values 1 to 3 are marked obsolete, so any use draws a compiler warning.
        /// </summary>
        [Obsolete]
        MergeCache = 1,
        [Obsolete]
        ReplaceCache = 2,
        [Obsolete]
        RemoveCache = 3,
        AddToRoomCache = 4,
        AddToRoomCacheGlobal = 5,
        RemoveFromRoomCache = 6,
        RemoveFromRoomCacheForActorsLeft = 7,
        SliceIncreaseIndex = 10,
        SliceSetIndex = 11,
        SlicePurgeIndex = 12,
        SlicePurgeUpToIndex = 13,
    }
}

/*
 * Environment state bits: each member is a distinct power of two from 1 to 32768, so several
 * combine and are tested with bitwise operators.
 */
using System;

[Flags]
public enum EnvFlags
{
    UsesOfflineProxy = 1,
    SkipDCP = 2,
    SkipTutorial = 4,
    PlayStateLoaded = 8,
    HasValidServerTime = 16,
    SessionStarted = 32,
    TelbeToConnectionEstablished = 64,
    EnvRunning = 128,
    GameServicesStarted = 256,
    UseEmbededReference = 512,
    SaveProgressionInOfflineBuild = 1024,
    GameplayRunning = 2048,
    SkipDLC = 4096,
    GameStarted = 8192,
    GameAfterSoftRestart = 16384,
    CktvActive = 32768,
}

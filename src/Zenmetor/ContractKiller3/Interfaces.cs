/*
 * Declares game-wide enums for HUD modes, build environment choice, music mood, final sequence
 * outcomes, achievements and error dialogs. Members number from zero in order, except
 * AchievementType, whose explicit values start at 1, so a default AchievementType is 0 and matches
 * no member.
 */
using Zenmetor.AOps.RefCounter;

using System;

namespace Zenmetor.ContractKiller3
{
    public enum HUDState
    {
        Normal,
        Zoomed,
        FragGrenadeThrowing,
        EMPGrenadeThrowing,
        StickyGrenadeThrowing,
        KnifeThrowing,
        LawRocketShooting,
        FinalSequence,
        PlantingBomb,
        PreFinalSecuenceDefault,
        PreFinalSecuenceScope,
        NormalSyncPvP,
        ZoomedSyncPvP,
        NormalSyncLocal,
        ReadyToStart,
    }

    public enum EnvironmentSelectionMode
    {
        FOR_DEV_CLIENT,
        FOR_SUBMISSION,
        FOR_SUBMISSION_GOOGLE,
        FOR_SUBMISSION_AMAZON,
        FOR_EDITOR,
    }

    public enum EmotionMusicState
    {
        None,
        Peace,
        War,
    }

    public enum FinalSequenceType
    {
        PVEWin,
        Fail,
        Bomb,
        Stealth,
        Intel,
        PVPWinWithSafe,
        PVPWinWithKilling,
        PVPPreWin,
    }

    public enum AchievementType
    {
        GainLevel = 1,
        CompleteTutorial = 2,
        KillBoss = 3,
        KillWithHeadshot = 4,
        CompleteContract = 5,
        CompleteChallenge = 6,
        WinPVP = 7,
    }

   public enum AchievementProp
	{
		None,
		Countable,
		Integer,
		String
	}

    /// <summary>
    /// None comes last, with value 7, so it is not the default; a zero value means RetryOrClose.
    /// </summary>
    public enum ErrorDialogType
    {
        RetryOrClose,
        Retry,
        Restart,
        Update,
        Close,
        PlayerBanned,
        NoButtons,
        None,
    }
}

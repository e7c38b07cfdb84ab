/*
 * Maps each final-sequence type to a fixed reference string, then uses that string to select a
 * skin's cutscene entry. GetObjectiveCutsceneTag searches the skin's cutscenesMap for an entry
 * whose type_tag equals the mapped string and returns that entry's settings_tag.
 */
using Zenmetor.ContractKiller3;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

public static class CutsceneConsts
{
    private static Dictionary<ObjectiveFinalSequenceType, string> _cutscenesRefIds = new Dictionary<ObjectiveFinalSequenceType, string>
    {
        { ObjectiveFinalSequenceType.PVEWin, "pve_win" },
        { ObjectiveFinalSequenceType.FailByDeath, "fail_by_death" },
        { ObjectiveFinalSequenceType.FailByTime, "fail_by_time" },
        { ObjectiveFinalSequenceType.BombWin, "win_bomb" },
        { ObjectiveFinalSequenceType.BombFail, "fail_bomb" },
        { ObjectiveFinalSequenceType.StealthWin, "win_stealth" },
        { ObjectiveFinalSequenceType.StealthFail, "fail_stealth" },
        { ObjectiveFinalSequenceType.Intel, "intel" },
        { ObjectiveFinalSequenceType.PVPWin, "pvp" },
        { ObjectiveFinalSequenceType.PVPPreWin, "pvp_pre_win" },
    };

    public static string GetObjectiveCutsceneRefId(ObjectiveFinalSequenceType obj)
    {
        // The Dictionary indexer throws KeyNotFoundException for any type not listed in the table
        // above, so every type passed in must have an entry.
        return _cutscenesRefIds[obj];
    }

    public static string GetObjectiveCutsceneTag(ObjectiveFinalSequenceType obj, PlayerBodySkinRef skinRef)
    {
        // The static string.Equals comparison is ordinal and case-sensitive. List.Find returns the
        // first matching entry, so any later entry with the same type_tag is ignored.
        PlayerBodySkinRef.CutsceneSettings cutsceneSettings = skinRef.cutscenesMap.Find(cs => string.Equals(cs.type_tag, _cutscenesRefIds[obj]));
        return cutsceneSettings.settings_tag;
    }
}

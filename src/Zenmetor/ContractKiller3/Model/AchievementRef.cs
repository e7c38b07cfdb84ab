/*
 * Achievement data with a type, a free-text parameter and a localization id, plus a map from
 * achievement type to the kind of property it tracks.
 */
using System;

namespace Zenmetor.ContractKiller3.Model
{
	[Serializable]
	public class AchievementRef : EntityRef, ILocRef
	{
	    public AchievementType type;
        public string parameter;

        [LocalizableField]
        public string lid { get; set; }

	    public static AchievementProp GetAchievementPropByType(AchievementType type)
	    {
            // Five types count up, GainLevel holds an integer, KillBoss holds a string, and every
            // other type maps to None.
            switch (type)
            {
                case AchievementType.CompleteTutorial:
                case AchievementType.KillWithHeadshot:
                case AchievementType.CompleteContract:
                case AchievementType.CompleteChallenge:
                case AchievementType.WinPVP:
                    return AchievementProp.Countable;

                case AchievementType.GainLevel:
	                return AchievementProp.Integer;
	            
                case AchievementType.KillBoss:
                    return AchievementProp.String;
                
                default:
	                return AchievementProp.None;
            }
	    }
	}
}

/*
 * Answers progress questions from rules: whether energy has reached its maximum, whether a mission
 * is shown, and whether a chapter's boss mission is completed or shown.
 */
namespace Services
{
	using Zenmetor.StringInterning;
	using Zenmetor.ContractKiller3;
	using Zenmetor.ContractKiller3.Model;
	using Zenmetor.ContractKiller3.Game.Server;
	
	
	public partial class Play
	{
		public bool IsEnergyFull()
		{
			return rules.GetEnergy() >= rules.GetMaxEnergy();
		}
		
		
		public bool IsMissionShown(string id)
		{
			return IsMissionShown(id, false);
		}
		
		
		/// <summary>
		/// A mission is shown when it is unlocked and either not yet completed or the next one in
		/// its set; the flag is passed to all three rules checks.
		/// </summary>
		public bool IsMissionShown(string id, bool ignoreLastCompleted)
		{
			return !rules.IsMissionLocked(id, ignoreLastCompleted) && (!rules.IsMissionCompleted(id, ignoreLastCompleted) || rules.IsNextMissionInSet(id, ignoreLastCompleted));
		}
		
		
		public bool IsChapterCompleted(ChapterRef chapter)
		{
			// Without an explicit bossMission, the first boss-type mission of this chapter in
			// reference data is used; if there is none, the chapter counts as not completed.
			MissionRef boss = chapter.bossMission == null ? reference.GetAll<MissionRef>().Find( m => m.chapter_ref == chapter && m.mission_type == MissionType.boss) : chapter.bossMission;
			return boss != null && rules.IsMissionCompleted(boss.id);
		}
		
		
		public bool IsChapterBossFound(ChapterRef chapter)
		{
			MissionRef boss = chapter.bossMission == null ? reference.GetAll<MissionRef>().Find( m => m.chapter_ref == chapter && m.mission_type == MissionType.boss) : chapter.bossMission;
			return boss != null && IsMissionShown(boss.id);
		}
	}
}

/*
 * Client personal-contribution rules. The level map and the max level ref are loaded from base on
 * first use and then kept. The current level, the next level and the ref for a given level are all
 * derived from those two. The next level stops at the max.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
	using Model;
	using System.Collections.Generic;

	public class ClientPersonalRules : PersonalRules
	{
		const string PERSONAL_CONTRIB_GAMEPLAY_EFFECTS_LIST_COMMON_REF_ID = "personal_contribution_gameplay_effects_list";
		/// <summary>
		/// Filled lazily and never cleared, so reference data that changes after the first call is
		/// not picked up.
		/// </summary>
		private Dictionary<int, PersonalContributionLevelRef> _levelMap;
		private PersonalContributionLevelRef _maxContributionLevelRef;
		
		public ClientPersonalRules(PlayRules playRules)
			: base(playRules)
		{
		}
		
		public override Dictionary<int, PersonalContributionLevelRef> GetContributionLevelRefs()
		{
			if (_levelMap == null)
			{
				_levelMap = base.GetContributionLevelRefs();
			}
			return _levelMap;
		}
		
		public override PersonalContributionLevelRef GetMaxLevelRef()
		{
			if (_maxContributionLevelRef == null)
			{
				_maxContributionLevelRef = base.GetMaxLevelRef();
			}
			return _maxContributionLevelRef;
		}
		
		public int GetContributionLevel()
		{
			PersonalContributionLevelRef currentLevel = GetContributionLevelRef();
			return currentLevel.level;
		}
		
		public PersonalContributionLevelRef GetNextLevelInfo()
		{
			int nextLevel = GetNextLevel();
			return GetContributionLevelRefByLevel(nextLevel);			
		}
		
		public int GetNextLevel()
		{
			int currentLevel = GetContributionLevel();
			// Example: with max level 5, level 4 gives 5, and level 5 stays 5.
			return (currentLevel != GetMaxLevelRef().level) ? currentLevel + 1 : currentLevel;
		}
		
		public PersonalContributionLevelRef GetContributionLevelRefByLevel(int level)
		{
			Dictionary<int, PersonalContributionLevelRef>  levelMap = GetContributionLevelRefs();
			// Returns null for a level that is not in the map rather than throwing.
			return levelMap.ContainsKey(level) ? levelMap[level] : null;
		}
		
		public List<string> GetGameplayEffectsFromContribution()
		{
			// Reads the list of effect ids stored under the common reference key above.
			return RefUtils.GetListOfString(_playRules.reference, PERSONAL_CONTRIB_GAMEPLAY_EFFECTS_LIST_COMMON_REF_ID);
		}
	}
}

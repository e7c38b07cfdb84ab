/*
 * Boss settings holding health and damage multipliers, plus per-level entries that CacheReference
 * parses from the listOfBossLevels text into boss_sets.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zenmetor.ContractKiller3.Model
{
	[System.Serializable]
	public class AIBossPVPRef : EntityRef
	{
		public float health_multiplier;
		public float damage_multiplier;

		public List<BossLevelSettings> boss_sets = new List<BossLevelSettings>();

		public string listOfBossLevels;

	    public override void CacheReference(IReference reference)
	    {
	        base.CacheReference(reference);

	        // Entries are split on ';' and empty ones are dropped, so a trailing ';' adds nothing;
	        // boss_sets is rebuilt on every call.
	        string[] bosses = listOfBossLevels.Split(';').Where(s => s.Length > 0).ToArray();
            boss_sets = new List<BossLevelSettings>();
            for (int i = 0; i < bosses.Length; i++)
            {
                BossLevelSettings set;
                // Numbers parse with the invariant culture, so '.' is the decimal point.
                // '1.5,2,0.3' gives power 1.5, aiming 2 and flash 0.3. Entries with fewer than
                // three numbers are skipped, and non-numeric text makes float.Parse throw.
                float[] set_p = bosses[i].Split(',').Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                if (set_p.Length >= 3)
                {
                    set = new BossLevelSettings(set_p[0], set_p[1], set_p[2]);
                    boss_sets.Add(set);
                }
            }
	    }

		public class BossLevelSettings
		{
			public float max_power;
			public float aiming_time;
			public float flash_time;

			public BossLevelSettings( float power, float aiming_t, float flash_t )
			{
				max_power = power;
				aiming_time = aiming_t;
				flash_time = flash_t;
			}
		}
	}
}

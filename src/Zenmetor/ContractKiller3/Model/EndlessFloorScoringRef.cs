/*
 * Per-floor endless scoring values, including a list of combo bonuses.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public class EndlessFloorScoringRef : EntityRef
    {
        public int floor;
        public int scoreForRegularKill;
        public int scoreForHeadshotKill;
        public int scoreForConsumableKill;
        public int maxScoreValidationValue;
        public List<int> comboScores;

        public int GetComboBonus(int comboIndex)
        {
            // comboIndex is 1-based: index 1 reads comboScores[0], while 0 or a value past the
            // list's count throws.
            return comboScores[comboIndex - 1];
        }
    }
}

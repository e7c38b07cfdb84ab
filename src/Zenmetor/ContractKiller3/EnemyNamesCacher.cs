/*
 * Builds the extra text that the label cacher should cache for an enemy description. For a boss it
 * is one description using the PvP opponent name or the mission's boss name; otherwise it is one
 * description per enemy class name, concatenated.
 */
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;


namespace Zenmetor.ContractKiller3 {
    public class EnemyNamesCacher : LabelTextCacher
    {
        public bool IsBoss;

        public void Awake()
        {
            string result = string.Empty;

            if (IsBoss)
            {
                string lid = null;

                if (PrototypeGame.Mission.IsPVPDuel)
                {
                    // In a PvP duel the opponent name is still passed through Strings.GetString,
                    // the same way as a localization id.
                    lid = Env.staticData.OpponentName;
                }
                else
                {
                    lid = PrototypeGame.Mission.Ref.lid_boss_name;
                }

                result += Strings.GetStringFormat("LID_UNIT_DESCRIPTION", Strings.GetString(lid), 0);
            }
            else
            {
                Env.play.reference.GetAll<EnemyClassNameRef>().ForEach(nameRef => result += Strings.GetStringFormat("LID_UNIT_DESCRIPTION", Strings.GetString(nameRef.lid), 0));
            }

            AdditionalCacheText = result;
        }
    }
}

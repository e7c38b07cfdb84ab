using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// The perks that a player's clan contribution gives, one short plate each, at the level of
    /// that contribution.
    /// </summary>
    public class PerksShortPageGrid : MonoBehaviour
    {
        public UIGrid Grid;

        /// <summary>
        /// A player with no contribution: every perk shadowed.
        /// </summary>
        public void Init()
        {
            Init(0, false);
        }

        public void Init(IUserProfileData profileData, bool inClan)
        {
            PersonalContributionLevelRef levelRef = Env.play.rules.GetPersonalRules().FindContributionLevelByXp(profileData.GetPersonalContributionExp(), 0);
            Init(levelRef == null ? 0 : levelRef.level, inClan);
        }

        void Init(int level, bool inClan)
        {
            Grid.transform.DestroyChildren();
            foreach (string effectId in (Env.play.rules.GetPersonalRules() as ClientPersonalRules).GetGameplayEffectsFromContribution())
            {
                GameplayEffectRef effect = Env.play.reference.Find<GameplayEffectRef>(effectId);
                if (effect == null) continue;

                // valuesByLevel starts at level 1.
                float value = level > 0 && level <= effect.valuesByLevel.Count ? effect.valuesByLevel[level - 1] : 0f;
                PerkItemShortPage plate = PerkItemShortPage.Create();
                Utils.PlaceUnder(plate.gameObject, Grid.transform);
                plate.Init(effect, value, inClan);
            }
            Grid.Reposition();
        }
    }
}


/*
 * Shows the actor's armor durability through the inherited PlayerHealthInfo display. It hides
 * itself during a stealth-sneak objective, when there is no armor, or when durability is zero, and
 * it ignores gameplay effects.
 */
using UnityEngine;    

namespace Zenmetor.ContractKiller3.HUD
{
    public class PlayerArmorInfo : PlayerHealthInfo
    {
    	public override void UpdateValue()
    	{
            if (GameplayController.ObjectiveController.Objective is ObjectiveStealthSneak)
            {
                gameObject.SetActive(false);
                return;
            }

    		Armor armor = (_actor.destructible as ArmoredDestructible).GetArmor() as Armor;
			if (armor != null && armor.GetDurability() > 0f)
			{
				gameObject.SetActive(true);
				SetValue(armor.GetDurability(), armor.GetMaxDurability());
			}
			else
			{
				gameObject.SetActive(false);
			}
    	}
        
		public override void OnGameplayEffectApplied (GameplayEffect eff)
		{}
    }
}

/*
 * Works out the damage the player takes and applies it. GetActualDamage uses cover damage while
 * the protagonist is covering and human damage otherwise. It scales the value by run multipliers
 * and by a curve over lost health. ReceiveDamage runs it before and after armor, applies the
 * shield, subtracts hp and clamps hp in immortal modes. It raises the damage event unless the
 * result is Ignored.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {

public class PlayerDestructible : ArmoredDestructible {	
	private const float MIN_HP_FRACTION_WHEN_IMMORTAL = 0.1f;
	
	[System.NonSerialized]
	public AnimationCurve ReceivedDamageCurve;
		
	public float damage_multiplier_on_side_run = 1.0f;
	public float damage_multiplier_on_forward_run = 1.0f;
	
	public override bool ignoreDamage { get { return false; } }
	
	protected override float GetActualDamage(DamageDescription damage) {
		
		float dmgReceived;
		if (GameplayController.PlayerController.Protagonist.IsCovering) {
			// Changes the caller's description: while covering, its damage field is zeroed;
			// otherwise its cover_damage is zeroed.
			damage.damage = 0;
			dmgReceived = damage.cover_damage;
		} else {
			damage.cover_damage = 0;
			dmgReceived = damage.human_damage;
			if (GameplayController.PlayerController.IsPlayerMoving()) {
				// A forward run means the target node has a higher Frontline than the current
				// node; any other move uses the side multiplier.
				if (GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode.Frontline<GameplayController.PlayerController.Protagonist.travelingBehaviour.TargetNode.Frontline){
					dmgReceived *= damage_multiplier_on_forward_run;
				}else{
					dmgReceived *= damage_multiplier_on_side_run;
				}
			}
		}
		
		if (ReceivedDamageCurve != null) {
			// The curve input is the fraction of health lost, for example hp 75 of maxHP 100 gives
			// 0.25.
			float hpRatio = Mathf.Clamp01(1.0f - (hp / maxHP));
			float curveMult = ReceivedDamageCurve.Evaluate (hpRatio);
			dmgReceived *= curveMult;
		}
		
		return dmgReceived;
	}
	
	public override DamageResult ReceiveDamage(IWeapon weapon, DamageDescription damage, Hitable hitable) {
		// This first pass only decides whether armor and shield apply; the value is computed again
		// after the armor changes the description.
		float actualDamage = GetActualDamage(damage);
		
		if (actualDamage > 0) {
			if (GetArmor() != null) {
				damage = GetArmor().ModifyDamage(damage);
			}
			
			actualDamage = GetActualDamage(damage);
			actualDamage = ApplyShield(actualDamage);
		}
		
		
		DamageResult result;
		// No hp is subtracted once hp is at or below zero, or while the protagonist ignores all
		// damage.
		if (0 < hp && !GameplayController.PlayerController.Protagonist.IgnoreAllDamage) {
			hp -= actualDamage;
			// Runs before the death check. Example: in an immortal mode with maxHP 100, hp that
			// falls to -20 is raised to 10, so Die is not reached.
			UpdateHPByImmortality();
			if (hp <= 0) {
				Die(weapon, damage, hitable);
				result = DamageResult.Destructed;
			} else if (actualDamage < float.Epsilon) {
				result = DamageResult.Ignored;
			} else {
				result = DamageResult.Damaged;
			}
		} else {
			result = DamageResult.Ignored;
		}
		
		if( result != DamageResult.Ignored)
			CallReceiveDamageEvent(weapon, damage, hitable);
		
		return result;
	}

	public override void Heal(float amount){
		base.Heal( amount );
		GameMessenger.Get<MessageUnitHealthChanged>().Send(GameplayController.PlayerController.Protagonist);
	}

	private void UpdateHPByImmortality()
	{
		var isImmortal = TutorialProps.IsPlayerImmortal();
		var isStaticSensitivityTest = PrototypeGame.Mission.IsWeaponTrial;
		var isImmortalInThisMode = isImmortal || isStaticSensitivityTest;
		if( isImmortalInThisMode )
		{
			float hpPortion = hp / maxHP;
			// Example: maxHP 200 and hp 15 gives a portion of 0.075, so hp becomes 20.
			if (hpPortion < MIN_HP_FRACTION_WHEN_IMMORTAL)
				hp = MIN_HP_FRACTION_WHEN_IMMORTAL * maxHP;
		}
	}
}

}//Zenmetor.ContractKiller3

/*
 * Forwards a weapon impact on this rigidbody to the ragdoll tweaker, scaled by the weapon's impact
 * force factor.
 */
using Zenmetor.Destructible;
using UnityEngine;

public class Impactable : Hitable
{
	public RagdollTweaker Tweaker;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Impact(IWeapon weapon, Vector3 direction)
	{
		RagdollTweaker.BodyPart? bodyPart = Tweaker.GetBodyPart(GetComponent<Rigidbody>());
		Tweaker.ConsequentImpact(direction, bodyPart, weapon.impactForceFactor);
	}
}

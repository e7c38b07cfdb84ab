/*
 * Builds a character from separate behaviour objects and exposes them through the actor
 * interfaces. Awake creates them once, partly through overridable factory methods. Activate
 * initialises them in a fixed order, and Deactivate cleans them up in the reverse order before the
 * base call. A subclass swaps in its own crouching, weapon, shooting, destruction, aiming or
 * traveling behaviour by overriding the matching factory.
 */
using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.CharacterActor;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A unit with a body that walks, crouches, hides, looks, holds a weapon and shoots, each done
	/// by a behaviour that the subclass makes (the factory methods). The behaviours are made on
	/// Awake, set to work on Activate and let go on Deactivate; the body's root moves by the
	/// RootMotionBehaviour on it.
	/// </summary>
	public abstract class CharacterUnit : Unit,
		ICharacterMotion,
		ICharacterAnimation,
		ICharacterCrouching,
		ICharacterCovering,
		ICharacterShooting,
		ICharacterWeapon,
		IActorLooking,
		IActorTraveler
	{
		public CharacterMotionBehaviour motionBehaviour { get; private set; }
		/// <summary>
		/// Returns the same object under the base interface type that IActorMotion asks for.
		/// </summary>
		IMotionBehaviour IActorMotion.motionBehaviour { get { return motionBehaviour; } }

		public IRootMotion rootMotion { get; private set; }

		public AnimationBehaviour animationBehaviour { get; private set; }

		public CrouchingBehaviour crouchingBehaviour { get; private set; }

		public CoveringBehaviour coveringBehaviour { get; private set; }

		public CharacterShootingBehaviour shootingBehaviour { get; private set; }
		IShootingBehaviour IActorShooting.shootingBehaviour { get { return shootingBehaviour; } }

		public CharacterWeaponBehaviour weaponBehaviour { get; private set; }
		IWeaponBehaviour IActorWeapon.weaponBehaviour { get { return weaponBehaviour; } }

		/// <summary>
		/// The looking behaviour is the aiming behaviour made by CreateAimingBehaviour.
		/// </summary>
		public ILookingBehaviour lookingBehaviour { get { return _aimingBehaviour; } }

		public ITravelingBehaviour travelingBehaviour { get; private set; }

		private CharacterAimingBehaviour _aimingBehaviour;
		private DestructionBehaviour _destructionBehaviour;

		protected override void Awake()
		{
			// Reuses a RootMotionBehaviour already on the object, otherwise adds one.
			rootMotion = GetComponent<RootMotionBehaviour>() ?? gameObject.AddComponent<RootMotionBehaviour>();
			motionBehaviour = new CharacterMotionBehaviour();
			animationBehaviour = new AnimationBehaviour(this);
			coveringBehaviour = new CoveringBehaviour();
			// The factories run before base.Awake, so overrides must not rely on anything
			// base.Awake sets.
			crouchingBehaviour = CreateCrouchingBehaviour();
			weaponBehaviour = CreateCharacterWeaponBehaviour();
			shootingBehaviour = CreateShootingBehaviour();
			_aimingBehaviour = CreateAimingBehaviour();
			_destructionBehaviour = CreateCharacterDestructionBehaviour();
			travelingBehaviour = CreateTravelingBehaviour();
			base.Awake();
		}

		public override void Activate()
		{
			base.Activate();
			// Aiming is initialised after the weapon behaviour, so its Init finds the weapon
			// already set up.
			motionBehaviour.Init(this);
			animationBehaviour.Init(this);
			coveringBehaviour.Init(this);
			crouchingBehaviour.Init(this);
			weaponBehaviour.Init(this);
			shootingBehaviour.Init(this);
			_aimingBehaviour.Init(this);
			_destructionBehaviour.Init(this);
		}

		public override void Deactivate()
		{
			// Reverse of the Activate order, so each behaviour is cleaned up before those set up
			// ahead of it.
			_destructionBehaviour.Cleanup();
			_aimingBehaviour.Cleanup();
			shootingBehaviour.Cleanup();
			weaponBehaviour.Cleanup();
			crouchingBehaviour.Cleanup();
			coveringBehaviour.Cleanup();
			animationBehaviour.Cleanup();
			motionBehaviour.Cleanup();
			base.Deactivate();
		}

		protected virtual CrouchingBehaviour CreateCrouchingBehaviour()
		{
			return new CrouchingBehaviour();
		}

		protected virtual CharacterWeaponBehaviour CreateCharacterWeaponBehaviour()
		{
			return new CharacterWeaponBehaviour();
		}

		protected virtual CharacterShootingBehaviour CreateShootingBehaviour()
		{
			return new CharacterShootingBehaviour();
		}

		/// <summary>
		/// Must not return null: Activate and Deactivate call it without a check.
		/// </summary>
		protected abstract CharacterAimingBehaviour CreateAimingBehaviour();

		protected virtual DestructionBehaviour CreateCharacterDestructionBehaviour()
		{
			return new DestructionBehaviour();
		}

		protected abstract ITravelingBehaviour CreateTravelingBehaviour();
	}
}

/*
 * The player character unit. Factory overrides supply player-specific aiming, shooting, weapon,
 * traveling, crouching and destruction behaviours. The throwing, node arrival, leave node and
 * reaction behaviours are bound to the unit in Activate and cleaned up in Deactivate or OnDestroy.
 * Awake also wires a cut scene object with callbacks that toggle transparency, fire the weapon and
 * snap the unit to its target node. Activate picks the received-damage curve, and received damage
 * from enemy units is reported to analytics.
 */
using System.Collections.Generic;
using Zenmetor.CharacterActor;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using UnityEngine;

using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3 {

public class PlayerUnit : CharacterUnit {

	public bool IsImmortalByCheats;

	public PlayerThrowingBehaviour throwingBehaviour { get { return _throwingBehaviour; } }
	public PlayerNodeArrivalBehaviour nodeArrivalBehaviour { get { return _nodeArrivalBehaviour; } }
	public PlayerLeaveNodeBehaviour leaveNodeBehaviour { get { return _leaveNodeBehaviour; } }
	public PlayerReactionBehaviour reactionBehaviour { get { return _reactionBehaviour; } }
	public CutSceneObject cutSceneObject { get; private set; }

	[SerializeField]
	private PlayerThrowingBehaviour _throwingBehaviour = new PlayerThrowingBehaviour();
	private PlayerNodeArrivalBehaviour _nodeArrivalBehaviour;
	private PlayerLeaveNodeBehaviour _leaveNodeBehaviour;
	private PlayerReactionBehaviour _reactionBehaviour;
	
	protected override void Awake(){
		// These are only constructed here; Activate binds them to the unit.
		_nodeArrivalBehaviour = new PlayerNodeArrivalBehaviour();
		_leaveNodeBehaviour = new PlayerLeaveNodeBehaviour();
		_reactionBehaviour = new PlayerReactionBehaviour();
		base.Awake();
		cutSceneObject = gameObject.AddMissingComponent<CutSceneObject>();
		if( cutSceneObject != null )
		{
			// Looked up once; the first and third callbacks use this captured value.
			var trsetup = GetComponent<TransparencyController> ();
			// Three callbacks, in order: switch off transparency and clear its effect, fire the
			// player weapon toward an optional target, then switch transparency back on and place
			// the unit on its target node.
			cutSceneObject.Init(
				() =>
				{
					if (trsetup != null)
					{
						trsetup.enabled = false;
						trsetup.ClearEffect();
					}
				},
				(Vector3? target) =>
				{
					var playerUnit = this;

					Transform bulletDummyTransform = (playerUnit.weaponBehaviour.weapon as PlayerWeapon).bulletDummyTransform;
					
					// Without a target, the shot goes along the negative right axis of the bullet
					// dummy.
					Vector3 shootingDirection = -bulletDummyTransform.right;
					if (target.HasValue)
					{
						Vector3 targetPosition = target.Value;
						// With a target, the shot goes from the bullet dummy toward that point as
						// a unit vector.
						shootingDirection = (targetPosition - bulletDummyTransform.position).normalized;
					}
					
					(playerUnit.weaponBehaviour.weapon as PlayerWeapon).MakeShot(shootingDirection, 0f);
				},
				() =>
				{
					if (trsetup != null)
					{
						trsetup.enabled = true;
					}
					// Puts the unit onto the node it was traveling to.
					travelingBehaviour.PlaceOnNode(travelingBehaviour.TargetNode);
				});
		}
	}

	public override void Activate(){
		base.Activate();
		_throwingBehaviour.Init(this);
		_nodeArrivalBehaviour.Init(this);
		_leaveNodeBehaviour.Init(this);
		_reactionBehaviour.Init(this);

		CurveRef curveRef;

		// PvP duels use a curve fixed by id; other missions use the mission reference's curve.
		if (PrototypeGame.Mission.IsPVPDuel)
		{
			curveRef = Env.play.reference.Get<CurveRef>((Zenmetor.StringInterning.InternedString)"pvp_damage_curve");
		}
		else
		{
			curveRef = PrototypeGame.Mission.Ref.player_received_damage_curve_ref;	
		}

		// When no curve reference is found, the destructible's curve is left unchanged.
		if (curveRef != null)
			(destructible as PlayerDestructible).ReceivedDamageCurve = curveRef.Curve;

	}

	/// <summary>
	/// The behaviours are set to null here, so OnDestroy skips the ones already cleaned up.
	/// </summary>
	public override void Deactivate(){
		_throwingBehaviour.Cleanup();
		_throwingBehaviour = null;
		_nodeArrivalBehaviour.Cleanup();
		_nodeArrivalBehaviour = null;
		_leaveNodeBehaviour.Cleanup();
		_leaveNodeBehaviour = null;
		_reactionBehaviour.Cleanup();
		_reactionBehaviour = null;
		base.Deactivate();
	}
	
	protected override void OnDestroy(){
		if (_throwingBehaviour != null) _throwingBehaviour.Cleanup();
		_throwingBehaviour = null;
		if (_nodeArrivalBehaviour != null) _nodeArrivalBehaviour.Cleanup();
		_nodeArrivalBehaviour = null;
		if (_leaveNodeBehaviour != null) _leaveNodeBehaviour.Cleanup();
		_leaveNodeBehaviour = null;
		if (_reactionBehaviour != null) _reactionBehaviour.Cleanup();
		_reactionBehaviour = null;
		base.OnDestroy();
	}

	protected override CharacterAimingBehaviour CreateAimingBehaviour() {
		// Sync PvP missions get their own aiming behaviour.
		if (PrototypeGame.Mission.IsSyncPVP)
			return new PlayerAimingBehaviourSyncPvP();
		return new PlayerAimingBehaviour();
	}

	protected override DestructionBehaviour CreateCharacterDestructionBehaviour() {
		return new PlayerDestructionBehaviour();
	}

	protected override CharacterShootingBehaviour CreateShootingBehaviour() {
		return new PlayerShootingBehaviour();
	}

	protected override CharacterWeaponBehaviour CreateCharacterWeaponBehaviour(){
		return new PlayerWeaponBehaviour();
	}

	protected override ITravelingBehaviour CreateTravelingBehaviour(){
		var behaviour        = new PlayerTravelingBehaviour();
		// Unlike the extra behaviours that are bound in Activate, the traveling behaviour gets the
		// unit as soon as it is created.
		behaviour.Init(this);
		return behaviour;
	}

	protected override CrouchingBehaviour CreateCrouchingBehaviour(){
		return new PlayerCrouchingBehaviour();
	}

	public override Vector3 GetDroneTargetPosition() {
		PlayerNode node          = travelingBehaviour.TargetNode as PlayerNode;
		// The drone mount's offset from the unit, added to the chosen node position.
		Vector3 dronePosition    = SupportDroneMountPoint.position - transform.position;
		Vector3 nodePosition     = node.transform.position;
		Room room                = node.ParentRoom.GetComponent<Room>();

		if (!room.IsSniper){
			// Outside sniper rooms, the point moves one unit along the node's right axis, toward
			// the left for Left overpass nodes.
			nodePosition += node.transform.right * (node.NodeOverpassType == PlayerNode.OverpassType.Left ? -1.0f : 1.0f);
		}

		// A dedicated drone node overrides both values, so the drone goes exactly to that node's
		// position with no mount offset.
		if (node.GetSupportDroneNode() != null){
			nodePosition   = node.GetSupportDroneNode().transform.position;
			dronePosition  = Vector3.zero;
		}

		return nodePosition + dronePosition;
	}

	public override Quaternion GetDroneTargetRotation() {
		return travelingBehaviour.TargetNode.transform.rotation;
	}

	public bool IsCovering{
		get{
			return coveringBehaviour.IsCovering();
		}
	}

	public bool IgnoreAllDamage {
		get {
			// Damage is ignored while the player is running to the start node.
			return GameplayController.PlayerController.isPlayerRunToStartNode;
		}
	}

	/// <summary>
	/// Applies the multiplier to every weapon in the controller's list, not just the one held.
	/// </summary>
	public override void ModifyWeaponsDamage(float multiplier) {
		List<PlayerWeapon> weapons = GameplayController.PlayerController.WeaponController.Weapons;
		foreach (PlayerWeapon weapon in weapons) {
			weapon.SetupGlobalDamageMultiplier(multiplier);
		}
	}

	protected override void UnitRecievedDamage(Destructible.Destructible destructible, IWeapon weapon, DamageDescription damage, Hitable hitable) {
		// A null description returns before the base handler runs.
		if (damage == null) return;
		base.UnitRecievedDamage(destructible, weapon, damage, hitable);
		// The analytics value adds cover damage to human damage.
		float dmgReceived = (float)damage.cover_damage + (float)damage.human_damage;
		// Only damage from non-player units is reported, tagged with the attacker's template type.
		if (weapon.owner is Unit && !(weapon.owner is PlayerUnit)) {
			Env.gameAnalytics.OnPlayerReceivedDamage((weapon.owner as Unit).GetConfigRef().template_ref.type, dmgReceived);
		}
	}

		
}

}//Zenmetor.ContractKiller3

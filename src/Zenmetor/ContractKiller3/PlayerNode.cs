/*
 * A player node in the unit node graph. It holds node type, objective, door and overpass settings,
 * camera offsets and placement transforms. In Awake the serialized firing-zone bitmask becomes a
 * list of zone flags, which CanShootFrom checks. NodeForward and NodeForwardRotation derive the
 * facing from the door, standing and overpass settings. FindEndNode follows first links through
 * transitional nodes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Zenmetor.ContractKiller3{

public class PlayerNode : UnitNode {

	public enum NodeType {
		Start,
		Other,
		Finish,
		Objective,
		CheckPoint,
		SyncPvpSpawn
	}

	public enum ObjectiveType {
		BomberPlant,
		BomberExit,
		InfiltrateExit,
		GhostExit,
		Intel,
		Stealth
	}

	public enum OverpassType {
		Left,
		Right
	}

	public enum DoorType {
		Wing,
		Auto
	}

	/// <summary>
	/// Each zone is one bit: zone n is 1 &lt;&lt; n, covering zones 0 to 15.
	/// </summary>
	public enum ZoneFire {
		Zone_0 = 1 << 0,
		Zone_1 = 1 << 1,
		Zone_2 = 1 << 2,
		Zone_3 = 1 << 3,
		Zone_4 = 1 << 4,
		Zone_5 = 1 << 5,
		Zone_6 = 1 << 6,
		Zone_7 = 1 << 7,
		Zone_8 = 1 << 8,
		Zone_9 = 1 << 9,
		Zone_10 = 1 << 10,
		Zone_11 = 1 << 11,
		Zone_12 = 1 << 12,
		Zone_13 = 1 << 13,
		Zone_14 = 1 << 14,
		Zone_15 = 1 << 15
	}

	public NodeType Type;
	public OverpassType NodeOverpassType;
	public ObjectiveType NodeObjectiveType;
	public bool IsDoorNode;
	public DoorType TypeOfDoor;
	public bool IsStandingNode;
	public OverpassType EntranceType;
	public float CameraHorizontalShift = 0.0f;
	public float CameraForwardShift = 0.0f;
	public Transform ButtonObjectPlacement = null;
	public Transform AttachedObjectPlacement = null;
	public Transform CameraObjectPlacement = null;
	
	private UnitNode _supportDroneNode;
	[SerializeField]
	private int _firingZones = -1;
	[SerializeField]
	private Vector4 _maxAngles = new Vector4(90.0f, 90.0f, 45.0f, 45.0f);

	/// <summary>
	/// The setter changes only the mask; the flag list is built once in Awake, so later changes do
	/// not affect CanShootFrom.
	/// </summary>
	public int FiringFloors {
		get { return _firingZones; }
		set { _firingZones = value; }
	}

	public Vector4 MaxAngles {
		get { return _maxAngles; }
		set { _maxAngles = value; }
	}

	private List<ZoneFire> _firingFloorsList = new List<ZoneFire>();

	public void InitSupportDroneNode(UnitNode node){ _supportDroneNode = node; }
	public UnitNode GetSupportDroneNode() { return _supportDroneNode; }


	private void Awake() {
		foreach (ZoneFire flag in Enum.GetValues(typeof(ZoneFire)))
		{
			// Example: a mask of 5 adds Zone_0 and Zone_2.
			if ((flag & (ZoneFire)_firingZones) > 0)
			{
				_firingFloorsList.Add(flag);
			}
		}
	}

	public bool CanShootFrom(int zone) {
		// Example: zone 3 becomes 8, which is Zone_3, so this is true only if bit 3 was set in the
		// mask at Awake.
		return _firingFloorsList.Contains((ZoneFire)(1 << zone));
	}

	public Vector3 NodeForward {
		get { 
			Vector3 forward = Vector3.zero;

			// Door nodes face back for Left and right for Right; standing nodes face back either
			// way; other nodes face left or right. All are local directions.
			if (IsDoorNode){
				switch (NodeOverpassType){
				case OverpassType.Left:
					forward = Vector3.back;
					break;
				case OverpassType.Right:
					forward = Vector3.right;
					break;
				}
			}else if (IsStandingNode) {
				switch (NodeOverpassType){
				case OverpassType.Left:
					forward = Vector3.back;
					break;
				case OverpassType.Right:
					forward = Vector3.back;
					break;
				}
			}else{
				switch (NodeOverpassType){
				case OverpassType.Left:
					forward = Vector3.left;
					break;
				case OverpassType.Right:
					forward = Vector3.right;
					break;
				}
			}

			// Turns the chosen local direction into world space.
			return transform.rotation * forward;
		}
	}

	public Quaternion NodeForwardRotation {
		get { 
			Vector3 forward = Vector3.zero;
			
			if (IsDoorNode){
				switch (NodeOverpassType){
				case OverpassType.Left:
					forward = Vector3.back;
					break;
				case OverpassType.Right:
					forward = Vector3.right;
					break;
				}
			}else if (IsStandingNode) {
				switch (NodeOverpassType){
				case OverpassType.Left:
					forward = Vector3.back;
					break;
				case OverpassType.Right:
					forward = Vector3.back;
					break;
				}
			}else{
				switch (NodeOverpassType){
				case OverpassType.Left:
					forward = Vector3.left;
					break;
				case OverpassType.Right:
					forward = Vector3.right;
					break;
				}
			}
			// Builds the turn from local forward to the chosen direction, for example a half turn
			// for Vector3.back, then applies the node's rotation.
			Quaternion rotation = Quaternion.FromToRotation(Vector3.forward, forward);
			return transform.rotation * rotation;
		}
	}

	public static PlayerNode FindEndNode(PlayerNode node) {
		PlayerNode startTransitionalNode = node;
		// Follows only the first link. It stops at the first node that is not transitional or has
		// no links.
		while (startTransitionalNode.IsTransitional && startTransitionalNode.Links.Count > 0) {
			startTransitionalNode = startTransitionalNode.Links [0].LinkedNode as PlayerNode;
		}
		return startTransitionalNode;
	}

}

}//Zenmetor.ContractKiller3

/*
 * A link between player nodes that adds jump-over, leaving and crouching side options and a
 * crouch-type bitmask. In Awake the mask is expanded into a list of crouch variants, from which
 * GetArriveSide picks one at random.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {

[Serializable]
public class PlayerNodeLink : UnitNodeLink {

	public enum SideType {
		Left,
		Forward,
		Right
	}
	
	[Flags]
	public enum CrouchTypesEnum {
		Forward = 1 << 0,
		Slide = 1 << 1,
		Flip = 1 << 2
	}
	
	public enum LeavingSideEnum {
		Forward,
		Left,
		Right
	}
	
	public enum CrouchingSideEnum {
		Left,
		Right
	}
	
	[SerializeField]
	public bool jumpOver;
	public LeavingSideEnum leavingSide = LeavingSideEnum.Left;
	public CrouchingSideEnum crouchingSide;
	
	[SerializeField]
	private int _crouchMask = (int)CrouchTypesEnum.Forward;

	public CrouchTypesEnum[] crouchVariants{ get{ return _crouchVaiants.ToArray(); } }
	public int crouchTypes{
		get{ return _crouchMask; }
		set{ _crouchMask = value; } 
	}

	private BetterList<CrouchTypesEnum> _crouchVaiants = new BetterList<CrouchTypesEnum>();
	
	private void Awake() {
		foreach (CrouchTypesEnum flag in Enum.GetValues(typeof(CrouchTypesEnum)))
		{
			// Example: a mask of 6 adds Slide and Flip; changing crouchTypes after Awake does not
			// change the list.
			if ((flag & (CrouchTypesEnum)crouchTypes) > 0)
			{
				_crouchVaiants.Add(flag);
			}
		}
	}
	
	
	public int GetArriveSide() {
		// Returns the flag value (1, 2 or 4), not an index. It returns 0 when no variant is set;
		// Random.Range excludes its upper bound, so the index stays within the list.
		return _crouchVaiants.size <= 0 ? 0 : (int)_crouchVaiants [UnityEngine.Random.Range (0, _crouchVaiants.size)];
	}
	
}

}//Zenmetor.ContractKiller3

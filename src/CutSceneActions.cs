/*
 * Each class here is one cutscene step built from a semicolon-split action string. Index 0 names
 * the action type and is read by the caller, index 1 is parsed into timeForAction, and later
 * indices carry step-specific arguments. The constructor parses everything up front, so a
 * malformed string fails when the cutscene is assembled rather than when it plays. DoAction then
 * only forwards the stored values to the ICutSceneObject the step was built for.
 */
using System.Collections.Generic;

using UnityEngine;
using static Zenmetor.ContractKiller3.Utils;


public class HideUnderDummyCutSceneAction : ICutSceneAction {
	
	#region Private Members

	private ICutSceneObject _object = null;
	private string _dummyName = string.Empty;

	private bool _isClearable = true;

	#endregion

	#region Public Functions
	
	public HideUnderDummyCutSceneAction(ICutSceneObject obj, string[] parameters) {

		_object = obj;

		// Index 1 is the time of the step: for example "HideAllUnderDummy;1.5;hand;false" gives
		// 1.5 here, "hand" as the dummy and false for clearable.
		timeForAction = float.Parse(parameters[1]);

		_dummyName = parameters[2];

		// The clearable flag is optional and stays true when the string has only three parts; when
		// false, the object does not record the hidden children, so they are not shown again when
		// the cutscene ends.
		if (parameters.Length > 3) {

			_isClearable = bool.Parse(parameters[3]);
		}
	}
	
	#endregion

	#region ICutSceneAction Members

	public float timeForAction { get; set; }
	
	public void DoAction() {
		
		_object.HideAllUnderDummy(_dummyName, _isClearable);
	} // DoAction()

	#endregion
} // HideUnderDummyCutSceneAction


public class DropAllFromDummyCutSceneAction : ICutSceneAction {

    #region Private Members

    private ICutSceneObject _object = null;
    private string _dummyName = string.Empty;
    
    #endregion

    #region Public Functions

    public DropAllFromDummyCutSceneAction(ICutSceneObject obj, string[] parameters) {

        _object = obj;

        timeForAction = float.Parse(parameters[1]);

        _dummyName = parameters[2];
	}

    #endregion

    #region ICutSceneAction Members

    public float timeForAction { get; set; }

    public void DoAction() {

        _object.DropFromDummy(_dummyName);
    } 

    #endregion
} // DropAllFromDummyCutSceneAction

public class MakeShotCutSceneAction : ICutSceneAction {

	#region Private Members
	
	private ICutSceneObject _actor = null;
	private Transform _targetTransform = null;
	
	#endregion
	
	#region Public Functions
	
	public MakeShotCutSceneAction(ICutSceneObject actor, string[] parameters, List<ICutSceneObject> cutsceneObjects) {
		
		_actor = actor;

		timeForAction = float.Parse(parameters[1]);

		// Without a target id the shot has no target point. An id that matches no object's
		// settings also leaves _targetTransform null, and DoAction then passes null to Shot.
		if (parameters.Length > 2) {
			
			var target_id = parameters[2];
			var target = cutsceneObjects.Find(co => co.settings != null && co.settings.id == target_id);	
			if (target != null) {
				
				if (parameters.Length > 3) {	
				
					// An optional fourth part names a child of the target to aim at instead of the
					// target's root.
					_targetTransform = target.transform.FindChildTransform(parameters[3]);	
				
				} else {
					
					_targetTransform = target.transform;
				}
			}
		}
	}
	
	#endregion
	
	#region ICutSceneAction Members

	public float timeForAction { get; set; }
	
	public void DoAction() {

		if (_targetTransform != null) {
		
			_actor.Shot(_targetTransform.position);

		} else {
			
			_actor.Shot(null);
		}
	} // DoAction()

	#endregion
} // MakeShotCutSceneAction


public class PlaySoundOnDummyCutSceneAction : ICutSceneAction {

	#region Private Members

	private ICutSceneObject _object = null;
	private string _dummyName = string.Empty;
	private string _sound = string.Empty;
	
	#endregion
	
	#region Public Functions
	
	public PlaySoundOnDummyCutSceneAction(ICutSceneObject obj, string[] parameters) {
		
		_object = obj;

		timeForAction = float.Parse(parameters[1]);
		
		_dummyName = parameters[2];

		_sound = parameters[3];
	}
	
	#endregion
	
	#region ICutSceneAction Members
	
	public float timeForAction { get; set; }
	
	public void DoAction() {
		
		_object.PlaySoundOnDummy(_dummyName, _sound);
	} // DoAction()
	
	#endregion
} // PlaySoundOnDummyCutSceneAction

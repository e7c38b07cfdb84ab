using System.Collections.Generic;

using UnityEngine;
using static Zenmetor.ContractKiller3.Utils;


/// <summary>
/// Adds all configured clips to the actor at action time, then plays one by name. Parameters:
/// "PlayAnimation;time;clipName".
/// </summary>
public class PlayAnimationCutSceneAction : ICutSceneAction {

	#region Private Members
	
	private ICutSceneObject _object = null;
	private List<AnimationClip> _clips = new List<AnimationClip>();
	private string _clipName = string.Empty;
	
	#endregion
	
	#region Public Functions
	
	public PlayAnimationCutSceneAction(ICutSceneObject obj, string[] parameters, AnimationClip[] clips) {
		
		_object = obj;

		// float.Parse uses the current culture, so a decimal comma or point in the settings must
		// match it.
		timeForAction = float.Parse(parameters[1]);

		_clipName = parameters[2];

		foreach (var clip in clips) {

			if (clip != null) {

				_clips.Add(clip);
			}
		}
	}
	
	#endregion
	
	#region ICutSceneAction Members

	public float timeForAction { get; set; }
	
	public void DoAction() {

		foreach (var clip in _clips) {
		
			_object.AddAnimation(clip);
		}

		_object.PlayAnimation(_clipName);
	} // DoAction()
	
	#endregion
} // PlayAnimationCutSceneAction


public class HideUnderDummyCutSceneAction : ICutSceneAction {
	
	#region Private Members

	private ICutSceneObject _object = null;
	private string _dummyName = string.Empty;

	private bool _isClearable = true;

	#endregion

	#region Public Functions
	
	/// <summary>
	/// Parameters: "HideAllUnderDummy;time;dummy[;clearable]". Clearable defaults to true, meaning
	/// the hidden children are shown again when the scene ends.
	/// </summary>
	public HideUnderDummyCutSceneAction(ICutSceneObject obj, string[] parameters) {

		_object = obj;

		timeForAction = float.Parse(parameters[1]);

		_dummyName = parameters[2];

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

    /// <summary>
    /// Parameters: "DropFromDummy;time;dummy". The dropped children are put back under the dummy by
    /// EndCutScene.
    /// </summary>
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
	
	/// <summary>
	/// Parameters: "Shot;time[;targetId[;childName]]". The target is found at construction, so it
	/// must be in the actor list by then. A missing target gives a shot with no aim point.
	/// </summary>
	public MakeShotCutSceneAction(ICutSceneObject actor, string[] parameters, List<ICutSceneObject> cutsceneObjects) {
		
		_actor = actor;

		timeForAction = float.Parse(parameters[1]);

		if (parameters.Length > 2) {
			
			var target_id = parameters[2];
			var target = cutsceneObjects.Find(co => co.settings != null && co.settings.id == target_id);	
			if (target != null) {
				
				if (parameters.Length > 3) {	
				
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
		
			// The position is read when the shot fires, not when the action is built, so a moving
			// target is followed.
			_actor.Shot(_targetTransform.position);

		} else {
			
			_actor.Shot(null);
		}
	} // DoAction()

	#endregion
} // MakeShotCutSceneAction


public class PlaceOnDummyCutSceneAction : ICutSceneAction {

	#region Private Members

	private ICutSceneObject _object = null;
	private GameObject _gameObject = null;
	private string _dummyName = string.Empty;
	private Vector3 _offset = Vector3.zero;
	
	#endregion

	#region Public Functions
	
	/// <summary>
	/// Parameters: "PlaceToDummy;time;objectName;dummy[;x;y;z]". The offset is used only when all
	/// three numbers are present. If no additional object has that name, the game object stays
	/// null.
	/// </summary>
	public PlaceOnDummyCutSceneAction(ICutSceneObject obj, string[] parameters, GameObject[] gameObjects) {

		_object = obj;

		timeForAction = float.Parse(parameters[1]);

		if (parameters.Length > 2) {

			var objName = parameters[2];

			foreach (var go in gameObjects) {
				
				if (go != null && string.Equals(go.name, objName)) {
					
					_gameObject = go;
					break;
				}
			}
		}

		if (parameters.Length > 3) {

			_dummyName = parameters[3];
		}

		if (parameters.Length > 6) {

			_offset = new Vector3(float.Parse(parameters[4]), float.Parse(parameters[5]), float.Parse(parameters[6]));
		}
	}
	
	#endregion

	#region ICutSceneAction Members

	public float timeForAction { get; set; }
	
	public void DoAction() {
		
		_object.PlaceObjectToDummy(_gameObject, _dummyName, _offset);
	} // DoAction()

	#endregion
} // PlaceOnDummyCutSceneAction


public class PlaySoundOnDummyCutSceneAction : ICutSceneAction {

	#region Private Members

	private ICutSceneObject _object = null;
	private string _dummyName = string.Empty;
	private string _sound = string.Empty;
	
	#endregion
	
	#region Public Functions
	
	/// <summary>
	/// Parameters: "PlaySoundOnDummy;time;dummy;soundId". The sound plays at the dummy's position
	/// at that moment and does not follow it afterwards.
	/// </summary>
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

/*
 * Lets a cutscene drive one scene object: actions animate it, attach, hide or drop objects under
 * named child dummies, play sounds there and fire shots, and EndCutScene undoes these effects.
 * Each change that must be reversed is recorded in a list, and at the end placed objects are
 * destroyed, clearable hidden objects are shown again, dropped children are reparented with their
 * old local pose and sounds are stopped. The lists are then emptied so a later cutscene starts
 * fresh. Callbacks set in Init let the owner react when an animation starts, a shot is fired and
 * the cutscene ends.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Zenmetor.ContractKiller3;
using Zenmetor.SoundManager;


public class CutSceneObject : MonoBehaviour, ICutSceneObject {

	#region Private Members

	private Animator _objectAnimator = null;
	private Animation _objectAnimation = null;
	private List<GameObject> _additionalObjects = new List<GameObject>();
	
	private List<GameObject> _hiddenObjects = new List<GameObject>();
	
	private List<ISoundEffectInstance> _sounds = new List<ISoundEffectInstance>();

	private Action _onEndCutscene = null;

	private Action _onPlayAnimation = null;
	private Action<Vector3?> _onShot = null;

	private List<DroppedObject> _droppedObjects = new List<DroppedObject>();

	#endregion
	
	#region Object Setting
	
	public GlobalCutsceneSettings.CutSceneObjectSetting settings { get; set; }
	
	#endregion
	
	#region Unity Messages
	
	/// <summary>
	/// Caches the Animator on this object and the first legacy Animation anywhere below it,
	/// inactive children included; either may be null, and later code checks before using them.
	/// </summary>
	private void Awake() {

		_objectAnimator = GetComponent<Animator>();
		var animations = GetComponentsInChildren<Animation>(true);
		_objectAnimation = (animations.Length > 0 ? animations[0] : null);
	} // Awake()
	
	private void OnDestroy() {

		ClearSounds();
	} // OnDestroy()
	
	#endregion
	
	#region Public Functions

	public void Init(Action onPlayAnimation, Action<Vector3?> onShot, Action onEndCutscene) {

		_onPlayAnimation = onPlayAnimation;
		_onShot = onShot;
		_onEndCutscene = onEndCutscene;
	}

	public void AddAnimation(AnimationClip clip) {
		
		if (_objectAnimation) {
			_objectAnimation.AddClip(clip, clip.name);
		}
	} // AddAnimation()

	/// <summary>
	/// The rigidbody is made kinematic so physics does not move the object during the clip, and the
	/// Animator is disabled so the Animation component drives the pose; EndCutScene reverses both.
	/// </summary>
	public void PlayAnimation(string clipName) {

		if (rigidbody != null) {
			rigidbody.isKinematic = true; 
		}

		LangUtils.InvokeEvent(_onPlayAnimation);

		gameObject.SetActive(true);

		if (_objectAnimator) {
			_objectAnimator.enabled = false;
		}
		
		if (_objectAnimation) {
			_objectAnimation.enabled = true;
			_objectAnimation.Play(clipName);
		}
	} // PlayAnimation()
	
	public void PlaceObjectToDummy(GameObject obj, string dummyName, Vector3 offset) {
		
		// Recorded before the dummy lookup, so the object is destroyed at the end of the cutscene
		// even when the dummy is missing and the object was never placed.
		_additionalObjects.Add(obj);

		var dummy = Utils.FindChildTransform(transform, dummyName);
		if (dummy != null) {

			obj.SetActive(true);

			Utils.PlaceUnder(obj, dummy);
			obj.transform.localPosition = offset;
			obj.transform.localRotation = Quaternion.identity;

			var ps = obj.GetComponentInChildren<ParticleSystem>();
			if (ps != null) {
				ps.Play();
			}
		}
	} // PlaceObjectToDummy()
	
	public void Shot(Vector3? targetPoint) {

		LangUtils.InvokeEvent(_onShot, targetPoint);
	} // Shot()
	
	public void HideAllUnderDummy(string dummyName, bool clearable) {
		
		var dummy = Utils.FindChildTransform(transform, dummyName);
		if (dummy != null) {

			for (var i = 0; i < dummy.childCount; i++) {

				var obj = dummy.GetChild(i).gameObject;
				if (obj.activeSelf) {

					obj.SetActive(false);
					
					// Only clearable objects are shown again by EndCutScene; the others stay
					// hidden afterwards. Children that were already inactive are not recorded, so
					// they are not turned on at the end.
					if (clearable) {

						_hiddenObjects.Add(obj);
					}
				}
			}
		}
	} // HideAllUnderDummy() 

	public void DropFromDummy(string dummyName) {
		
		var dummy = Utils.FindChildTransform(transform, dummyName);
		if (dummy != null) {
			
			for (var i = 0; i < dummy.childCount; i++) {
                var child = dummy.GetChild(i);

                var to_drop = new DroppedObject();
                to_drop.droppedObject = child;
                to_drop.oldParent = dummy;
                to_drop.oldLocalPosition = child.localPosition;
                to_drop.oldLocalRotation = child.localRotation;
                to_drop.oldLocalScale = child.localScale;
                _droppedObjects.Add(to_drop);
            }

            // Unparenting happens in a second pass because detaching a child inside the index loop
            // would shift the remaining children and skip some of them.
            foreach (var to_drop in _droppedObjects) {
                to_drop.droppedObject.parent = null;
            }
		}
	} // DropFromDummy()

	public void PlaySoundOnDummy(string dummyName, string soundId) {
		
		var dummy = Utils.FindChildTransform(transform, dummyName);
		if (dummy != null) {
			
			var sound = SoundManager.Instance.GetEffectInstance(soundId);
			if (sound != null) {

				sound.position = dummy.transform.position;
				
				sound.Play();
				
				_sounds.Add(sound);
			}
		}
	} // PlaySoundOnDummy()
	
	public void EndCutScene() {
		
		foreach (var obj in _additionalObjects) {

			if (obj != null) {

				Destroy(obj);
			}
		}

		foreach (var obj in _hiddenObjects) {

			if (obj != null) {

				obj.SetActive(true);
			}
		}

        foreach (var to_drop in _droppedObjects) {

            if (to_drop.droppedObject != null && to_drop.oldParent != null) {

                to_drop.droppedObject.parent = to_drop.oldParent;
                to_drop.droppedObject.localPosition = to_drop.oldLocalPosition;
                to_drop.droppedObject.localRotation = to_drop.oldLocalRotation;
                to_drop.droppedObject.localScale = to_drop.oldLocalScale;
            }
        }

		_additionalObjects.Clear();
		_hiddenObjects.Clear();
		_droppedObjects.Clear();

		LangUtils.InvokeEvent(_onEndCutscene);

		if (_objectAnimator) {

			_objectAnimator.enabled = true;
		}
		
		if (_objectAnimation) {

			_objectAnimation.Stop();
			_objectAnimation.enabled = false;
		}

        // this != null uses Unity's overloaded comparison, which is false once the component has
        // been destroyed.
        if (this != null && rigidbody != null) {

            rigidbody.isKinematic = false;
        }

		ClearSounds();
	} // EndCutScene()

	/// <summary>
	/// Also called from OnDestroy, so sounds started by this object are stopped and disposed even
	/// if the cutscene never ends normally.
	/// </summary>
	public void ClearSounds() {
		
		foreach (var sound in _sounds) {
			
			sound.Stop();
			sound.Dispose();
		}
		
		_sounds.Clear();
	} // ClearSounds()
	
	#endregion

    #region ICutSceneObject Members

    Transform ICutSceneObject.transform {

        get {

            return transform;
        }
    }

    #endregion
	
	#region Nested Types

	/// <summary>
	/// Snapshot of a dropped child's parent and local pose, which EndCutScene uses to put the child
	/// back where it was.
	/// </summary>
	public class DroppedObject {

		#region Public Members

		public Transform droppedObject;
		public Transform oldParent;
		public Vector3 oldLocalPosition;
		public Quaternion oldLocalRotation;
		public Vector3 oldLocalScale;

		#endregion
	} // DroppedObject

	#endregion
} // CutSceneObject

/*
 * Turns a dead actor into a pooled physics ragdoll that carries copies of the actor's skinned
 * meshes, then removes it after a configured time. PrepareRagdoll must run before Init: it takes a
 * ragdoll from the object cache, clones each actor mesh renderer onto it with bones matched by
 * name, and keeps everything hidden. Init then shows the ragdoll, copies the actor's current bone
 * pose into it, moves it to the actor's place and room, and applies an initial push chosen by the
 * damage type. Update counts time since Init; once the guard template's disappearance time passes,
 * it raises Disappearing and deactivates the corpse. Enabling and disabling broadcast appearance
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using Zenmetor.ObjectCache;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CorpseActor : DestructibleActor, IActorInRoom
	{
		/// <summary>
		/// This class sets only Ragdoll, on enable, and Destroyed, on timeout.
		/// </summary>
		public enum State
		{
			Ragdoll,
			Baked,
			Destroyed
		}

		/// <summary>
		/// Holds one cloned renderer per actor renderer, in the actor's GetComponentsInChildren
		/// order, which Init relies on to pair them by index.
		/// </summary>
		private List<SkinnedMeshRenderer> _ragdollMeshRenderer;

		private Hitable[] _ragdollHitables;

		public State _state;

		private float _elapsedTime;

		private GuardTemplateRef _guardTemplateRef;

		private RoomBehaviour _roomBehaviour;

		private CachedObject.Cache _ragdollCache;

		private CachedObject _ragdollObject;

		public RoomBehaviour roomBehaviour
		{
			get
			{
				return _roomBehaviour;
			}
		}

		public GameObject Ragdoll
		{
			get
			{
				// Returns the ragdoll's pelvis object, so PrepareRagdoll must have run first.
				return _ragdollObject.GetComponent<RagdollTweaker>().Pelvis.gameObject;
			}
			private set
			{
			}
		}

		public event Action Disappearing;

		public void PrepareRagdoll(Actor.Actor deadActor)
		{
			_ragdollCache = ObjectCacheManager.instance.GetCache((Level.Instance.UnitsPool as UnitsPoolSimple).GetEnemiesRagdollPrefab());
			_ragdollObject = PrepareRagdoll(deadActor, out _ragdollMeshRenderer);
			// The ragdoll and its cloned meshes stay inactive until Init, so a prepared corpse is
			// neither seen nor simulated.
			_ragdollObject.gameObject.SetActive(false);
			_ragdollMeshRenderer.ForEach(delegate(SkinnedMeshRenderer m)
			{
				m.gameObject.SetActive(false);
			});
			_ragdollHitables = _ragdollObject.GetComponentsInChildren<Hitable>(true);
		}

		public void Init(Actor.Actor deadActor, Hitable hitPart, DamageDescription damage, IWeapon weapon)
		{
			// Precondition: the dead actor must implement IActorInRoom and be a Unit, because both
			// as-casts are dereferenced.
			_roomBehaviour.SetRoom((deadActor as IActorInRoom).roomBehaviour.CurrentRoom);
			_guardTemplateRef = (deadActor as Unit).GetConfigTemplateRef() as GuardTemplateRef;
			_ragdollObject.gameObject.SetActive(true);
			Rigidbody[] pooledRigidbodies = _ragdollObject.GetComponentsInChildren<Rigidbody>();
			foreach (Rigidbody rigidbody in pooledRigidbodies)
			{
				// Each body of the pooled ragdoll is stopped before the new pose is applied, so no
				// velocity carries over from earlier use.
				rigidbody.velocity = Vector3.zero;
			}
			SkinnedMeshRenderer[] actorMeshRenderers = deadActor.GetComponentsInChildren<SkinnedMeshRenderer>(true);
			Transform[] ragdollBones = _ragdollObject.GetComponentsInChildren<Transform>();
			// Index j pairs each actor renderer with the clone made for it in PrepareRagdoll, so
			// both must enumerate the same renderers in the same order; bones are synced again so
			// the ragdoll takes the actor's pose as of this call.
			for (int j = 0; j < actorMeshRenderers.Length; j++)
			{
				Transform[] syncedBones;
				SyncBones(ref ragdollBones, actorMeshRenderers[j].bones, out syncedBones);
				SkinnedMeshRenderer skinnedMeshRenderer = _ragdollMeshRenderer[j];
				skinnedMeshRenderer.gameObject.SetActive(true);
				skinnedMeshRenderer.bones = syncedBones;
                // The root bone is found by name among the ragdoll's transforms; a name with no
                // match leaves it null.
                skinnedMeshRenderer.rootBone = ragdollBones.ToList().Find((Transform tr) => tr.name == actorMeshRenderers[j].rootBone.name);
			}
			if (deadActor is Unit)
			{
				Hitable[] ragdollHitables = _ragdollHitables;
				Hitable.SurfaceType surfaceType = (deadActor as Unit).destructible.GetSurfaceType();
				for (int k = 0; k < ragdollHitables.Length; k++)
				{
					ragdollHitables[k].OverrideSurfaceType(surfaceType);
				}
			}
			// The corpse takes the actor's parent and world placement, then the ragdoll is zeroed
			// under the corpse so both share that placement.
			base.transform.parent = deadActor.transform.parent;
			base.transform.position = deadActor.transform.position;
			base.transform.rotation = deadActor.transform.rotation;
			_ragdollObject.transform.parent = base.transform;
			_ragdollObject.transform.localPosition = Vector3.zero;
			_ragdollObject.transform.localRotation = Quaternion.identity;
			base.transform.localScale = deadActor.transform.localScale;
			RagdollTweaker ragdollTweaker = _ragdollObject.GetComponent<RagdollTweaker>();
			if (damage is ProjectileDamageDescription)
			{
				Rigidbody[] ragdollRigidbodies = _ragdollObject.GetComponentsInChildren<Rigidbody>();
				// The hit part is matched to a ragdoll rigidbody by name; if the hit part is null
				// or nothing matches, projectiles apply no initial impulse.
				Rigidbody hitRigidbody = (!(hitPart == null)) ? ragdollRigidbodies.FirstOrDefault((Rigidbody rigid) => rigid.name == hitPart.name) : null;
				if (hitRigidbody != null)
				{
					ProjectileDamageDescription projectileDamageDescription = damage as ProjectileDamageDescription;
					ragdollTweaker.InitialImpact(projectileDamageDescription.ImpactDirection, projectileDamageDescription.ImpactPosition, ragdollTweaker.GetBodyPart(hitRigidbody), projectileDamageDescription.PhysicalStrength);
				}
			}
			else if (damage is KnifeDamageDescription)
			{
				Rigidbody[] ragdollRigidbodies = _ragdollObject.GetComponentsInChildren<Rigidbody>();
				Rigidbody hitRigidbody = (!(hitPart == null)) ? ragdollRigidbodies.FirstOrDefault((Rigidbody rigid) => rigid.name == hitPart.name) : null;
				// Knife hits always push the chest, at the matched body's position or, when
				// nothing matches, at the actor's position.
				Vector3 impactPosition = (!(hitRigidbody != null)) ? deadActor.transform.position : hitRigidbody.transform.position;
				KnifeDamageDescription knifeDamageDescription = damage as KnifeDamageDescription;
				ragdollTweaker.InitialImpact(knifeDamageDescription.direction, impactPosition, RagdollTweaker.BodyPart.Chest, knifeDamageDescription.strength);
			}
			else if (damage is ExplosiveDamageDescription)
			{
				ExplosiveDamageDescription explosiveDamageDescription = damage as ExplosiveDamageDescription;
				// Explosions ignore the hit part and push from the blast source with a fixed
				// strength.
				ragdollTweaker.AffectByExplosion(explosiveDamageDescription.sourcePosition, 100f);
			}
			else
			{
				Debug.Log(string.Format("Unknown damage descripion type '{0}'", damage.GetType().Name));
			}
			_elapsedTime = 0f;
		}

		protected override void Awake()
		{
			base.Awake();
			_roomBehaviour = new RoomBehaviour();
		}

		protected void OnEnable()
		{
			GameMessenger.Get<MessageUnitCorpseChanged>().Send(base.gameObject, MessageUnitCorpseChanged.CorpseState.Appeared);
			_state = State.Ragdoll;
		}

		protected void OnDisable()
		{
			GameMessenger.Get<MessageUnitCorpseChanged>().Send(base.gameObject, MessageUnitCorpseChanged.CorpseState.Disappeared);
		}

		protected override void Update()
		{
			base.Update();
			_elapsedTime += Time.deltaTime;
			// Example: with a disappearance time of 10, the corpse hides on the first frame where
			// the accumulated time exceeds 10 seconds. This needs Init to have set the template
			// ref.
			if (_elapsedTime > _guardTemplateRef.corpse_disappearance_time)
			{
				if (this.Disappearing != null)
				{
					this.Disappearing();
				}
				// Disappearing is raised before deactivation, and deactivating runs OnDisable,
				// which sends the Disappeared message.
				base.gameObject.SetActive(false);
				base.transform.parent = null;
				_state = State.Destroyed;
			}
		}

		private void SyncBones(ref Transform[] ragdollBones, Transform[] actorBones, out Transform[] syncedBones)
		{
			List<Transform> synced = new List<Transform>();
			// For each actor bone, the first ragdoll transform with the same name is used and
			// given the actor bone's local pose. Actor bones with no match are dropped, so the
			// result can be shorter than the actor's bone array.
			for (int i = 0; i != actorBones.Length; i++)
			{
				Transform actorBone = actorBones[i];
				for (int j = 0; j != ragdollBones.Length; j++)
				{
					Transform ragdollBone = ragdollBones[j];
					if (ragdollBone.name == actorBone.name)
					{
						synced.Add(ragdollBone);
						ragdollBone.localPosition = actorBone.localPosition;
						ragdollBone.localRotation = actorBone.localRotation;
						break;
					}
				}
			}
			syncedBones = synced.ToArray();
		}

		private CachedObject PrepareRagdoll(Actor.Actor actor, out List<SkinnedMeshRenderer> ragdollMeshRenderer)
		{
			CachedObject cachedObject = _ragdollCache.Activate();
			Transform ragdollTransform = cachedObject.transform;
			Transform actorTransform = actor.transform;
			ragdollTransform.localPosition = actorTransform.localPosition;
			ragdollTransform.localRotation = actorTransform.localRotation;
			Transform[] ragdollBones = cachedObject.GetComponentsInChildren<Transform>();
			ragdollMeshRenderer = new List<SkinnedMeshRenderer>();
			SkinnedMeshRenderer[] actorMeshRenderers = actor.GetComponentsInChildren<SkinnedMeshRenderer>(true);
			for (int i = 0; i < actorMeshRenderers.Length; i++)
			{
				Transform[] syncedBones;
				SkinnedMeshRenderer actorMeshRenderer = actorMeshRenderers[i];
				SyncBones(ref ragdollBones, actorMeshRenderer.bones, out syncedBones);
				// The actor's renderer object is cloned and reparented under the ragdoll, then
				// pointed at the ragdoll's bones while keeping the actor's shared mesh and
				// materials.
				GameObject meshObject = UnityEngine.Object.Instantiate(actorMeshRenderer.gameObject) as GameObject;
				Utils.PlaceUnder(meshObject, cachedObject.transform);
				SkinnedMeshRenderer meshRenderer = meshObject.GetComponent<SkinnedMeshRenderer>();
				meshRenderer.bones = syncedBones;
				meshRenderer.sharedMesh = actorMeshRenderer.sharedMesh;
				meshRenderer.sharedMaterials = actorMeshRenderer.sharedMaterials;
                meshRenderer.rootBone = cachedObject.GetComponentsInChildren<Transform>().ToList().Find((Transform tr) => tr.name == actorMeshRenderer.rootBone.name);
				ragdollMeshRenderer.Add(meshRenderer);
			}
			return cachedObject;
		}

		private CachedObject UseRagdoll(Actor.Actor actor, out List<SkinnedMeshRenderer> ragdollMeshRenderer)
		{
			CachedObject cachedObject = _ragdollCache.Activate();
			Transform ragdollTransform = cachedObject.transform;
			Transform actorTransform = actor.transform;
			ragdollTransform.localPosition = actorTransform.localPosition;
			ragdollTransform.localRotation = actorTransform.localRotation;
			Transform[] ragdollBones = cachedObject.GetComponentsInChildren<Transform>();
			ragdollMeshRenderer = new List<SkinnedMeshRenderer>();
			SkinnedMeshRenderer[] actorMeshRenderers = actor.GetComponentsInChildren<SkinnedMeshRenderer>(true);
			for (int i = 0; i < actorMeshRenderers.Length; i++)
			{
				Transform[] syncedBones;
				SkinnedMeshRenderer actorMeshRenderer = actorMeshRenderers[i];
				SyncBones(ref ragdollBones, actorMeshRenderer.bones, out syncedBones);
				GameObject meshObject = UnityEngine.Object.Instantiate(actorMeshRenderer.gameObject) as GameObject;
				Utils.PlaceUnder(meshObject, cachedObject.transform);
				SkinnedMeshRenderer meshRenderer = meshObject.GetComponent<SkinnedMeshRenderer>();
				meshRenderer.bones = syncedBones;
				meshRenderer.sharedMesh = actorMeshRenderer.sharedMesh;
				meshRenderer.sharedMaterials = actorMeshRenderer.sharedMaterials;
                    meshRenderer.rootBone = cachedObject.GetComponentsInChildren<Transform>().ToList().Find((Transform tr) => tr.name == actorMeshRenderer.rootBone.name);
				_ragdollMeshRenderer.Add(meshRenderer);
			}
			return cachedObject;
		}
	}
}

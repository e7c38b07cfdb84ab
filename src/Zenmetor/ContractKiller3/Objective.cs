using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The goal of a mission. It decides, for each unit that is ready to die, whether that death is
	/// the objective kill (the closing kill, shown by the bullet camera when the player made it),
	/// lets the unit die, and gives the mission's result once, with the final sequences to play.
	/// Subclasses say what counts; the player's death and a forfeit fail any objective.
	/// </summary>
	public abstract class Objective : MonoBehaviour,
		Message.ISubscriber,
		MessageUnitReadyToDie.ISubscriber,
		MessageUnitBorn.ISubscriber
	{
		public ObjectiveResult Result { get; private set; }

		/// <summary>
		/// Whether the player may go on to the next frontline now.
		/// </summary>
		public virtual bool CanChangeFrontline { get { return true; } }

		/// <summary>
		/// Whether the level keeps bringing the player back through its rooms.
		/// </summary>
		public virtual bool LoopedClosetMode { get { return false; } }

		protected PlayerUnit Protagonist
		{
			get { return GameplayController.PlayerController.Protagonist; }
		}

		private ObjectiveController _controller;

		protected Objective()
		{
			Result = ObjectiveResult.None;
		}

		protected virtual void Awake()
		{
			_controller = GetComponent<ObjectiveController>();
			GameMessenger.Get<MessageUnitReadyToDie>().Subscribe(this);
			GameMessenger.Get<MessageUnitBorn>().Subscribe(this);
			ChooseObjectiveNodes();
		}

		protected virtual void OnDestroy()
		{
			GameMessenger.Get<MessageUnitReadyToDie>().Unsubscribe(this);
			GameMessenger.Get<MessageUnitBorn>().Unsubscribe(this);
		}

		private void Update()
		{
			if (Result == ObjectiveResult.None)
				OnUpdate();
		}

		public virtual void Init(MissionRef missionRef)
		{
		}

		/// <summary>
		/// Picks the nodes the objective uses (an exit, a target) once the level is loaded.
		/// </summary>
		public virtual void ChooseObjectiveNodes()
		{
		}

		public virtual void OnUnitBorn(Unit unit, bool isWarState)
		{
		}

		protected virtual void OnUpdate()
		{
		}

		protected virtual bool IsObjectiveKill(Unit unit, IWeapon weapon, Hitable hitable)
		{
			return false;
		}

		/// <summary>
		/// The closing kill: seen through the bullet camera when the player's shot made it,
		/// otherwise the unit dies at once.
		/// </summary>
		protected virtual void OnObjectiveUnitReadyToDie(Unit unit, IWeapon weapon, Hitable hitable, Action onDeath)
		{
			ResetFinalSequence();
			var bullet = weapon is PlayerWeapon && hitable != null ? GetFinalSequence(ObjectiveFinalSequenceType.BulletCamera) as BulletCamera : null;
			if (bullet != null)
			{
				bullet.Init(hitable, onDeath);
				AddFinalSequence(bullet);
			}
			else
			{
				onDeath();
			}
			AddFinalSequence(GetFinalSequence(PrototypeGame.Mission.IsPVPDuel ? ObjectiveFinalSequenceType.PVPWin
				: CanStartIntelCutscene() ? ObjectiveFinalSequenceType.Intel : ObjectiveFinalSequenceType.PVEWin));
		}

		protected virtual void OnNonObjectiveUnitReadyToDie(Unit unit, IWeapon weapon, Hitable hitable, Action onDeath)
		{
			onDeath();
		}

		public void OnUnitReadyToDie(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			Action onDeath = () => Die(unit, weapon, damage, hitable);
			if (Result == ObjectiveResult.None && IsObjectiveKill(unit, weapon, hitable))
				OnObjectiveUnitReadyToDie(unit, weapon, hitable, onDeath);
			else
				OnNonObjectiveUnitReadyToDie(unit, weapon, hitable, onDeath);
		}

		/// <summary>
		/// The unit dies and its death is told; when it was the last of its room, that is told too.
		/// A support drone tells its own death.
		/// </summary>
		private static void Die(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			Room room = unit.roomBehaviour != null ? unit.roomBehaviour.CurrentRoom : null;
			unit.Destruct(weapon, damage, hitable);
			if (!(unit is SupportDrone.SupportDrone))
				GameMessenger.Get<MessageUnitDied>().Send(unit, weapon, hitable);
			if (room != null && room.UnitController != null && room.UnitController.Units.Count == 0)
				GameMessenger.Get<MessageLastUnitDied>().Send();
		}

		/// <summary>
		/// The first result counts; later ones are ignored.
		/// </summary>
		protected void SetObjectiveResult(ObjectiveResult result)
		{
			if (Result != ObjectiveResult.None)
				return;
			Result = result;
			if (_controller != null)
				_controller.OnObjectiveResult(this);
			GameMessenger.Get<MessageObjectiveResult>().Send(result);
		}

		internal void Fail(ObjectiveResult result, ObjectiveFinalSequenceType sequence)
		{
			if (Result != ObjectiveResult.None)
				return;
			ResetFinalSequence();
			AddFinalSequence(GetFinalSequence(sequence));
			SetObjectiveResult(result);
		}

		protected bool CanStartIntelCutscene()
		{
			return PrototypeGame.Mission.Ref.intel > 0 && GetFinalSequence(ObjectiveFinalSequenceType.Intel) != null;
		}

		/// <summary>
		/// The level's sequence of that type, else one made for it: the bullet camera, or the
		/// equipped skin's cut-scene for that outcome as the intro's is made.
		/// </summary>
		protected internal FinalSequence GetFinalSequence(ObjectiveFinalSequenceType type)
		{
			foreach (var sequence in Resources.FindObjectsOfTypeAll<FinalSequence>())
			{
				if (sequence.sequenceType == type)
					return sequence;
			}
			var created = type == ObjectiveFinalSequenceType.BulletCamera ? BulletCamera.Create() : CreateCutscene(type);
			if (created != null)
				created.sequenceType = type;
			return created;
		}

		/// <summary>
		/// One of the settings assets of the skin's cut-scene tag (on low quality only a "_low"
		/// variant, else none), played by the sequence that the settings' kind names; a sequence
		/// whose scene objects are not in the level is none.
		/// </summary>
		private static FinalSequence CreateCutscene(ObjectiveFinalSequenceType type)
		{
			var skin = Env.play.reference.Get<PlayerBodySkinRef>(Env.play.rules.gameState.Inventory.GetEquippedBodySkin());
			string tag = CutsceneConsts.GetObjectiveCutsceneTag(type, skin);
			string path = Env.play.GetAvailableOptionalAssetsByTag(tag).GetRandom().path;
			if (Env.qualitySettings.Quality.currentQuality.useLowQualityCutscenes)
			{
				var lowQualitySettingRefs = Env.play.GetAvailableOptionalAssetsByTag(tag + "_low");
				path = lowQualitySettingRefs.Count > 0 ? lowQualitySettingRefs.GetRandom().path : string.Empty;
			}
			if (string.IsNullOrEmpty(path))
				return null;

			var settings = Utils.Load(path);
			var global = settings as GlobalCutsceneSettings;
			if (global != null)
			{
				var sequence = GlobalCutsceneSequence.Create(global);
				return Playable(sequence, sequence.IsSceneAvailaibleForPlaying());
			}
			var cutscene = (DefaultCutsceneSettings)settings;
			switch (cutscene.cutsceneType)
			{
				case FinalSequenceType.Fail:
					return PlayerFailSequence.Create(cutscene);
				case FinalSequenceType.Bomb:
					return BombObjectiveSequence.Create(cutscene);
				case FinalSequenceType.Stealth:
					return StealthCutsceneSequence.Create(cutscene);
				case FinalSequenceType.Intel:
					return IntelCutsceneSequence.Create(cutscene);
				case FinalSequenceType.PVPWinWithSafe:
					var safe = PVPWinSequence.Create(cutscene);
					safe.Init(FindObjectOfType<PVPSafeController>());
					return safe;
				case FinalSequenceType.PVPWinWithKilling:
					var inRoom = PVPWinInRoomSequence.Create(cutscene);
					return Playable(inRoom, inRoom.IsSceneAvailaibleForPlaying());
				default:
					return EndSequence.Create(cutscene);
			}
		}

		private static FinalSequence Playable(FinalSequence sequence, bool available)
		{
			if (available)
				return sequence;
			Destroy(sequence);
			return null;
		}

		protected void AddFinalSequence(FinalSequence sequence)
		{
			if (sequence != null && _controller != null && !_controller.FinalSequences.Contains(sequence))
				_controller.FinalSequences.Add(sequence);
		}

		protected void ResetFinalSequence()
		{
			if (_controller != null)
				_controller.FinalSequences.Clear();
		}

		/// <summary>
		/// One of the level's objective nodes of that kind, at random.
		/// </summary>
		protected PlayerNode GetObjectiveNode(PlayerNode.ObjectiveType type)
		{
			var candidates = FindObjectiveNodes().FindAll(node => node.NodeObjectiveType == type);
			return candidates.Count > 0 ? candidates[UnityEngine.Random.Range(0, candidates.Count)] : null;
		}

		/// <summary>
		/// Every other objective node leaves the level, and no way leads to it any more.
		/// </summary>
		protected void RemoveAllOtherObjectiveNodes(PlayerNode keep)
		{
			foreach (var node in FindObjectiveNodes())
			{
				if (node != keep)
					RemoveNode(node);
			}
		}

		/// <summary>
		/// The last room's finish node leaves the level: the objective gives the way out.
		/// </summary>
		protected void RemoveFinishNode()
		{
			var rooms = Level.Instance.Rooms;
			if (rooms.Count == 0 || rooms[rooms.Count - 1].Nodes == null)
				return;
			var finish = rooms[rooms.Count - 1].Nodes.Get(new NodePlayerTypeSpecification(PlayerNode.NodeType.Finish));
			if (finish != null)
				RemoveNode(finish);
		}

		private static List<PlayerNode> FindObjectiveNodes()
		{
			var nodes = new List<PlayerNode>();
			foreach (var room in Level.Instance.Rooms)
			{
				if (room.Nodes == null)
					continue;
				foreach (var node in room.Nodes.GetAll(new NodePlayerTypeSpecification(PlayerNode.NodeType.Objective)))
				{
					if (node.gameObject.activeSelf)
						nodes.Add((PlayerNode)node);
				}
			}
			return nodes;
		}

		private static void RemoveNode(UnitNode removed)
		{
			foreach (var room in Level.Instance.Rooms)
			{
				if (room.Nodes == null)
					continue;
				foreach (var node in room.Nodes.GetAllNodes())
				{
					if (UnitNode.IsNodesLinked(node, removed))
						UnitNode.Disconnect(node, removed);
				}
			}
			removed.gameObject.SetActive(false);
		}
	}
}

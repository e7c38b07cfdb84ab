/*
 * Tags explosives that belong to the current destroy-object objective once their frontline has no
 * enemies left. In normal rooms this is checked each time the player reaches a node and each time
 * an enemy dies. In sniper rooms it is checked each time a wave is killed, with no frontline
 * check. Start picks which message to follow from the room type. Any objective result unsubscribes
 * the strategy from every message.
 */
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.HUD;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class ExplosiveTargetTaggingStrategy : PointingTaggingStrategy
		, MessagePlayerNodeChangeFinished.ISubscriber
		, MessageObjectiveResult.ISubscriber
		, MessageScript.ISubscriber
	{
		public ExplosiveTargetTaggingStrategy(UnitPlate.PlateType plateType, int priority) : base(plateType, priority)
		{
		}

		public override void Start()
		{
			base.Start();
			// Sniper rooms follow script messages and other rooms follow node changes, so only one
			// of the two handlers below ever runs for a room.
			if (GameplayController.CurrentRoom.IsSniper)
			{
				GameMessenger.Get<MessageScript>().Subscribe(this);
			}
			else
			{
				GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe(this);
			}
		}

		public override void Finish()
		{
			GameMessenger.UnsubscribeFromAll(this);
			base.Finish();
		}

		public override void OnDied(DestructibleActor actor)
		{
			base.OnDied(actor);
			// A death may empty the protagonist's frontline, so that frontline is checked again
			// and its explosives can be tagged straight away.
			TagInFrontline(GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode.Frontline);
		}

		public override bool ShouldBeTargetted(DestructibleActor actor)
		{
			// With no destroy-object objective, nothing is a target. An explosive that has already
			// exploded is never a target either.
			var objectiveDestroyObject = GameplayController.ObjectiveController.Objective as ObjectiveDestroyObject;
			if (objectiveDestroyObject == null)
			{
				return false;
			}
			var explosive = actor as ExplosiveActor;
			return explosive != null && !explosive.Exploded && objectiveDestroyObject.IsObjectiveExplosive(explosive);
		}

		/// <summary>
		/// A Finish node is always an exit, and an Objective node is an exit only for the bomber,
		/// infiltrate or ghost exit types.
		/// </summary>
		public bool IsNodeExit(PlayerNode node)
		{
			switch (node.Type)
			{
				case PlayerNode.NodeType.Finish:
					return true;
				case PlayerNode.NodeType.Objective:
					switch (node.NodeObjectiveType)
					{
						case PlayerNode.ObjectiveType.BomberExit:
						case PlayerNode.ObjectiveType.InfiltrateExit:
						case PlayerNode.ObjectiveType.GhostExit:
							return true;
						default:
							return false;
					}
				default:
					return false;
			}
		}

		public void OnObjectiveResult(ObjectiveResult result)
		{
			// After the objective resolves, no further node, script or attention messages reach
			// this strategy.
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void OnPlayerNodeChangeFinished(PlayerNode node)
		{
			if (!node.IsTransitional && !IsNodeExit(node))
			{
				// Transitional nodes are only intermidiate stets, no reason to tag yet
				TagInFrontline(node.Frontline);
			}
		}

		public void OnScriptMessage(MessageScript.Type messageType)
		{
			if (messageType == MessageScript.Type.WaveKilled && GameplayController.CurrentRoom.IsSniper)
			{
				// Every explosive in the room is checked, whatever its frontline.
				foreach (var explosive in GameplayController.CurrentRoom.UnitController.Explosives)
				{
					TagIfInSet(explosive);
				}
			}
		}

		void TagInFrontline(int frontline)
		{
			var room = GameplayController.CurrentRoom;
			// Only applies outside sniper rooms, and only once EnemiesCountOnFrontline reports
			// zero for that frontline.
			if (!room.IsSniper && room.FrontlineController.EnemiesCountOnFrontline(frontline) == 0)
			{
				foreach (var explosive in room.UnitController.Explosives)
				{
					if (explosive.Frontline == frontline)
					{
						TagIfInSet(explosive);
					}
				}
			}
		}

		void TagIfInSet(ExplosiveActor actor)
		{
			// An explosive with no Sets list, or an empty one, is tagged directly. Otherwise it is
			// tagged once if at least one set is non-null, so Sets = [null, null] tags nothing.
			if (actor.Sets == null || actor.Sets.Count == 0)
			{
				TagAndAdd(actor);
			}
			else
			{
				foreach (UnitNodesSet set in actor.Sets)
				{
					if (set != null)
					{
						TagAndAdd(actor);
						return;
					}
				}
			}
		}
	}
}

/*
 * Looks up robot evolution refs by level and sends equip-robot commands to the server.
 */
namespace Zenmetor.ContractKiller3.Game
{
	using Server;
	using Model;

	public class ClientRobotRules
	{
		private readonly GameState _gameState;
		private readonly IReference _reference;

		public ClientRobotRules(GameState gameState, IReference reference)
		{
			_gameState = gameState;
			_reference = reference;
		}

		public RobotEvolveRef GetNxtEvolveRef(RobotRef robotRef)
		{
			if (robotRef.robotEvolves.Count == 0)
			{
				return null;
			}

			// Evolutions are indexed by level. Example: a robot at level 2 gets entry 3. Past
			// maxLevel the result is null instead.
			var nextLevel = _gameState.Inventory.GetRobotLevel(robotRef.id) + 1;
			if (nextLevel > robotRef.maxLevel)
			{
				return null;
			}

			return robotRef.robotEvolves[nextLevel];
		}
		
		public static RobotEvolveRef GetMaxEvolveRef(RobotRef robotRef)
		{
			if (robotRef.robotEvolves.Count == 0)
			{
				return null;
			}

			// Indexes the entry at maxLevel directly, whatever the robot's current level.
			var nextLevel = robotRef.maxLevel;

			return robotRef.robotEvolves[nextLevel];
		}

		public static void Equip(string robotId, string slotId)
		{
			// A null callback means the server's reply is not handled here.
			Env.cgs.SendCmd_equipRobot(new EquipRobotCmdParams { robotId = robotId, slotId = slotId }, null);
		}
	}
}

/*
 * Declares the "equipRobot" command as a GenericDefaultDirective over a slot id and a robot id.
 */
namespace Zenmetor.ContractKiller3.Game.Server {
	public class EquipRobotCmdParams : Cmd.Parameters {
		public string slotId;
		public string robotId;
	}
	public class Cmd_equipRobot:GenericDefaultDirective<EquipRobotCmdParams>
	{
		public Cmd_equipRobot(EquipRobotCmdParams p) : base(p) {}
		public override string command {get {return "equipRobot";}}
	}
}

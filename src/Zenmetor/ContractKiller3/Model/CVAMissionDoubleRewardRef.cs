/*
 * A mission reward offer that also stores a missionTypes text field.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class CVAMissionDoubleRewardRef : CVAMissionRewardRef 
	{
        public string missionTypes;
	}
}

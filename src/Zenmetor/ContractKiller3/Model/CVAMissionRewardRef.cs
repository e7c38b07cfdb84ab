/*
 * An offer entry tied to a mission map type and a mission result.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class CVAMissionRewardRef : CVAOfferRef 
	{
        public CVAMissionMapType mapType;
        public CVAMissionResultType missionResult;
	}
}

/*
 * Nested states of PlantingBombProcessor: forward, pause, finish and stop.
 */
namespace Zenmetor.ContractKiller3
{
	public partial class PlantingBombProcessor
	{
		internal enum PlantingStates
		{
			Forward,
			Pause,
			Finish,
			Stop
		}
	}
}

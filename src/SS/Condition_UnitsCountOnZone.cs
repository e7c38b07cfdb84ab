/*
 * Uses the room's enemy count in one zone as the value compared.
 */
namespace SS
{
	public class Condition_UnitsCountOnZone : Condition_UnitsCount
	{
		public int Zone;

		public Condition_UnitsCountOnZone() {}

		protected override int GetUnitsCount()
		{
			// Zone is passed straight to the room's FrontlineController.
			return Room.FrontlineController.EnemiesCountOnZone(Zone);
		}
	}
}

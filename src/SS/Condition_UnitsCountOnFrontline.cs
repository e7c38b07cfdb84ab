/*
 * Uses the room's enemy count on one frontline as the value compared.
 */
namespace SS
{
	public class Condition_UnitsCountOnFrontline : Condition_UnitsCount
	{
		public int Frontline;

		public Condition_UnitsCountOnFrontline() {}

		protected override int GetUnitsCount()
		{
			// Frontline is passed straight to the room's FrontlineController.
			return Room.FrontlineController.EnemiesCountOnFrontline(Frontline);
		}
	}
}

/*
 * Compares a unit count with a threshold; by default the count is the room's units, and subclasses
 * swap in other counts.
 */
namespace SS
{
	public class Condition_UnitsCount : Condition
	{
		public enum OperatorType
		{
			Less,
			Equal,
			NotEqual,
			Greater,
		}
		
		public OperatorType Operator;
		
		public int UnitsCount;

		public Condition_UnitsCount() {}
		
		public override bool Succeeded()
		{
			int unitsCountToCheck = GetUnitsCount();

			return Check(unitsCountToCheck);
		}
		
		public override void Reset() {}

		protected virtual int GetUnitsCount()
		{
			// Overridden by the frontline and zone variants.
			return Room.UnitController.Units.Count;
		}

		private bool Check(int unitsCountToCheck)
		{
			// For example, Less with UnitsCount 3 and a count of 2 gives true, while Greater gives
			// false.
			bool? result = null;

			switch (Operator)
			{
				case OperatorType.Less: result = unitsCountToCheck < UnitsCount; break;
				case OperatorType.Equal: result = unitsCountToCheck == UnitsCount; break;
				case OperatorType.NotEqual: result = unitsCountToCheck != UnitsCount; break;
				case OperatorType.Greater: result = unitsCountToCheck > UnitsCount; break;
			}

			return result.Value;
		}

	}
}

/*
 * Tests a script environment variable, such as one set by Action_Var, against a fixed string.
 */
namespace SS
{
	public class Condition_Var : Condition
	{
		public enum OperatorType
		{
			Equal = 0,
			NotEqual = 1,
		}
		
		public string Name;
		
		public OperatorType Operator;
		
		public string Value;

		public Condition_Var() {}
		
		public override bool Succeeded()
		{
			// C# string == compares by value and is case-sensitive.
			var equal = Environment.GetVar(Name) == Value;
			var success = false;

			// Equal succeeds on a match and NotEqual on a mismatch.
			switch (Operator)
			{
				case OperatorType.Equal:
					success = equal;
					break;
				case OperatorType.NotEqual:
					success = !equal;
					break;
			}

			return success;
		}
		
		public override void Reset() {}
	}
}

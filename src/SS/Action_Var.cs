/*
 * Writes a named string variable to the script environment when performed; Condition_Var reads
 * these variables back.
 */
namespace SS
{
	public class Action_Var : Action
	{
		public string Name;
		public string Value;

		public override void Perform()
		{
			Environment.SetVar(Name, Value);
		}
	}
}

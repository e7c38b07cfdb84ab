namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// Marks items kept in the inventory as a count.
	/// </summary>
	public interface ICountableRef
	{
	}
}

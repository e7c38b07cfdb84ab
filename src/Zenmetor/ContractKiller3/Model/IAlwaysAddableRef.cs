namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// Marks items that can be added again when already owned (countables, packs, sets).
	/// </summary>
	public interface IAlwaysAddableRef
	{
	}
}

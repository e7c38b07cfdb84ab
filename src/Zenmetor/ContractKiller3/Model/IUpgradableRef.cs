namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// An item with an upgrade tree (a weapon or a base unit set).
	/// </summary>
	public interface IUpgradableRef : ILocRef, IPowerRef, IEvolvePowerRef
	{
	}
}

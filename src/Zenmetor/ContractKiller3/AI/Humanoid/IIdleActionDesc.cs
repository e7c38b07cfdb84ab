namespace Zenmetor.ContractKiller3.AI.Humanoid
{
	/// <summary>
	/// Describes one idle action a humanoid can play on its node (see IHumanoidIdleModel.DoAction).
	/// </summary>
	public interface IIdleActionDesc
	{
	}
}

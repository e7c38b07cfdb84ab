namespace Zenmetor.ContractKiller3.AI.Humanoid
{
	/// <summary>
	/// Handle given to callers while a humanoid walks or runs along its trajectory.
	/// </summary>
	public interface IHumanoidMotionModel
	{
	}
}

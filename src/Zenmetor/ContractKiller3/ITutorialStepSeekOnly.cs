namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Marks a tutorial step that the step list passes over when it moves on; only Seek reaches it.
	/// </summary>
	public interface ITutorialStepSeekOnly
	{
	}
}

/*
 * A script-message step fixed to the WaveKilled type. Its Text override returns the string passed
 * to the constructor.
 */
namespace Zenmetor.ContractKiller3
{
	public class TutorialStep_WaitForWaveKilled : TutorialStep_WaitForScriptMessage
	{
		private readonly string _message;

		public TutorialStep_WaitForWaveKilled(string message) : base(MessageScript.Type.WaveKilled)
		{
			_message = message;
		}

		protected override string Text()
		{
			return _message;
		}
	}
}

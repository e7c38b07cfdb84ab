namespace Zenmetor.DynamicContentPipeline
{
	/// <summary>
	/// Handed to the handlers of an obsolete or deprecated build, which decide whether the content
	/// update goes on; StopPipeline ends it.
	/// </summary>
	public class ForcedUpdateResolver
	{
		public bool pipelineStopped { get; private set; }

		public void StopPipeline()
		{
			pipelineStopped = true;
		}
	}
}

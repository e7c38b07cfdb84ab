namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The ids of the menus' sound events.
	/// </summary>
	public static class AudioEvents
	{
		public const string DoFuseAudio = "do_fuse";
		public const string DrFuseAudio = "dr_fuse";
	}
}

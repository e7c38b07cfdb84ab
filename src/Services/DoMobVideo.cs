namespace Services
{
	/// <summary>
	/// The second source of rewarded videos. When it is enabled, the bank and the top board count
	/// its videos instead of VideoAds'; no such ad network is served to this build.
	/// </summary>
	public class DoMobVideo : Service
	{
		public bool IsVideosAvailable
		{
			get { return false; }
		}

		public bool IsEnabled()
		{
			return false;
		}
	}
}

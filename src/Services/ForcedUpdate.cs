namespace Services
{
	/// <summary>
	/// The forced update notice (ForcedUpdate.xml, beside the content of each platform): where the
	/// player gets the new build, and whether the notice came from the content server this session.
	/// </summary>
	public static class ForcedUpdate
	{
		private const string PACKAGE = "com.zenmetor.contractkiller3";

		private static bool _confirmedOnline;

		/// <summary>
		/// The game's page in the store that the build was made for.
		/// </summary>
		public static string GetUpdateURL()
		{
			return AJavaTools.Properties.IsBuildAmazon()
				? "amzn://apps/android?p=" + PACKAGE
				: "market://details?id=" + PACKAGE;
		}

		public static bool IsConfirmedOnline()
		{
			return _confirmedOnline;
		}

		/// <summary>
		/// Called when the notice has been read from the content server.
		/// </summary>
		public static void ConfirmOnline()
		{
			_confirmedOnline = true;
		}
	}
}

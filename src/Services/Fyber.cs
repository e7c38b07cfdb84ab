namespace Services
{
	/// <summary>
	/// The offer wall. While it is open the game's sounds are left to it; no offer wall is
	/// served to this build, so it never opens.
	/// </summary>
	public class Fyber : Service
	{
		public bool offerEnabled { get; private set; }

		public override void StartUp()
		{
			base.StartUp();
			offerEnabled = false;
		}
	}
}

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// An enemy sniper's rifle: its laser shows where the sniper aims, and a second one aims the
	/// shot that disables the player's drone.
	/// </summary>
	public class AISniperRifleWeapon : AIWeapon
	{
		public LaserSight LaserSight;
		public LaserSight TechLaserSight;

		protected override void Awake()
		{
			base.Awake();
			if (LaserSight == null)
				LaserSight = GetComponentInChildren<LaserSight>(true);
			if (TechLaserSight == null)
				TechLaserSight = LaserSight;
		}
	}
}

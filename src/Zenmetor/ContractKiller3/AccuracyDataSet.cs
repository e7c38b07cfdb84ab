namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// How a weapon spreads and kicks in one aiming mode (from the hip or zoomed): the spread
	/// lies between dispersion and maxDispersion, the kick per shot grows up to its maximum and
	/// wears off at recoil_dec_per_sec.
	/// </summary>
	public class AccuracyDataSet
	{
		public float dispersion;
		public float maxDispersion;
		public float dispersion_inc_by_shot;
		public float dispersion_inc_by_moving;
		public float dispersion_dec_per_sec;

		public float recoil_vertical;
		public float recoil_vertical_max;
		public float recoil_horizontal;
		public float recoil_horizontal_max;
		public float recoil_dec_per_sec;
	}
}

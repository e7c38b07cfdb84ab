using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The menu effect prefabs that screens instantiate by themselves.
	/// </summary>
	public static class Prefabs
	{
		public static Object FuseItemFlyAnimationPrefab
		{
			get { return Utils.Load("GUI/Menu/Prefabs/FuseItemFlyAnimation"); }
		}

		public static Object FuseDroneWeaponLevelUpAnimationPrefab
		{
			get { return Utils.Load("GUI/Menu/Prefabs/FuseDroneWeaponLevelUpAnimation"); }
		}
	}
}

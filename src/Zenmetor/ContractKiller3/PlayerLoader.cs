using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Makes the player's character from the prefab that the player reference names.
	/// </summary>
	public static class PlayerLoader
	{
		public static PlayerUnit LoadPlayer()
		{
			string path = PlayerRef.GetString(Env.play.reference, "player_unit");
			return Utils.LoadAndInstantiate(path).GetComponent<PlayerUnit>();
		}
	}
}

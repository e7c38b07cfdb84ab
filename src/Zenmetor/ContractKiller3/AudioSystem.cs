using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Plays a named sound event of the menus through the sound manager.
	/// </summary>
	public static class AudioSystem
	{
		public static void PostEvent(string audioEvent, GameObject source)
		{
			using (Zenmetor.SoundManager.ISoundEffect effect = Zenmetor.SoundManager.SoundManager.Instance.GetEffect(audioEvent))
			{
				effect.Play(source.transform.position);
			}
		}
	}
}

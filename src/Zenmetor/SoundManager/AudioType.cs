using System;

namespace Zenmetor.SoundManager
{
	/// <summary>
	/// The groups of sounds that are paused and resumed together; the upper-case and long names
	/// are other names of the same groups.
	/// </summary>
	[Flags]
	public enum AudioType
	{
		None = 0,
		Music = 1,
		Sfx = 2,
		UI = 4,
		MUSIC = Music,
		BackgroundMusic = Music,
		BGM_MUSIC_IN_GAME = Music,
		All_Music = Music,
		SFX = Sfx,
		Triple = Music | Sfx | UI,
	}
}

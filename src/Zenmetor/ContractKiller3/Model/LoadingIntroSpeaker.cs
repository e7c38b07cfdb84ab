/*
 * Voice for the loading intro: girl or man.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public enum LoadingIntroSpeaker
	{
		Girl,
		Man
	}
}

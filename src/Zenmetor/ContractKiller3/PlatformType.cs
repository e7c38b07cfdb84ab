/*
 * Three target platforms; IOS is 0 and the default.
 */
namespace Zenmetor.ContractKiller3
{
	public enum PlatformType
	{
		IOS,
		ANDROID,
		AMAZON
	}
}

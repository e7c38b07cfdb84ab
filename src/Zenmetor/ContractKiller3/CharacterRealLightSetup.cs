namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The real-light setup of a unit put together from body parts: the pool hands it the parts'
	/// materials before Init.
	/// </summary>
	public class CharacterRealLightSetup : RealLightSetup
	{
	}
}

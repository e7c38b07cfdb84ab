/*
 * Camera view modes: first person, zoomed first person, and third person.
 */
namespace Zenmetor.ContractKiller3
{
	public enum ViewType
	{
		FirstPerson,
		FirstPersonZooming,
		ThirdPerson
	}
}

/*
 * Read-write grid storage indexed by Coord, with a validity check for coordinates.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
	public interface ICoordIndexable<T>
	{
		T this[Coord coord] { get; set; }

		bool IsValid(Coord coord);
	}
}

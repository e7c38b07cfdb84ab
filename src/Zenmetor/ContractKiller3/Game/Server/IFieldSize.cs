/*
 * Width and height of a grid field.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
	public interface IFieldSize
	{
		int width { get; }

		int height { get; }
	}
}

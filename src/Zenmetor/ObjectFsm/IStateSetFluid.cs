/*
 * State builder whose In adds further states and keeps the set-builder type for chaining.
 */
namespace Zenmetor.ObjectFsm;

public interface IStateSetFluid : IStateFluid
{
	IStateSetFluid In(object state);

	IStateSetFluid In(IFsmControl child);
}

/*
 * Typed set builder; In accepts either a TState or a typed child machine.
 */
namespace Zenmetor.ObjectFsm;

public interface IStateSetFluid<TState> : IStateFluid<TState>
{
	IStateSetFluid<TState> In(TState state);

	IStateSetFluid<TState> In(IFsmControl<TState> child);
}

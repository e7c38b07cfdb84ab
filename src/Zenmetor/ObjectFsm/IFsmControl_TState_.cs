/*
 * Typed control; its GetState hides the object-returning base method with a TState result.
 */
namespace Zenmetor.ObjectFsm;

public interface IFsmControl<TState> : IFsmControl
{
	new TState GetState();
}

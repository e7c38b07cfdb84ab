/*
 * Untyped machine control: enter through an entry point, exit, dispatch events, and read the
 * current state.
 */
namespace Zenmetor.ObjectFsm;

public interface IFsmControl
{
	void Enter(IEntryPoint entryPoint);

	void Exit();

	void Dispatch<TEvt>(TEvt evt);

	object GetState();
}

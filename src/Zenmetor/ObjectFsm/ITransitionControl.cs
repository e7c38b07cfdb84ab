/*
 * Lets a reaction move to a plain state or enter a child machine at an entry point.
 */
namespace Zenmetor.ObjectFsm;

public interface ITransitionControl
{
	void TransitToState(object state);

	void TransitToFsm(IFsmControl child, IEntryPoint entryPoint);
}

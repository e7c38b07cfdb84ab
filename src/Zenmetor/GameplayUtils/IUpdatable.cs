/*
 * A single DoUpdate call that returns a bool to its caller.
 */
namespace Zenmetor.GameplayUtils;

public interface IUpdatable
{
	bool DoUpdate();
}

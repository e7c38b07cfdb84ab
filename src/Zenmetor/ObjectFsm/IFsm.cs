/*
 * Combines the runtime control and configuration interfaces that Fsm implements.
 */
namespace Zenmetor.ObjectFsm
{
    public interface IFsm : IFsmControl, IFsmFluid
    {
    }

}

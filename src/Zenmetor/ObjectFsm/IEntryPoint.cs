namespace Zenmetor.ObjectFsm
{
    /// <summary>
    /// A way into a machine, made by the machine itself (HasStateEntryPoint, HasFsmEntryPoint) and
    /// handed back to Enter or TransitToFsm.
    /// </summary>
    public interface IEntryPoint
    {
    }
}

/*
 * Guard reference type with no fields or behavior of its own.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class BossRef : GuardRef
    {
        public BossRef() :base()
        {
        }
    }
}

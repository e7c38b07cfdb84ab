/*
 * Base for command responses; DefaultResponse inherits its pendingRewards flag.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
    public class BaseResponse
    {
        public bool pendingRewards;
    }    
}

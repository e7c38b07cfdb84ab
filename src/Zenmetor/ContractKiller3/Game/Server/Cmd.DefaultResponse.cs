/*
 * Generic reply whose response field defaults to "OK"; EmptyReqDefaultDirective creates it.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
    public class DefaultResponse : BaseResponse
    {
        public string response = "OK";
    }    
}

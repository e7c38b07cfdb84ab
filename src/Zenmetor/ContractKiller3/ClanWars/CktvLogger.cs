/*
 * Logger singleton for CKTV messages, named "CKTVLogger" on construction.
 */
namespace Zenmetor.ContractKiller3.ClanWars
{
    public class CktvLogger : LoggerSingleton<CktvLogger>
    {
        public CktvLogger()
        {
            SetLoggerName("CKTVLogger");
        }
    }
}

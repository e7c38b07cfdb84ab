/*
 * Holds what Netflow hands to the network watchdog to build an error dialog: caption, message,
 * error path, optional printout and dialog type.
 */
using System;
using Zenmetor.ContractKiller3;

namespace Services
{    
    public class NetworkErrorDesc
    {
        public string caption;
        public string message;
        public string errCode = String.Empty;
        public string printoutUI;
        public ErrorDialogType dialogType;
    }
}

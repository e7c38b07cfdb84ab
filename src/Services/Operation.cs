/*
 * Provides the base for tracked network operations, their on-screen status indicators and a
 * structured error report. Operation keeps combinable status flags and a start timestamp. It shows
 * a modal indicator through an IOperationStatus that EnterModalMode creates on first use and that
 * LeaveModalMode or Close destroys. OperationStatusLogged writes status text to the Unity log,
 * while OperationStatusDialog shows a network message dialog and ignores the text. OperationError
 * gathers the operation, failure and error codes with optional message, source and printout. It
 * turns them into a numeric error path and a color-tagged or plain text report, and maps
 * content-pipeline file states to error codes.
 */
namespace Services
{
	using System;
	using System.Diagnostics;
	using Zenmetor.ContractKiller3;
	using Debug = ADebug;

    public class OperationStatusLogged : IOperationStatus
    {
        public OperationStatusLogged() {}

        public void Create() { }

        public void Destroy() { }

        public string text { set { UnityEngine.Debug.Log("OperationStatus.text = " + value); } }
    }

    public class OperationStatusDialog : IOperationStatus
    {
        private NetworkMessageDialog _dialog = null;

        public OperationStatusDialog() { }

        public void Create()
        {
            _dialog = NetworkMessageDialog.Create();
        }

        public void Destroy()
        {
            // The gameObject check covers a dialog whose object is already gone. _dialog is
            // cleared either way, so a later Create starts fresh.
            if (_dialog != null && _dialog.gameObject != null)
            {
                _dialog.Destroy();
            }

            _dialog = null;
        }

        public string text { set { } }
    }

    public class Operation : GameAction
    {
        /// <summary>
        /// Each value is a distinct power of two, so several states can be held in one FlagsWrapper
        /// at once.
        /// </summary>
        [Flags]
        public enum Status
        {
            EXECUTING = 1,
            SUCCEEDED = 2,
            SOLVING_PROBLEM = 4,
            FAILED = 8
        };

        private DateTime timeStarted = new DateTime();

        public FlagsWrapper<Status> status = new FlagsWrapper<Status>();
        protected IOperationStatus operationStatus = null;

        public Action OnSucceed;

        public Operation()
        {
        }

        /// <summary>
        /// Clears every status flag and puts the action back to Created so the same instance can be
        /// started again. timeStarted is refreshed only by the next Start.
        /// </summary>
        public virtual void Retry()
        {
            status = new FlagsWrapper<Status>();
            actionState = ActionState.Created;
        }

        public virtual string GetPrintout()
        {
            return this.GetType().Name;
        }

        protected void EnterModalMode(string message)
        {
			// While netflow is deferring or auto-resolving exceptions, no dialog is created or
			// updated.
			if(Env.netflow.status.Has(Netflow.Status.DefferExceptionHandling) || Env.netflow.status.Has(Netflow.Status.AutoResolverException))
			{
				return;
			}

            // The dialog is created once and then reused; later calls only set its text, which
            // OperationStatusDialog discards.
            if (operationStatus == null)
            {
                operationStatus = new OperationStatusDialog();
                operationStatus.Create();
            }

            operationStatus.text = message;
        }

        public virtual string GetDebugInfo()
        {
            return this.GetType().Name;
        }

        public virtual void Close()
        {
            LeaveModalMode();
        }

        protected void LeaveModalMode()
        {
            if (operationStatus != null)
            {
                operationStatus.Destroy();
                operationStatus = null;
            }
        }

        public override void Start()
        {
            base.Start();
            timeStarted = DateTime.UtcNow;
        }

        /// <summary>
        /// Before Start has run, timeStarted is the default DateTime, so the value returned is not
        /// a real elapsed time.
        /// </summary>
        public int GetTimeSinceStartMs()
        {
            return UnityEngine.Mathf.RoundToInt((float)(DateTime.UtcNow - timeStarted).TotalMilliseconds);
        }
    }

    public class OperationError
    {
        public OperationCode oppCode;
        public OperationFailCode failCode;
        public OperationErrorCode errCode;
        /// <summary>
        /// NON_UNIQUE acts as the unset value: the report shows this code only when it differs from
        /// NON_UNIQUE.
        /// </summary>
        public zenmetor.Telbeto.ErrorType telbetoErrCode = zenmetor.Telbeto.ErrorType.NON_UNIQUE;
        public bool canBeRetried = true;
        public bool localizedMessage;
        public string message;
        public string printout;
        public string source;

        public OperationError()
        {

        }

        public string GetErrorPath()
        {
            // The Telbeto error code takes the place of errCode when errCode is NO_ERROR. Example:
            // oppCode 3, failCode 2 and errCode 5 give 3*10000 + 2*100 + 5 = 30205.
            int err = (errCode == OperationErrorCode.NO_ERROR) ? (int)telbetoErrCode : (int)errCode;

            return ((((int)failCode)*100 + ((int)oppCode)*10000) + err).ToString();
        }

        public string GetPrintoutForUI()
        {
            string text = "\n";
            text += "[FF0000]ISSUE[FFFFFF]\n";

            if (Env.playTime != null)
            {
                text += "[00FF00]SrvTime: [FFFFFF]" + Env.serverTime.UtcNow + "\n";
            }
            text += "[00FF00]Code: [FFFFFF]" + GetErrorPath() + "\n";
            text += "[00FF00]OppCode: [FFFFFF]" + oppCode.ToString() + "\n";
            text += "[00FF00]FailCode: [FFFFFF]" + failCode.ToString() + "\n";
            if (errCode != OperationErrorCode.NO_ERROR)
            {
                text += "[00FF00]ErrCode: [FFFFFF]" + errCode.ToString() + "\n";
            }
            if (telbetoErrCode != zenmetor.Telbeto.ErrorType.NON_UNIQUE)
            {
                text += "[00FF00]TelbetoErrCode: [FFFFFF]" + telbetoErrCode.ToString() + "\n";
            }
            // The source is left out of reports for in-app purchase operations.
            if (oppCode != OperationCode.IAPPurchase && !String.IsNullOrEmpty(source))
            {
                text += "[00FF00]Source: [FFFFFF]" + source.ToString() + "\n";
            }
            if (!String.IsNullOrEmpty(message))
            {
                text += "[00FF00]Message: [FFFFFF]" + message.ToString() + "\n";
            }
            if (!String.IsNullOrEmpty(printout))
            {
                text += "\n[FF0000]ATTACHED PRINTOUT[FFFFFF]\n" + printout.ToString() + "\n";
            }

            // hide secret server url
            text = text.Replace(Env.props.GetStartupUrl(), "baseUrl//");

            return text;
        }

        public string GetPrintout()
        {
            // Gives the same report with the three color tags removed, so plain logs carry no
            // markup.
            return GetPrintoutForUI().Replace("[FF0000]", String.Empty).Replace("[00FF00]", String.Empty).Replace("[FFFFFF]", String.Empty);
        }

        static public OperationErrorCode GetErrorCodeFromFileState(Zenmetor.DynamicContentPipeline.CustomConfigs.CheckReport.FileInfo.OnlineState fileOnlineState)
        {
            switch (fileOnlineState)
            {
                case Zenmetor.DynamicContentPipeline.CustomConfigs.CheckReport.FileInfo.OnlineState.NoUrl:            return OperationErrorCode.NO_URL;
                case Zenmetor.DynamicContentPipeline.CustomConfigs.CheckReport.FileInfo.OnlineState.NoInternetConnection: return OperationErrorCode.NO_INTERNET_CONNECTION;
                case Zenmetor.DynamicContentPipeline.CustomConfigs.CheckReport.FileInfo.OnlineState.NoServerResponse:    return OperationErrorCode.NO_SERVER_RESPONSE;
                case Zenmetor.DynamicContentPipeline.CustomConfigs.CheckReport.FileInfo.OnlineState.NotSupportedServerResponse:    return OperationErrorCode.NOT_SUPPORTED_SERVER_RESPONSE;
                case Zenmetor.DynamicContentPipeline.CustomConfigs.CheckReport.FileInfo.OnlineState.NoContentFound: return OperationErrorCode.NO_CONTENT_FOUND;
                case Zenmetor.DynamicContentPipeline.CustomConfigs.CheckReport.FileInfo.OnlineState.NoAccess:       return OperationErrorCode.NO_ACCESS;
                case Zenmetor.DynamicContentPipeline.CustomConfigs.CheckReport.FileInfo.OnlineState.BadInternetConnection:   return OperationErrorCode.BAD_INTERNET_CONNECTION;
                case Zenmetor.DynamicContentPipeline.CustomConfigs.CheckReport.FileInfo.OnlineState.DiskOutOfFreeSpace:  return OperationErrorCode.DISK_OUT_OF_FREE_SPACE;                
            }

            // Any file state not listed above maps to NO_ERROR.
            return OperationErrorCode.NO_ERROR;
        }
    }
}

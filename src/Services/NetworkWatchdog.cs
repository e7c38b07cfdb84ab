/*
 * Shows at most one network error dialog at a time and decides what its button does. ErrorDispatch
 * checks the retry budget and may turn a retry into a restart. It then gets a button action from
 * GetErrorResponceAction and creates the dialog. Every button action clears _activeDialog, so the
 * next error can open a new dialog. _attemptsCount rises only when the retry button runs, and only
 * Reset sets it back to zero.
 */
using System;
using UnityEngine;

using Zenmetor.ContractKiller3;

namespace Services
{
	/// <summary>
	/// Handles errors.
	/// </summary>
	public class NetworkWatchdog : Service
	{
		private int _attemptsCount = 0;
		private int _maxRetryCount = 2;
		private NetworkErrorDialog _activeDialog;
		
		public void ErrorDispatch( NetworkErrorDesc description )
		{
            ErrorDispatch(description, null);
		}

        /// <summary>
        /// Dispath error with addition action to execute on button.
        /// </summary>
        /// <param name="description">Description</param>
        /// <param name="specialAction">Action</param>
        public void ErrorDispatch(NetworkErrorDesc description, System.Action specialAction)
        {
            // While a dialog is open, any further error is dropped rather than queued.
            if (_activeDialog != null)
                return;

            if (description.dialogType == ErrorDialogType.Retry || description.dialogType == ErrorDialogType.None)
            {
                // With _maxRetryCount 2, attempts 0 and 1 still get a retry dialog, and at 2 the
                // dialog becomes Restart.
                if (_attemptsCount > _maxRetryCount - 1)
                    description.dialogType = ErrorDialogType.Restart;
            }

            System.Action action = GetErrorResponceAction(description.dialogType, description.printoutUI);
            if (specialAction != null)
            {
                // A special action replaces the type-based action rather than adding to it. This
                // wrapper clears _activeDialog first so later errors can show a dialog.
                action = () => { _activeDialog = null; };
                action += specialAction;
            }

            // An empty or null printoutUI uses the Create overload that has no printout argument.
            if (String.IsNullOrEmpty(description.printoutUI))
            {
                _activeDialog = Zenmetor.ContractKiller3.NetworkErrorDialog.Create(description.caption, description.message, description.dialogType, description.errCode, action);
            }
            else
            {
                _activeDialog = Zenmetor.ContractKiller3.NetworkErrorDialog.Create(description.caption, description.message, description.dialogType, description.errCode, action, description.printoutUI);
            }
        }

        /// <summary>
        /// Reset this instance. "_attemptsCount" is zeroed.
        /// </summary>
        public void Reset()
        {
            _attemptsCount = 0;
        }

        /// <summary>
        /// Clears the netrotk dialogs.
        /// </summary>
        public void ClearDialogs()
        {
            if (_activeDialog != null)
            {
                _activeDialog.Destroy();
                // Nulling the field after Destroy lets ErrorDispatch open dialogs again.
                _activeDialog = null;
            }
        }

        /// <summary>
        /// Sets the max retry count.
        /// </summary>
        /// <param name="count">Count.</param>
        public void SetMaxRetryCount ( int count )
        {
            // Zero or negative counts are ignored, and the previous limit stays.
            if ( count > 0 )
                _maxRetryCount = count;
        }
		
		System.Action GetErrorResponceAction ( ErrorDialogType errorType, string printout )
		{
			System.Action action_retry = delegate {
                _activeDialog = null;
				Env.netflow.Retry (); // a retry of the request which caused the error
                // The counter rises only after Retry is called, so it counts the retries the
                // player actually took.
                _attemptsCount++;
			};

            System.Action action_restart = delegate {
                _activeDialog = null;
                Env.crittercism.LeaveBreadcrumb("restart_network_operation_error");
                Env.Restart();
            };

            System.Action action_close = delegate {
                _activeDialog = null;
                Env.netflow.Close();
            };

            System.Action action_update = delegate
            {
                _activeDialog = null;
                Application.OpenURL(ForcedUpdate.GetUpdateURL());
            };

            // Restart is the default for any type not listed below, including None.
            System.Action result = action_restart;

			switch (errorType)
			{
			case ErrorDialogType.Retry:
                result = action_retry;
				break;
            case ErrorDialogType.Restart:
                result = action_restart;
				break;
			case ErrorDialogType.RetryOrClose:
                result = action_retry;
				break;
			case ErrorDialogType.Close:

                result = action_close;
				break;
			case ErrorDialogType.Update:
                result = action_update;
				break;
            case ErrorDialogType.PlayerBanned:
                result = action_restart;
                break;

			}
		
			return result;
		}
	}
}

/*
 * Shows a download dialog for content packs and calls a completion action once none of them need
 * downloading. Create skips the dialog when nothing is missing. Otherwise the download manager
 * reports each state change to OnStateChanged, which either finishes or passes the same arguments
 * to the manager again.
 */
using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class GirlDownloadPacksDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/GirlDownloadPacksDialog";

        public DLCDownloadManager DownloadManager;

        private bool _needUnloadAfterLoad;
        private Action _onDownloadCompleted;
        private IEnumerable<InternedString> _packs;

        public static GirlDownloadPacksDialog Create(IEnumerable<InternedString> packs, bool needUnloadAfterLoad, Action actionOnDownloadCompleted)
        {
            // Callers get null here, after their action has already run.
            if(!Env.play.IsDLCNeedDownloadPacks(packs))
            {
                LangUtils.InvokeEvent(actionOnDownloadCompleted);
                return null;
            }

            GirlDownloadPacksDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as GirlDownloadPacksDialog;
            dialog._packs = packs;
            dialog._onDownloadCompleted = actionOnDownloadCompleted;
            dialog._needUnloadAfterLoad = needUnloadAfterLoad;
            dialog.DownloadManager.Init(dialog.OnStateChanged, needUnloadAfterLoad, packs.ToArray());
            dialog.Init();
            return dialog;
        }

        public void OnStateChanged()
        {
            // Stops once the dialog's object reads as null.
            if(this.gameObject == null)
            {
                return;
            }

            if (!Env.play.IsDLCNeedDownloadPacks(_packs))
            {
                LangUtils.InvokeEvent(_onDownloadCompleted);
                Destroy();
                return;
            }

            // _packs is enumerated again on every change, so it must yield the same packs each
            // time.
            DownloadManager.Init(OnStateChanged, _needUnloadAfterLoad, _packs.ToArray());
        }
    }
}

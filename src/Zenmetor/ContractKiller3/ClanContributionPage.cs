/*
 * Base for clan contribution pages: Init stores the callback that subclasses call with a clan XP
 * amount and a flag, and Contribute, ClearSelection and Refresh are empty hooks for them to
 * override.
 */
using System;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    public class ClanContributionPage : ScreenPage
    {
        protected Action<long, bool> _cxpChangedCallback;
        public virtual void Init(Action<long, bool> cxpChangedCallback)
        {
            _cxpChangedCallback = cxpChangedCallback;
        }

        public override void Activate()
        {
            base.Activate();
        }

        public override void Deactivate()
        {
            base.Deactivate();
        }

        public virtual void Contribute()
        {
        }

        public virtual void ClearSelection()
        {
        }

        public virtual void Refresh()
        {
        }
    }
}

using System;

namespace Zenmetor.Facebook
{
    /// <summary>
    /// One step of the service's queue that talks to the SDK through the adapter. It finishes with
    /// error null on success. A step whose skipIf holds when it starts is terminated at once, so the
    /// service, which reads only finished steps, never sees it.
    /// </summary>
    public abstract class BaseFacebookAction : GameAction
    {
        protected FacebookService service { get; private set; }

        public SDKError error { get; protected set; }

        public bool success { get { return finished && error == null; } }

        public Func<bool> skipIf;

        protected BaseFacebookAction(FacebookService service)
        {
            this.service = service;
        }

        public override void Start()
        {
            base.Start();
            error = null;
            if (skipIf != null && skipIf())
            {
                Terminate();
                return;
            }
            Run();
        }

        protected abstract void Run();

        protected void Finish(SDKError err)
        {
            error = err;
            Finish();
        }
    }
}

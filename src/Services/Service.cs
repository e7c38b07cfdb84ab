/*
 * Base service. StartUp and ShutDown set srvState; the other hooks are empty, so subclasses
 * override only what they need. Overrides call base to keep srvState right.
 */
namespace Services
{
	public abstract class Service : IService
	{
		protected Service ()
		{
		}

		public SrvState srvState { get; set; }
		
		public virtual void StartUp ()
		{
			this.srvState = SrvState.Running;
		}
		
		public virtual void ShutDown ()
		{
			this.srvState = SrvState.Stoped;
		}
		
		public virtual void Update ()
		{
		}
		
		public virtual void DrawUnityGUI ()
		{
		}
		
		public virtual void OnApplicationPause (bool pause)
		{
		}
	}
}

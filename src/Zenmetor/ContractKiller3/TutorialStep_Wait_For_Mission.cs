/*
 * Campaign-screen tutorial step that completes once its configured mission starts. The constructor
 * treats its missionId argument as a reference key and resolves it to the actual mission id.
 * OnMissionStarted compares incoming ids with that resolved value. Each lifecycle override calls
 * the base first, then resets the flag and subscribes in OnStart, or unsubscribes in OnCleanup.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class TutorialStep_Wait_For_Mission : TutorialStep_CampaignScreen, Message.ISubscriber, MessageMissionStarted.ISubscriber
	{
		private readonly string _requiredMissionId;
		private bool _requiredMissionLoaded;

		public TutorialStep_Wait_For_Mission(TutorialData.Step tutorialStep, string missionId) : base(tutorialStep)
		{
			// The id is resolved once at construction, so Env.play.reference must already be
			// available when the step is built.
			_requiredMissionId = RefUtils.GetString(Env.play.reference, missionId);
		}

		protected override void OnStart()
		{
			base.OnStart();
			_requiredMissionLoaded = false;
			GameMessenger.Get<MessageMissionStarted>().Subscribe(this);
		}

		protected override void OnFinish()
		{
			base.OnFinish();
		}

		protected override void OnCleanup()
		{
			base.OnCleanup();
			GameMessenger.Get<MessageMissionStarted>().Unsubscribe(this);
		}

		protected override bool IsComplete()
		{
			return _requiredMissionLoaded;
		}

		public void OnMissionStarted(string missionId)
		{
			if (missionId == _requiredMissionId)
			{
				_requiredMissionLoaded = true;
			}
		}
	}
}

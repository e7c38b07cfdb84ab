/*
 * Plays a remote player's shot-and-bolt, shot-and-reload and wound animations by setting Animator
 * triggers, while aim requests are accepted and ignored.
 */
using UnityEngine;


namespace Zenmetor.ContractKiller3.SyncPvP
{
	[RequireComponent(typeof(Animator))]
	public class RemoteSyncPvPAnimator : MonoBehaviour, IRemoteSyncPvPAnimator
	{
		const string TRIGGER_SHOT_AND_RELOAD = "shot_and_reload";
		const string TRIGGER_SHOT_AND_BOLT = "shot_and_bolt";
		const string TRIGGER_WOUND = "wound";

		Animator _animator;

		void Awake()
		{
			// Cached once here; RequireComponent makes Unity add an Animator when this component
			// is added.
			_animator = GetComponent<Animator>();
		}

		public void AimTo(Vector3 target)
		{
		}

		public void ShotAndBolt()
		{
			// Skips the trigger when no Animator was cached, such as before Awake runs.
			if (_animator != null)
			{
				_animator.SetTrigger(TRIGGER_SHOT_AND_BOLT);
			}
		}

		public void ShotAndReload()
		{
			if (_animator != null)
			{
				_animator.SetTrigger(TRIGGER_SHOT_AND_RELOAD);
			}
		}

		public void Wound()
		{
			if (_animator != null)
			{
				_animator.SetTrigger(TRIGGER_WOUND);
			}
		}		
	}
}

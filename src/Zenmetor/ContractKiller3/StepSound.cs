/*
 * Plays a step sound once per step by alternating two watches on the do_step animator parameter:
 * the parameter watch plays the sound and arms a low-level watch, which in turn re-arms the
 * parameter watch. Init starts the cycle and needs an actor implementing ICharacterAnimation.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class StepSound
	{
		PlayerSounds _sounds;
		Zenmetor.CharacterActor.AnimationBehaviour _animationBeh;

		public StepSound()
		{
		}

		private static int DO_STEP_PARAM_ID = Animator.StringToHash("do_step");

		public void Init(PlayerSounds sounds, Zenmetor.Actor.Actor actor)
		{
			_sounds = sounds;
			_animationBeh = (actor as Zenmetor.CharacterActor.ICharacterAnimation).animationBehaviour;
			WaitStartNewStep();
		}

		void PlayStepSound()
		{
			// With no sounds the cycle stops here, since no new watch is armed.
			if (_sounds == null)
				return;

			_sounds.Play (PlayerSounds.Sound.Step);
			_animationBeh.AddLowLevelParameterWatch(DO_STEP_PARAM_ID, WaitStartNewStep);
		}

		void WaitStartNewStep()
		{
			_animationBeh.AddParameterWatch(DO_STEP_PARAM_ID, PlayStepSound);
		}
	}
}

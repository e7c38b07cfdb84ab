/*
 * Plays occasional special idle animations on modelAnimator. About once a second, as gated by
 * _doRarely, it either checks whether the running idle has finished or picks a new one by weight
 * from those whose delayFromEnable has elapsed since OnEnable. A chosen idle starts after its
 * delayBeforeStart, when its integer parameter is set. It counts as finished once the animator's
 * idle_in_progress bool becomes false.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public class IdleAnimationModel : MonoBehaviour
	{
		[System.Serializable]
		public class IdleSettings{
			public string parameterName;
			public int parameterValue;
			public float weight;
			public float delayFromEnable;
			public float delayBeforeStart;
		}

		public Animator modelAnimator;
		public List<IdleSettings> specialIdles = new List<IdleSettings>();

		IdleSettings _currentSpecialIdle;
		float _timeFromEnable;
		float _timeToStart;
		DoRarely _doRarely;

		static int IDLE_PROGRESS_PARAMETER = Animator.StringToHash ("idle_in_progress");

		void Awake()
		{
			_doRarely = new DoRarely ();
			_doRarely.Reset ();
		}

		void OnEnable()
		{
			_timeFromEnable = 0.0f;
			Clear ();
		}

		void Update()
		{
			_timeFromEnable += Env.realTime.Delta;
			// While a start is pending, no new pick or finish check happens.
			if (_timeToStart > 0) {
				_timeToStart -= Env.realTime.Delta;
				if (_timeToStart <= 0)
					StartIdleAnimation ();
			}
			else if (_doRarely.DoEvery (1.0f)) {
				if (_currentSpecialIdle != null)
					CheckFinishIdle ();
				else
					TryGetNextIdle ();
			}
		}

		void TryGetNextIdle()
		{
			List<IdleSettings> availableAnimations = specialIdles.FindAll (s => s.delayFromEnable <= _timeFromEnable);
			if(availableAnimations.Count == 0)
			{
				_currentSpecialIdle = null;
				_timeToStart = 0.0f;
				return;
			}	

			float total_weight = 0;
			availableAnimations.ForEach (s => total_weight += s.weight);

			// Weighted pick: with weights 1 and 3 and a roll of 2.5, the roll is 1.5 after the
			// first and -1.5 after the second, so the second wins. If every weight is 0, the roll
			// is 0 and the first entry wins.
			float current_weight = Random.Range (0, total_weight);
			foreach(IdleSettings settings in availableAnimations)
			{
				current_weight -= settings.weight;
				if(current_weight <= 0)
				{
					_currentSpecialIdle = settings;
					_timeToStart = _currentSpecialIdle.delayBeforeStart;
					if (_timeToStart <= 0)
						StartIdleAnimation ();
					break;
				}
			}
		}


		void StartIdleAnimation()
		{
			if(_currentSpecialIdle != null)
				modelAnimator.SetInteger(_currentSpecialIdle.parameterName, _currentSpecialIdle.parameterValue);
		}

		void CheckFinishIdle()
		{
			if (!modelAnimator.GetBool (IDLE_PROGRESS_PARAMETER))
				Clear ();
		}

		public void Clear()
		{
			_currentSpecialIdle = null;
			_doRarely.Reset ();
			// CheckFinishIdle clears the idle only after the animator sets this back to false.
			modelAnimator.SetBool (IDLE_PROGRESS_PARAMETER, true);
		}
	}
}

/*
 * Drives the replay footer: a one-based step counter against the total, a slider position, the
 * clock time of the current step, and the VCR control sprites. Forward and Back light up a pair of
 * control sprites and arm a half-second timer, which Update ticks every frame. When the timer
 * fires it calls OnVcrControl with Pause, which resets every sprite to white and shows the play
 * button.
 */
using System;
using Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CktvFooter : MonoBehaviour
	{
		public GameObject header;
		public UISlider replayStepSlider;
		public LabelLocalization replayCurrentStep;
		public LabelLocalization replayTotalSteps;
		public LabelLocalization stepTime;
		public UISprite[] vcrControls;
		public GameObject playButton;
		public GameObject pauseButton;
		public Color activeColor;
		private readonly CktvUtil.EggTimer _timer = new CktvUtil.EggTimer();

		public void ShowOrHide(bool show)
		{
			header.gameObject.SetActive(show);
		}
	
		public void SetTotalSteps(int totalSteps)
		{
			replayTotalSteps.nonLocalizedText = "/ "+totalSteps;
		}

		public void SetSliderState(int currentStep, int totalSteps, bool updatePercent)
		{
			if (updatePercent)
				replayStepSlider.value = (float) currentStep / (totalSteps > 1 ? totalSteps - 1 : 1);
			
			// The shown step is one-based and never below 1, so a current step of -1 still
			// displays 1.
			replayCurrentStep.nonLocalizedText = (UnityEngine.Mathf.Max(currentStep + 1, 1)).ToString();
		}

		public void SetCurrentTime(DateTime currentTime)
		{
			// "hh" is the 12-hour hour, so 13:05:00 shows as 01:05:00.
			stepTime.nonLocalizedText = currentTime.ToString("hh:mm:ss");
		}

		private void Update()
		{
			_timer.Tick();
		}

		internal void OnVcrControl(CktvControls controlsField)
		{
			switch (controlsField)
			{
				case CktvControls.Play:
				case CktvControls.Pause:
					int i = 0;
					for (; i < vcrControls.Length; i++)
						vcrControls[i].color = Color.white;
					// Pause shows the play button and hides pause; Play does the reverse.
					playButton.SetActive(controlsField == CktvControls.Pause);
					pauseButton.SetActive(controlsField == CktvControls.Play);
					break;
				case CktvControls.Forward:
				case CktvControls.Back:
					// Forward lights sprites 0 and 1 and Back lights sprites 2 and 3, so the array
					// needs at least four entries.
					int index = controlsField == CktvControls.Forward ? 0 : 2;
					vcrControls[index].color = activeColor;
					vcrControls[index + 1].color = activeColor;
					// The timer is turned off, then armed again for 0.5 s with PauseControl as its
					// callback.
					_timer.TurnOff();
					_timer.Setup(.5f,PauseControl);
					break;
			}
		}

		private void PauseControl()
		{
			OnVcrControl(CktvControls.Pause);
		}
	}
}

/*
 * Animates fog over one hex cell through three states. Init shows a placeholder with the cell's
 * readable name, plays the fade-in and starts in Start. SetState moves between states by playing
 * fade-out or fade-in. The onFinish callbacks swap the placeholder and fog objects once a fade-out
 * ends. Init must run before SetState because it looks up both animations.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	public class CktvFog : MonoBehaviour
	{
		public enum FogState
		{
			/// <summary>
			/// Start means the placeholder is visible and the fog hidden.
			/// </summary>
			Start,
			Off,
			On
		}

		private const string FADE_IN = "FadeIn";
		private const string FADE_OUT = "FadeOut";
		
		public UIAnimationAutoPlay player;
		public GameObject fog;
		public GameObject placeholder;
		public LabelLocalization cellName;

		private FogState _fogState;
		private UIAnimation.UIAnimation _turnOn;
		private UIAnimation.UIAnimation _turnOff;
		
		public void Init(Coord coord)
		{
			cellName.nonLocalizedText = CellGuiUtils.ToReadableName(coord);
			_turnOn = player.collectedAnimations.Find(a=>a.id == FADE_IN);
			_turnOff = player.collectedAnimations.Find(a=>a.id == FADE_OUT);
			_fogState = FogState.Start;
			fog.SetActive(false);
			placeholder.SetActive(true);
			_turnOn.Play();
		}

		public void SetState(FogState state)
		{
			if (state == _fogState)
				return;
			
			switch (state)
			{
				case FogState.Start:
					// Start is only entered through Init; a request for it returns without
					// recording a new state.
					return;
				case FogState.Off:
					// Leaving Start, the fade-out ends by hiding the placeholder; leaving On, it
					// ends by hiding the fog.
					if (_fogState == FogState.Start)
						_turnOff.onFinish = OnDisablePlaseholder;
					else if (_fogState == FogState.On)
						_turnOff.onFinish = OnDisableFog;
					_turnOff.Play();
					break;
				case FogState.On:
					if (_fogState == FogState.Start)
					{
						// From Start, the placeholder fades out first, and the callback then shows
						// the fog and fades it in.
						_turnOff.onFinish = OnEnableFog;
						_turnOff.Play();
					}
					else if (_fogState == FogState.Off)
					{
						fog.SetActive(true);
						_turnOn.Play();
					}
					break;
			}
			// The new state is recorded at once, although the visual change finishes only when the
			// animation does.
			_fogState = state;
		}

		private void OnDisablePlaseholder()
		{
			// The callback is cleared so a later fade-out with no newly assigned callback does not
			// run it again.
			_turnOff.onFinish = null;
			placeholder.SetActive(false);
			fog.SetActive(false);
		}

		private void OnDisableFog()
		{
			fog.SetActive(false);
		}

		private void OnEnableFog()
		{
			_turnOff.onFinish = null;
			placeholder.SetActive(false);
			fog.SetActive(true);
			_turnOn.Play();
		}

	}
}

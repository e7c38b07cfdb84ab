/*
 * Drives the stealth detection slider and tints a set of widgets by progress thresholds, only in
 * missions whose objective is stealth sneaking. Elsewhere it disables itself on gameplay load.
 * Each progress message sets the slider value and picks the colour of the first step whose
 * threshold is at or above the progress. The bar is hidden while progress is zero or less, and
 * also at exactly float.Epsilon.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.HUD
{
	/// <summary>
	/// Displays current detection bar
	/// </summary>
	public class HUDPlayerDetectionBar : MonoBehaviour, 
		GameplayLoadedMessage.ISubscriber,
		MessageDetectionProgress.ISubscriber
	{
		public UISlider IndicationBar = null;
		
		public List<UIWidget> coloredWidgets;
		/// <summary>
		/// Thresholds are paired by index with colorsForSteps, which needs at least as many
		/// entries.
		/// </summary>
		public List<float> progressSteps;
		public List<Color> colorsForSteps;

		#region MonoBehaviour

		void Awake()
		{
			GameMessenger.Get<GameplayLoadedMessage>().Subscribe(this);
			GameMessenger.Get<MessageDetectionProgress>().Subscribe(this);
		}

		void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		#endregion

		#region GameplayLoadedMessage.ISubscriber
		
		public void OnGameplayLoaded()
		{
			ObjectiveStealthSneak objective = GameplayController.ObjectiveController.Objective as ObjectiveStealthSneak;
			if (objective == null)
			{
				gameObject.SetActive(false);
				return;
			}

			SetValue (0);
		}

		#endregion

		#region MessageDetectionProgress.ISubscriber

		public void OnDetectionProgress(float progress)
		{
			SetValue(progress);
		}

		private void SetValue(float progress)
		{
			IndicationBar.value = progress;
			Color c = Color.white;

			if (progressSteps.Count > 0)
			{
				for (int i = 0; i < progressSteps.Count; i++)
				{
					// Progress above every threshold keeps the last step's colour. For example,
					// with steps 0.3 and 0.7, progress 0.5 picks the second colour, and so does
					// 0.9.
					c = colorsForSteps[i];
					if(progress <= progressSteps[i])
					{
						c = colorsForSteps[i];
						break;
					}
				}
			}
			else
			{
				// With no steps, the slider value changes but the colours and the bar's active
				// state are left as they were.
				return;
			}

			foreach (UIWidget widget in coloredWidgets)
			{
				// Each widget keeps its own alpha and takes only the step's RGB.
				widget.color = new Color( c.r, c.g, c.b , widget.color.a);
			}

			IndicationBar.gameObject.SetActive(progress > 0 && !progress.Equals(float.Epsilon));
		}

		#endregion
	}
}

/*
 * Shows loading hint text received through LoadingHintMessage, subscribing in Awake and
 * unsubscribing in OnDestroy. A non-empty message sets the label and reveals the animated block.
 * An empty or null message schedules the block to be hidden 5 seconds later by Update.
 */
using System;
using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3 {
	public class LoadingHint: MonoBehaviour, LoadingHintMessage.ISubscriber {
		public UIAnimationAutoPlay animStarter;
		public LabelLocalization messageLabel;

		/// <summary>
		/// A value of -1 or lower means no hide is pending; any positive value is the real time
		/// since startup at which to hide.
		/// </summary>
		private float _timeForHideMessage = -1;
		// Use this for initialization
		void Awake () {
			GameMessenger.Get<LoadingHintMessage>().Subscribe(this);
			animStarter.gameObject.SetActive(false);
		}

		public void OnLoadingHint (string message) {
			if( string.IsNullOrEmpty(message) ) {
				// The block stays visible for 5 more seconds of real time, and any text already on
				// the label is kept.
				_timeForHideMessage = Env.realTime.SinceStartup+5;
				return;//no hint
			} else {
				_timeForHideMessage = -1;
				messageLabel.nonLocalizedText = message;
			}
			// The animation is played only when the block is first activated; a later hint while
			// the block is still visible only replaces the text.
			if(!animStarter.gameObject.activeSelf)
				animStarter.gameObject.SetActive(true);
			else 
				return;
			
			animStarter.Play();
		}

		void Update () {
			if( _timeForHideMessage > 0 && _timeForHideMessage < Env.realTime.SinceStartup ) {
				_timeForHideMessage = -1;
				animStarter.gameObject.SetActive(false);
			}
		}

		void OnDestroy() {
			GameMessenger.UnsubscribeFromAll(this);
		}
	}
}

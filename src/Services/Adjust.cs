/*
 * Configures the Adjust SDK from the environment result and forwards tutorial and purchase events
 * to it. Init must run before Purchase, since Init supplies the IAP event token; until then all
 * tokens are null.
 */
using Zenmetor;
using Zenmetor.Plugins.AStats;
using UnityEngine;

namespace Services
{
	public class Adjust : Service
	{
		private bool live;

		private string appToken;

		private string iapEventToken;

		private string tutorialEventToken;

		public void TutorialComplete()
		{
			Zenmetor.Plugins.AStats.Adjust.LogEvent("tutorial_complete");
		}

		public void Purchase(int price)
		{
			ZenmetorAdjust.TrackSuccessfulPurchase(price, iapEventToken);
		}

		public string Sandbox
		{
			get
			{
				// Reports "Yes" whenever live is false, which includes the time before Init has
				// run.
				return (!live) ? "Yes" : "No";
			}
		}

		public string AppToken
		{
			get
			{
				return appToken;
			}
		}

		public string IapToken
		{
			get
			{
				return iapEventToken;
			}
		}

		public string TutorialToken
		{
			get
			{
				return tutorialEventToken;
			}
		}

		public void Init(Services.DCPGetEnvironment.Result result)
		{
			live = result.environmentState.zenmetorAdjustLive;
			// Null tokens from the config become empty strings, and the inverse of live is passed
			// to ZenmetorAdjust.Init.
			appToken = ((result.environmentState.zenmetorAdjustAppToken == null) ? string.Empty : result.environmentState.zenmetorAdjustAppToken);
			iapEventToken = ((result.environmentState.zenmetorAdjustIapEventToken == null) ? string.Empty : result.environmentState.zenmetorAdjustIapEventToken);
			tutorialEventToken = ((result.environmentState.zenmetorAdjustTutorialEventToken == null) ? string.Empty : result.environmentState.zenmetorAdjustTutorialEventToken);
			ZenmetorAdjust.Init(appToken, !live);
		}
	}
}

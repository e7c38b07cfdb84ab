/*
 * Three ILoadingScreenStrategy variants choose which loading screen to show before loading begins.
 * The game strategy first removes any boot screen, then picks the tutorial or the gameplay screen
 * according to TutorialProps. The other two always show one fixed kind of screen.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3{
	public class LoadingScreenStrategyGame: ILoadingScreenStrategy{
		public void Show( System.Action onStartLoading ){
			// Show ignores calls while a screen exists, so the boot screen must be destroyed first
			// or the new screen and its callback would never appear.
			if( LoadingScreen.bootLoading ) {
				LoadingScreen.HideImmediately();
			}

			if (TutorialProps.ShouldShowSpecialLoadingScreen) {
				LoadingScreen.ShowTutorial(onStartLoading);
			} else {
				LoadingScreen.ShowGameplayLoading(onStartLoading);
			}
		}
	}

	public class LoadingScreenStrategySimple: ILoadingScreenStrategy{
		public void Show( System.Action onStartLoading ){
			LoadingScreen.ShowGameplayLoading(onStartLoading);
		}
	}	
	

	public class LoadingScreenStrategyTutorialAlways: ILoadingScreenStrategy{
		public void Show( System.Action onStartLoading ){
			LoadingScreen.ShowTutorial(onStartLoading);
		}
	}
}

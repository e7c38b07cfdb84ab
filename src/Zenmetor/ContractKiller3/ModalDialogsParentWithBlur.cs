/*
 * Extends the dialog stack so that after every Push and Pop the shadow is active only while
 * dialogs are open. It also sends a blur on or off message chosen from the active dialog's
 * background type.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class ModalDialogsParentWithBlur : ModalDialogsParent
	{
		public ModalDialog.BackgroundType DefaultBG;
	
		protected override void Push(ModalDialog dialog)
		{
			base.Push(dialog);
			UpdateBG();
		}
	
		protected override void Pop(ModalDialog dialog)
		{
			base.Pop(dialog);
			UpdateBG();
		}
	
		// This will show/hode shadows and set blur
		private void UpdateBG()
		{
			bool defaultBGIsBlur = DefaultBG == ModalDialog.BackgroundType.Blur;
			bool blurEnabled = false;
	
			if (AreAny)
			{
				// Blur is turned on only when post-processing quality is not None. Then a Default
				// dialog follows DefaultBG, a Blur dialog always blurs, and Shadow and Disabled
				// dialogs never do. With no dialogs open, blur is switched off.
				bool canUseBlur = Env.qualitySettings.Quality.currentQuality.postFX != GraphicsQuality.PostProcessQuality.None;
				
				if (canUseBlur)
				{
					switch (Active.BGType)
					{
						case ModalDialog.BackgroundType.Default:
							blurEnabled = defaultBGIsBlur;
							break;
						case ModalDialog.BackgroundType.Shadow:
							break;
						case ModalDialog.BackgroundType.Blur:
							blurEnabled = true;
							break;
						case ModalDialog.BackgroundType.Disabled:
							break;
						default:
							break;
					}
				}
			}
	
			Shadow.SetActive(AreAny);
			GameMessenger.Get<MessageToggleBlur>().Send(blurEnabled ? MessageToggleBlur.ToggleBlurMode.TOGGLE_BLUR_ON : MessageToggleBlur.ToggleBlurMode.TOGGLE_BLUR_OFF );
		}
	}
}

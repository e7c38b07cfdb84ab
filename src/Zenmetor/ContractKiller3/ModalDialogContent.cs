using UnityEngine;
using Zenmetor.UIAnimation;
using static Zenmetor.UIAnimation.Interpolators;

namespace Zenmetor.ContractKiller3
{
	public abstract class ModalDialogContent : MonoBehaviour
	{
		[HideInInspector]
		public ModalDialog Parent;
	
		public GameObject ScaleAnimationTarget;
	
		// Tells if the dialog is visible (visibility is controlled by its parent)
		public bool IsVisible()
		{
			// Requires Parent to be set, which CreateFrom always does.
			return Parent.gameObject.activeSelf;
		}
	
		public virtual void Init()
		{
			Singleton.Instance.AddDialog(Parent);
		}
	
		public virtual void Show()
		{
			Parent.Show();
		}
	
		public virtual void Hide()
		{
			Parent.Hide();
		}
	
		// Check if should use the default show scale animation
		public virtual bool IsScaleAnimationEnabled()
		{
			return true;
		}
	
		/// <summary>
		/// Both animations skip 3 frames; the alpha one removes itself when done, while the scale
		/// component stays so it can be reused on the next show.
		/// </summary>
		public virtual void PlayShowAnimations()
		{
			// Alpha animation
			UIAnimationAlphaPanel alphaAnim = NGUITools.AddMissingComponent<UIAnimationAlphaPanel>(gameObject);
			alphaAnim.Setup(0.0f, 1.0f, 0.0f, 0.3f, EasingType.Linear);
			alphaAnim.destroyOnFinish = true;
			alphaAnim.SetSkipFrame(3);
			alphaAnim.lod = 1;
			alphaAnim.Play();
	
			// Scale animation
			var target = ScaleAnimationTarget != null ? ScaleAnimationTarget : gameObject;
			if (target != null && IsScaleAnimationEnabled())
			{
				UIAnimationScaleAbsolute scaleAnim = NGUITools.AddMissingComponent<UIAnimationScaleAbsolute>(target);
				scaleAnim.Setup(0.01f, 1.0f, 0.0f, 0.3f, EasingType.CircularOut);
				scaleAnim.destroyOnFinish = false;
				scaleAnim.SetSkipFrame(3);
				scaleAnim.lod = 1;
				scaleAnim.Play(ShowScaleAnimationFinished);
			}
		}
	
		public virtual void ShowScaleAnimationFinished()
		{
			// nothing
		}
	
		// This will called before the dialog gameObject is destroyed
		public virtual void DestroyContent()
		{
			// Nothing
		}
	
		// This will destroy the dialog
		public void Destroy()
		{
			// With a parent the stack removal destroys content and wrapper a frame later; without
			// one, cleanup and destruction happen here at once.
			if (Parent != null)
			{
				Singleton singleton = Singleton.Instance;
				if (singleton != null)
					singleton.RemoveDialog(Parent);
			}
			else
			{
				DestroyContent();
				// In case the content didn't manage to destroy itself
				Destroy(gameObject);
			}
		}
	}

}

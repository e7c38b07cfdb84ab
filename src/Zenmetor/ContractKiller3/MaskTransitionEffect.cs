using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	// This class is responsible for performing transitions made with mask textures (grid, wipe, etc)
	// It works capturing a screenshot to show on the bottom layer and play the transition mask on top.
	public class MaskTransitionEffect : MonoBehaviour
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/MaskTransitionEffect";
	
		private const float GRID_SCALE = 0.5f;
	
		public UITexture overlayTexture; // Top layer with the screenshot captured.
		public UIAnimation.UIAnimationShaderMaskTransition overlayTextureAnimation; // Animation component that plays the transition mask on top of overlayTexture.
	
		private static MaskTransitionEffect _instance;
	
		private void Awake()
		{
			// Nothing
		}
	
		private static MaskTransitionEffect instance
		{
			get
			{
				// Created lazily on first use under the first UIRoot; a destroyed instance
				// compares equal to null in Unity, so it is rebuilt.
				if (_instance == null)
				{
					_instance = Utils.LoadAndInstantiate(RESOURCE_PATH).GetComponent<MaskTransitionEffect>();
					_instance.transform.parent = UIRoot.list[0].transform;
					_instance.transform.localScale = Vector3.one;
				}
	
				return _instance;
			}
		}
	
		// Performs a screenshot capture and assign it to overlayTexture
		// Always call this method before play the transition.
		public static void CaptureScreen(Action onFinish)
		{
			instance.CaptureScreenImpl(onFinish);
		}
	
		// Bring the transition effect mask on top
		public static void PlayTransition()
		{
			instance.PlayTransitionImpl();
		}
	
		private void CaptureScreenImpl(Action onFinish)
		{
			// The texture is only assigned inside OnFinish, so PlayTransition must wait for
			// onFinish or it shows the previous capture or nothing.
			CaptureScreenshotAction captureScreensthotAction = new CaptureScreenshotAction(null);
	
			captureScreensthotAction.OnFinish += act => {
				overlayTexture.mainTexture = captureScreensthotAction.success ? captureScreensthotAction.capturedScreenshot : null;
				LangUtils.InvokeEvent(onFinish);
			};
	
			captureScreensthotAction.Start();
		}
	
		private void PlayTransitionImpl()
		{
			gameObject.SetActive(true);
			// Horizontal tiling follows the screen aspect at half scale, e.g. a 16:9 aspect of
			// 1.78 gives about 3.56 tiles across and 2 down.
			overlayTextureAnimation.textureProjection = new Vector2(Utils.GetScreenAspect() / GRID_SCALE, 2);
			overlayTextureAnimation.skipFramesAfterStart = 4;
			// The captured texture is destroyed here, so every transition needs a fresh capture;
			// the handler clears itself so it runs once per Play.
			overlayTextureAnimation.onFinish = delegate {
				if (overlayTexture.mainTexture != null)
				{
					Destroy(overlayTexture.mainTexture);
					overlayTexture.mainTexture = null;
				}
	
				gameObject.SetActive(false);
				overlayTextureAnimation.onFinish = null;
			};
	
			overlayTextureAnimation.Play();
		}
	}
}

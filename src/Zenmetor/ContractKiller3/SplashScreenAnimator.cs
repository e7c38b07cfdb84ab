/*
 * Splash screen that loads its logo, two character textures and a background from Resources in
 * Awake, using the alternative logo when ChinaSpecific is set. Start pushes back the start delay
 * of every collected animation before playing them, waiting longer when the quality settings
 * remove marked objects from the level. OnDestroy unloads the four textures assigned in Awake.
 */
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class SplashScreenAnimator : MonoBehaviour
    {
		private const string LOGO_TEXTURE = "GUI/Menu/Textures/logo_CK3";
		private const string LOGO_TEXTURE_CH = "CK3CN_Loading/logo_CK3_CH";
		private const string LEFT_BODY_TEXTURE = "Loading/SplashTextures/pl_1";
		private const string RIGHT_BODY_TEXTURE = "Loading/SplashTextures/pl_2";
		private const string SPLASH_BG_TEXTURE = "Loading/SplashTextures/Splash_BG";

		/// <summary>
		/// Read in Awake, so it must already be set on the component, for example from the scene or
		/// prefab, before the object wakes.
		/// </summary>
		public bool ChinaSpecific = false;

        public UIAnimationAutoPlay Player;

        public UITexture Logo;

        public UITexture Left;

        public UITexture Right;

        public UITexture SplashBg;

        void Awake()
        {
			Logo.mainTexture = Resources.Load<Texture2D>( ChinaSpecific ? LOGO_TEXTURE_CH : LOGO_TEXTURE);
			Left.mainTexture = Resources.Load<Texture2D>( LEFT_BODY_TEXTURE );
			Right.mainTexture = Resources.Load<Texture2D>( RIGHT_BODY_TEXTURE );
			SplashBg.mainTexture = Resources.Load<Texture2D>( SPLASH_BG_TEXTURE );
        }

        void Start()
        {
			// Every animation is delayed by 0.5 seconds, or by 1.5 when the current quality
			// removes marked objects, since the increment adds 1.
			float timeModifier = 0.5f;

			// adjust to match load of the main assets package
			if( Env.qualitySettings != null && Env.qualitySettings.Quality.currentQuality.removeMarkedObjectsFromLevel ) {
				timeModifier++;
			}

			// The delays are added to the collected animations themselves, so a later Start on the
			// same animations would add to them again.
			foreach(Zenmetor.UIAnimation.UIAnimation anim in Player.collectedAnimations)
				anim.delayBeforeStart += timeModifier;

			Player.Play();
        }

        void OnDestroy()
        {
            // Each texture assigned in Awake is unloaded here, so these textures should not be
            // shared with other live objects.
            Resources.UnloadAsset(Logo.mainTexture);
            Resources.UnloadAsset(Left.mainTexture);
            Resources.UnloadAsset(Right.mainTexture);
            Resources.UnloadAsset(SplashBg.mainTexture);
        }
    }
}

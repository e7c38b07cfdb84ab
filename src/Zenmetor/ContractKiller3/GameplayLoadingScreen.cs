/*
 * Gameplay loading screen that picks its background texture and character model at random from
 * optional assets chosen by tag. Elite missions and missions with enemy specialists use the robot
 * tags, falling back to the usual tags when no robot assets are available. Start loads both
 * assets, places the character, refreshes the panel and plays the intro animations. Until those
 * animations stop, IsReadyToLoad returns false, which holds back the base class's pending
 * start-loading callback. Load completion is passed straight to the skip callback without waiting
 * for any input.
 */
using Zenmetor.UIAnimation;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using System;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class GameplayLoadingScreen : LoadingScreen
    {
        public QuadWidget Location;
        public Transform CharacterOffset;

        public UIAnimationAutoPlay Animations;
        public LabelLocalization Hint;

        public override void OnLoadComplete(Action onScreenSkipped)
        {
            // The skip callback runs at once, so this screen never holds the level back after
            // loading finishes.
            onScreenSkipped();
        }

        public override bool IsReadyToLoad()
        {
            // Returning false while the animations play makes the base Update keep the
            // start-loading callback pending until they finish.
            return !Animations.IsPlaying();
        }

        public override void OnNewLoadingHint(LoadingHintRef loadingHint)
        {
            Hint.nonLocalizedText = Strings.GetString(loadingHint.lid_hint);
        }

        protected override void Start()
        {
            Location.SetTexture(Utils.Load(GetBackAssetPath()) as Texture);
            GameObject character = Utils.LoadAndInstantiate(GetCharacterPath());
            Utils.PlaceUnder(character, CharacterOffset);
            // The panel is refreshed after the character is parented, so the newly placed widgets
            // are picked up.
            gameObject.GetComponentInChildren<UIPanel>().Refresh();

            // Rescan runs before Play, so the animation player also covers the animations of the
            // character just instantiated.
            Animations.Rescan();
            Animations.Play();
        }

        protected override void Update()
        {
            base.Update();
        }

        string GetBackAssetPath()
        {
            return GetAssetPathPath("RoboLoadingBack", "LoadingBack");
        }

        string GetCharacterPath()
        {
            return GetAssetPathPath("RoboLoadingCharacter", "LoadingCharacter");
        }

        private string GetAssetPathPath(string robotTag, string usualTag)
        {
            // A mission counts as robot when it is elite, or when its enemy-specialist list exists
            // and is non-empty.
            bool isRobotCharacter = PrototypeGame.Mission.IsElite || (PrototypeGame.Mission.GetEnemySpecialists() != null && PrototypeGame.Mission.GetEnemySpecialists().Count > 0);
            
            if (isRobotCharacter)
            {
                var robotTagAssets = Env.play.GetAvailableOptionalAssetsByTag(robotTag);
                // When the robot tag yields no assets, control falls through to the usual tag
                // instead of returning nothing.
                if(robotTagAssets.Count() > 0)
                {
                    OptionalAssetRef ret = robotTagAssets.GetRandom();
                    return ret.path;
                }
            }

            var usualCharacter = Env.play.GetAvailableOptionalAssetsByTag(usualTag).GetRandom();
            return usualCharacter.path;
        }
    }
}

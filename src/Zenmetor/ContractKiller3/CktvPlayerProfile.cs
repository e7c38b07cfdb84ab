/*
 * Drives one player's panel in a clan war replay, for either the attacker or the defender side.
 * SetState plays the named animation groups that bring a state in. ClearAll plays the matching
 * groups that take the current state out and returns the panel to WipeOut. FillMember loads a
 * member's name, skin icon, power, drone power and tier into the panel and switches it to Fill,
 * and the attacker panel's icon is mirrored at start.
 */
using Zenmetor.ContractKiller3.ClanWars;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Object=UnityEngine.Object;

namespace Zenmetor.ContractKiller3
{
    public class CktvPlayerProfile : MonoBehaviour
    {
        public enum PlayerRole
        {
            Attacker,
            Defender
        }

        public enum PlayerState
        {
            WipeOut,
            Fill,
            Defeat,
            Win
        }

        /// <summary>
        /// Values are indices into colorAnimations, which therefore needs at least two entries.
        /// </summary>
        public enum ColorAnim
        {
            ToWhite = 0,
            ToRed = 1
        };

        /// <summary>
        /// The state currently shown; ClearAll reads it to choose which animations reverse it.
        /// </summary>
        public PlayerState playerState;

        public LabelLocalization powerPointsLabel,
                                 dronePointsLabel;

        public PlayerRole role;
        public CktvStoreItemIcon profileIcon;
        public GameObject loadingProfileGo;

        public Zenmetor.UIAnimation.UIAnimationAutoPlay player;

        public LabelLocalization playerName;
        public UILabel powerPoints;
        public UILabel dronePoints;
        public UILabel tier;
        public GameObject droneIcon;

        public LabelLocalization playerDefeatName;
        public UILabel tierDefeatLabel;

        public Zenmetor.UIAnimation.UIAnimationColor[] colorAnimations;

        /// <summary>
        /// Filter names that select groups of animation records on the player animation.
        /// </summary>
        private const string FILTER_HERE = "Here";

        private const string FILTER_ICON_HERE = "IconHere";
        private const string FILTER_ICON_OUT = "IconOut";

        private const string FILTER_STATS_HERE = "StatsHere";
        private const string FILTER_STATS_OUT = "StatsOut";

        private const string FILTER_DEFEAT_HERE = "DefeatHere";
        private const string FILTER_DEFEAT_OUT = "DefeatOut";

        private const string FILTER_WIN_MOVE_IN = "WinMoveIn";
        private const string FILTER_WIN_OUT = "WinOut";

        /// <summary>
        /// Always ends in WipeOut. From WipeOut, it snaps every Here record and the red colour
        /// animation (index 1, ToRed) to their first frame. Fill and Defeat play the icon and info
        /// out, and Defeat also plays the fade back to white. Win is expected only for the
        /// attacker, so a defender in Win is logged as an error and nothing plays.
        /// </summary>
        public void ClearAll()
        {
            switch (playerState)
            {
                case PlayerState.WipeOut:
                    // do first state = 'here' in all
                    var recordsHere = player.GetAnimationsFiltered(FILTER_HERE);
                    for (var i = 0; i < recordsHere.Count; i++)
                    {
                        var record = recordsHere[i];
                        record.SetFirstFrame();
                    }
                    recordsHere.Clear();

                    colorAnimations[1].SetFirstFrame();
                    break;
                case PlayerState.Fill:
                    //out
                    player.PlayAnimationsFiltered(FILTER_ICON_OUT);
                    player.PlayAnimationsFiltered(FILTER_STATS_OUT);
                    break;
                case PlayerState.Defeat:
                    // out
                    player.PlayAnimationsFiltered(FILTER_ICON_OUT);
                    player.PlayAnimationsFiltered(FILTER_DEFEAT_OUT);
                    colorAnimations[(int)ColorAnim.ToWhite].Play();
                    break;

                case PlayerState.Win:
                    //out
                    if (role == PlayerRole.Defender)
                        CktvLogger.Instance.Error("{0} to state {1}", role, playerState);
                    else
                        player.PlayAnimationsFiltered(FILTER_WIN_OUT);
                    break;
            }

            playerState = PlayerState.WipeOut;
        }

        /// <summary>
        /// Plays only the in-animations for the new state and does not reverse the old one;
        /// ClearAll does that. For Defeat, the stats leave, the defeat block enters and the colour
        /// turns red; for Win, the win block enters and the stats leave.
        /// </summary>
        public void SetState(PlayerState state)
        {
            switch (state)
            {
                case PlayerState.WipeOut:
                    // do nothing, all in 1st frame...
                    break;
                case PlayerState.Fill:
                    // move in icon + info
                    player.PlayAnimationsFiltered(FILTER_ICON_HERE);
                    player.PlayAnimationsFiltered(FILTER_STATS_HERE);
                    break;
                case PlayerState.Defeat:
                    // move out
                    player.PlayAnimationsFiltered(FILTER_STATS_OUT);
                    // defeat
                    player.PlayAnimationsFiltered(FILTER_DEFEAT_HERE);
                    colorAnimations[(int)ColorAnim.ToRed].Play();
                    break;

                case PlayerState.Win:
                    player.PlayAnimationsFiltered(FILTER_WIN_MOVE_IN);
                    player.PlayAnimationsFiltered(FILTER_STATS_OUT);
                    break;
            }

            playerState = state;
        }

        /// <summary>
        /// A null member leaves the panel untouched. The defeat labels copy the main name and tier
        /// so both views match.
        /// </summary>
        public void FillMember(CktvReplayMemberState state)
        {
            if (state == null)
                return;

            SetState(PlayerState.Fill);
            playerName.nonLocalizedText = Utils.GetLimitedName(state.nickName);
            playerDefeatName.nonLocalizedText = playerName.nonLocalizedText;

            InitProfileIcon(state.skinId);

            powerPoints.text = UIUtil.ToShortString(state.power);
            dronePoints.text = UIUtil.ToShortString(state.dronePower);
            // The drone icon shows only for a positive drone power; for example, 0 hides it.
            droneIcon.SetActive((state.dronePower>0L));

            // Tier is shown with one decimal; for example, 2 becomes "2.0".
            tier.text = state.tier.ToString("F1");
            tierDefeatLabel.text = tier.text;
        }

        /// <summary>
        /// Attacker panels flip the icon and the loading marker horizontally by negating the x
        /// scale, for example from 1 to -1.
        /// </summary>
        void Start()
        {
            if (role == PlayerRole.Attacker)
            {
                var scale = profileIcon.transform.localScale;
                scale.x *= -1f;
                profileIcon.transform.localScale = scale;

                scale = loadingProfileGo.transform.localScale;
                scale.x *= -1f;
                loadingProfileGo.transform.localScale = scale;
            }

            var recordsHere = player.GetAnimationsFiltered(FILTER_HERE);
            recordsHere.Clear();
        }

        /// <summary>
        /// An empty skin id falls back to the equipped body skin from the current game state
        /// inventory. If no skin asset is found, the icon is initialised with a null prefab and
        /// pack.
        /// </summary>
        private void InitProfileIcon(string skinId)
        {
            if (string.IsNullOrEmpty(skinId))
                skinId = Env.play.rules.gameState.Inventory.GetEquippedBodySkin();

            var bodySkinAsset = Env.play.reference.Get<PlayerBodySkinRef>(skinId);
            var profileIconPrefab = bodySkinAsset == null ? null : bodySkinAsset.profileIconPrefab;
            string profilePack = bodySkinAsset == null ? null : bodySkinAsset.profile_pack_id;
            profileIcon.Init(profileIconPrefab, profilePack);
        }

    }
}

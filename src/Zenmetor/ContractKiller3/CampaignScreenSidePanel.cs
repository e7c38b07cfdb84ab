/*
 * Base class for campaign-screen side panels that slide in from the right while fading in, then
 * slide out, fade and remove themselves. Awake computes the on-screen and off-screen positions
 * from GetSize and adds the move and alpha animation components, so Show, Hide and IsAnimating
 * rely on Awake having run and on GetSize being valid that early. Create attaches a loaded panel
 * to its parent screen, Init stores the mission, and Hide also unlocks the bottom board's play
 * button.
 */
using UnityEngine;
using Zenmetor.UIAnimation;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public abstract class CampaignScreenSidePanel : UIElement
    {
        public GameObject debugPanel;
        public LabelLocalization debugMissionInfo;
        

        protected PVECampaignScreen _campaignScreen;
        protected MissionRef _mission;
        private UIAnimationAlphaPanel _animationAlpha;
        private UIAnimationMoveAbsolute _animationMove;
        private Vector3 _localPos;
        private Vector3 _offScreenPos;
        private bool _firstShow = true;


        public abstract Vector2 GetSize();

        /// <summary>
        /// Loads the panel from the resource path. With a null parent the panel is returned
        /// unattached and _campaignScreen stays null.
        /// </summary>
        protected static CampaignScreenSidePanel Create(PVECampaignScreen parentScreen, string path)
        {
            var panel = UIElement.Create<CampaignScreenSidePanel>(path);
            if (parentScreen != null)
            {
                parentScreen.AttachElement(panel);
                // Setting transform.parent keeps the world scale, so the local scale is reset to
                // one to keep the prefab's own size under the screen.
                panel.transform.parent = parentScreen.transform;
                panel.transform.localScale = Vector3.one;
                panel._campaignScreen = parentScreen;
            }
            return panel;
        }
        
        public virtual void Init(MissionRef mission, bool cheat)
        {
            _mission = mission;
            DrawMissionInfo();
        }

        /// <summary>
        /// Both animations start after the same delay, with the fade lasting 0.3 s and the move 0.5
        /// s. On the first show each one skips two frames before starting.
        /// </summary>
        public void Show(float delay)
        {
            _animationMove.Setup(_offScreenPos, 
                                    _localPos,
                                    delay,
                                    0.5f,
                                    Interpolators.EasingType.CircularOut)
                    .SetSkipFrame(_firstShow ? 2 : 0)
                    .ForcePlay();
            _animationAlpha.Setup(0,
                                    1,
                                    delay,
                                    0.3f,
                                    Interpolators.EasingType.Linear)
                    .SetSkipFrame(_firstShow ? 2 : 0)
                    .ForcePlay();
            _firstShow = false;
        }

        public void Hide()
        {
            // Starts from the current position and alpha rather than the on-screen values, so
            // hiding partway through a show reverses smoothly.
            _animationMove.Setup(base.transform.localPosition, 
                                    _offScreenPos,
                                    0,
                                    0.5f,
                                    Interpolators.EasingType.CircularOut)
                        .ForcePlay(delegate() 
                        {
                            // The pooled panel's next show replays this move: it must not remove it again.
                            _animationMove.SetOnFinish(null);
                            Remove();
                        });
            _animationAlpha.Setup(_animationAlpha.panel.alpha,
                                    0,
                                    0,
                                    0.3f,
                                    Interpolators.EasingType.Linear)
                        .ForcePlay();
            ScreensManager.Instance.BottomBoard.SetPlayButtonLock(false);
        }

        /// <summary>
        /// Only the move is checked. With equal delays, the shorter alpha fade has already finished
        /// by the time the move ends.
        /// </summary>
        public bool IsAnimating()
        {
            return _animationMove.isPlaying;
        }
        
        public virtual void OnPlayButton() {}

        protected virtual void Awake() 
        {
            _localPos = GetLocalPosForPanel();
            _offScreenPos = GetOffsetScreenPosForPanel(_localPos.x);

            _animationAlpha = base.gameObject.AddComponent<UIAnimationAlphaPanel>();
            _animationMove = base.gameObject.AddComponent<UIAnimationMoveAbsolute>();
        }

        /// <summary>
        /// Example: with Utils.GetWidth() of 1280 and a panel width of 400, x is 640 - 200 = 440.
        /// </summary>
        protected virtual Vector3 GetLocalPosForPanel()
        {
            var pos = new Vector3(Utils.GetWidth() / 2 - GetSize().x / 2, 0, 0);

            return pos;
        }

        /// <summary>
        /// Shifts the position right by one panel width, so 440 with a width of 400 gives 840.
        /// </summary>
        protected virtual Vector3 GetOffsetScreenPosForPanel(float initXPos)
        {
            var pos = new Vector3(initXPos + GetSize().x, 0, 0);

            return pos;
        }

        void DrawMissionInfo()
        {
            if (debugPanel != null)
            {
                debugPanel.SetActive(false);
            }
        }
    }
}

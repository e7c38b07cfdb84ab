using UnityEngine;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
    /// <summary>
    /// Used by enemy attackers to show which bridges attacker has crossed.
    /// It has a frame object, and list of bridges connected to some directiond.
    /// You can use it to show only one bridge, that bridge is active.
    /// </summary>
    public class BridgesVisualController : UIElement
    {
        /// <summary>
        /// List of bridges connected to some directiond.
        /// </summary>
        public GameObject[] bridges = new GameObject[0];

        private int _lastActiveBridge = -1;
        private bool _areBridgesSuppressed;

        /// <summary>
        /// All bridges start inactive; SetBridge later activates at most one.
        /// </summary>
        private void Awake()
        {
            for(int i = 0; i < bridges.Length; ++i)
            {
                bridges[i].SetActive(false);
            }
        }
        
        /// <summary>
        /// Activates background frame
        /// </summary>
        /// <param name="enabled">Should be activated?</param>
        public void SetFrame(bool enabled)
        {
            gameObject.SetActive(enabled);
        }

        /// <summary>
        /// Activates bridge, and disables all others.
        /// </summary>
        /// <param name="activeBridge">Which bridge shouls be activated, -1 - none.</param>
        public void SetBridge(int activeBridge = -1)
        {
            // The bridge is remembered even while suppressed so that RestoreBridges can reapply
            // it.
            _lastActiveBridge = activeBridge;
            if(_areBridgesSuppressed)
            {
                return;
            }

            for(int i = 0; i < bridges.Length; ++i)
            {
                bridges[i].SetActive(i == activeBridge);
            }
        }

        /// <summary>
        ///     Suppress bridges (temporary hide them). <see cref="RestoreBridges()"/>
        /// </summary>
        public void SuppressBridges()
        {
            if(_areBridgesSuppressed)
            {
                return;
            }

            for(int i = 0; i < bridges.Length; ++i)
            {
                bridges[i].SetActive(false);
            }

            _areBridgesSuppressed = true;
        }

        /// <summary>
        ///     Restore suppressed bridges. <see cref="SuppressBridges()"/>
        /// </summary>
        public void RestoreBridges()
        {
            if(!_areBridgesSuppressed)
            {
                return;
            }

            // The flag is cleared first, so SetBridge reapplies the remembered bridge.
            _areBridgesSuppressed = false;

            SetBridge(_lastActiveBridge);
        }
    }
}

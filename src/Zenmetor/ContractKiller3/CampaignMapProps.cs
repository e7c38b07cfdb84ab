/*
 * Sizes a map prefab carries for CampaignMap to scale its image, background and collider.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class CampaignMapProps : MonoBehaviour
    {
        public Vector2 ForegroundSize;
        public Vector2 BackgroundSize;
        public Vector2 ColliderSize;
    }
}

/*
 * Turns a HUD indicator toward the source of a projectile that hit the player. On each hit message
 * the source is mapped into HUD-camera space, the element is rotated about Z to face that
 * direction, and its visibility goes to Visible and then straight to Disappearing.
 */
using UnityEngine;
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3.HUD
{
    public class HitDirection : MonoBehaviour, Message.ISubscriber, MessagePlayerHitByProjectile.ISubscriber
    {
        private HUDElementVisibility _visibility;
        private Camera _hudCamera;

        public void OnPlayerHittedByProjectile(Vector3 sourcePos)
        {
            float depth;
            bool isZPositive;
            Vector3 hudSourcePos = Utils.TransformCoordFromMainCameraSpace(_hudCamera, sourcePos, out depth, out isZPositive);
            transform.rotation = Quaternion.Euler(0, 0, GetAngleFromDir(hudSourcePos) * Mathf.Rad2Deg);

            _visibility.SetStatus(HUDElementVisibility.VisibilityStatus.Visible);
            _visibility.SetStatus(HUDElementVisibility.VisibilityStatus.Disappearing);
        }

        private void Awake()
        {
            _visibility = GetComponentInChildren<HUDElementVisibility>();
            _hudCamera = Utils.FindHUDCamera();
            
            GameMessenger.Get<MessagePlayerHitByProjectile>().Subscribe(this);
        }

        private void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        /// <summary>
        /// Returns the angle in radians: atan(y/x) covers vectors with positive x, and adding PI
        /// handles negative x, e.g. (-1, 1) gives -PI/4 + PI = 3PI/4. When x is zero the result is
        /// 0, even for vectors pointing straight up or down.
        /// </summary>
        private float GetAngleFromDir(Vector2 dir)
        {
            float angle = 0;
            if (dir.x != 0)
            {
                angle = Mathf.Atan(dir.y / dir.x);
                if (dir.x < 0)
                {
                    angle = angle + Mathf.PI;    
                }
            }
            return angle;
        }
    }
}

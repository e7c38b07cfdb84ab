/*
 * Positions and styles an arrow sprite that joins two tree nodes. Callers pass the two node
 * positions and a gap. The arrow is centered between them, rotated to point from the first to the
 * second, and stretched to their distance. SetState then switches between the normal and locked
 * sprites and shows or hides the lock icon.
 */
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class TreeArrow : MonoBehaviour
    {
        public int AdditionalWidth;
        public UISprite Sprite;
        public UISprite LockedSprite;
        public GameObject LockIcon;

        public void SetPosition(Vector2 p1, Vector2 p2, int gap)
        {
            Vector3 midPoint = (p1 + p2) / 2;
            // Vector2.Angle is unsigned (0 to 180), so the sign comes from the y difference; going
            // from (0,0) to (1,-1) gives -45 degrees.
            float angle = Vector2.Angle(Vector2.right, p2 - p1);
            if (p2.y < p1.y)
            {
                angle = -angle;
            }
            // Example: points 100 apart with gap 20 and AdditionalWidth 4 give a width of 84.
            int width = Mathf.FloorToInt(Vector2.Distance(p1, p2)) - gap + AdditionalWidth;
            SetPosition(midPoint, angle, width);
        }

        public void SetPosition(Vector3 pos, float angle, int width)
        {
            transform.localPosition = pos;
            transform.localRotation = Quaternion.Euler(0, 0, angle);
            int oldWidth = Sprite.width;
            Sprite.width = width;
            if (LockedSprite != null)
            {
                // The locked sprite keeps its width offset from the main sprite; if it was 6 wider
                // before the resize, it stays 6 wider after it.
                int lockedDiff = LockedSprite.width - oldWidth;
                LockedSprite.width = width + lockedDiff;
            }
        }

        public void SetState(TreeNodePlateState state)
        {
            switch (state)
            {
                case TreeNodePlateState.LOCKED:
                    SetLocked(true);
                    SetLockIcon(true);
                    break;
                case TreeNodePlateState.AVAILABLE:
                    // Available arrows still use the locked sprite but without the lock icon; only
                    // earned arrows show the normal sprite.
                    SetLocked(true);
                    SetLockIcon(false);
                    break;
                case TreeNodePlateState.EARNED:
                    SetLocked(false);
                    SetLockIcon(false);
                    break;
            }
        }

        private void SetLocked(bool locked)
        {
            // Without a locked sprite, the main sprite stays visible in every state.
            if (LockedSprite != null)
            {
                Sprite.gameObject.SetActive(!locked);
                LockedSprite.gameObject.SetActive(locked);
            }
        }

        private void SetLockIcon(bool locked)
        {
            if (LockIcon != null)
            {
                LockIcon.SetActive(locked);

                if (locked)
                {
                    // Resets the icon's world rotation so it stays upright while the arrow itself
                    // is rotated.
                    LockIcon.transform.rotation = Quaternion.identity;
                }
            }
        }
    }
}

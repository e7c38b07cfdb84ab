/*
 * Creates one arrow sprite from a prefab under each child of ArrowsPositions, then shows, hides or
 * highlights those arrows. Select matches an arrow by the name of its parent position and animates
 * the match to 0.9 scale and every other arrow to 0.3. In the editor, a yellow triangle gizmo
 * marks each position. _arrows is built only in Awake, so Select and ToggleArrows depend on Awake
 * having run.
 */
using System.Collections.Generic;
using Zenmetor.UIAnimation;
using UnityEngine;


namespace Zenmetor.ContractKiller3 {
    public class UpgradesIcon : MonoBehaviour {
        private const string ARROW_RESOURCE_PATH = "GUI/Menu/Prefabs/ParameterArrow";
        private const float GIZMO_LINE_LENGTH = 0.14f;

        public Transform ArrowsPositions = null;
        public Vector3 Scale = Vector3.one;
        public Vector3 Offset = Vector3.zero;
        /// <summary>
        /// Distance the gizmo triangle's tip is moved away from the position, along the direction
        /// rotated by the position's z angle.
        /// </summary>
        public float FROM_ORIGIN = .01f;

        public void Select(string name) {
            foreach (UISprite arrow in _arrows) {
                // Arrows sit directly under their position transforms, so the parent name
                // identifies them. If no position has this name, every arrow shrinks to 0.3.
                SetSelection(arrow, arrow.transform.parent.name == name);
            }
        }
        public void ToggleArrows(bool enabled) {
            _arrows.ForEach(s => s.gameObject.SetActive(enabled));
        }
        /// <summary>
        /// Overwrites the local scale and position with the inspector values, whatever the parent
        /// layout had set.
        /// </summary>
        public void CorrectTransform() {
            transform.localScale = Scale;
            transform.localPosition = Offset;
        }
        #region private

        private List<UISprite> _arrows;
        private int _unselectedArrowWidth;
        private int _unselectedArrowHeight;
        private float _unselectedArrowAlpha;

        /// <summary>
        /// If ArrowsPositions is null the list stays empty, and Select and ToggleArrows then do
        /// nothing.
        /// </summary>
        private void Awake() {
            _arrows = new List<UISprite>(8);
            var prefabArrow = Utils.Load(ARROW_RESOURCE_PATH);

            if (ArrowsPositions != null) {
                foreach (Transform position in ArrowsPositions) {
                    var newArrow = Utils.Instantiate(prefabArrow);
                    Utils.PlaceUnder(newArrow, position);

                    _arrows.Add(newArrow.GetComponent<UISprite>());
                }    
            }
        }

        private void OnDrawGizmos() {
            Gizmos.color = Color.yellow;
            if (ArrowsPositions != null) {
                foreach (Transform position in ArrowsPositions) {
                    DrawGizmoArrow(position.position, position.localRotation.eulerAngles.z);
                }    
            }
        }

        private void SetSelection(UISprite arrow, bool selected) {
            // AddMissingComponent reuses an existing scale animation on the arrow, so repeated
            // selections restart one animation instead of stacking them. The animation runs from
            // the current x scale to the target over 0.5 s with no delay.
            NGUITools.AddMissingComponent<UIAnimationScaleAbsolute>(arrow.gameObject).Setup(arrow.transform.localScale.x, selected ? .9f : .3f, .0f, .5f, Interpolators.EasingType.CircularOut).ForcePlay();
        }

        /// <summary>
        /// angle is the position's local z rotation in degrees. At 0 the tip lies 0.01 below the
        /// origin. The corners lie 0.14 further away at ±30°, about (±0.07, −0.121) from the tip,
        /// giving a triangle that points at the origin.
        /// </summary>
        private void DrawGizmoArrow(Vector3 origin, float angle) {
            Vector3 from = origin;
            from.x += FROM_ORIGIN * Mathf.Sin(angle * Mathf.Deg2Rad);
            from.y -= FROM_ORIGIN * Mathf.Cos(angle * Mathf.Deg2Rad);

            var pos1 = from;
            pos1.x += GIZMO_LINE_LENGTH * Mathf.Sin((angle + 30) * Mathf.Deg2Rad);
            pos1.y -= GIZMO_LINE_LENGTH * Mathf.Cos((angle + 30) * Mathf.Deg2Rad);

            var pos2 = from;
            pos2.x += GIZMO_LINE_LENGTH * Mathf.Sin((angle - 30) * Mathf.Deg2Rad);
            pos2.y -= GIZMO_LINE_LENGTH * Mathf.Cos((angle - 30) * Mathf.Deg2Rad);

            Gizmos.DrawLine(pos1, from);
            Gizmos.DrawLine(pos2, from);
            Gizmos.DrawLine(pos1, pos2);
        }

        #endregion
    }
}

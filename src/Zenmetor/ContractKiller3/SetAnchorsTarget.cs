/*
 * Points the anchors of an NGUI rect at a target transform, either an assigned one or the parent,
 * for all four sides or only one axis. The anchors are applied on enable and on start, then again
 * on each of the next ten frames. They are also reapplied whenever either property is set to a new
 * value.
 */
using System.Collections;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(UIRect))]
    public class SetAnchorsTarget : MonoBehaviour
    {
        public enum AnchorsSet
        {
            ALL = 0,
            HORIZONTAL = 1,
            VERTICAL = 2
        }

        /// <summary>
        /// When true, the getter always returns the current parent and ignores _anchorsTarget.
        /// </summary>
        public bool setTargetToParent = false;
        [SerializeField]
        private Transform _anchorsTarget;
        [SerializeField]
        private AnchorsSet _anchorsSet = AnchorsSet.ALL;

        private UIRect _rect;
        private Transform _tr;

        public AnchorsSet anchorsSet
        {
            get { return _anchorsSet; }
            set
            {
                if (_anchorsSet == value) return;
                _anchorsSet = value;
                UpdateAnchors();
            }
        }
        public Transform anchorsTarget
        {
            get { return setTargetToParent ? _tr.parent : _anchorsTarget; }
            set
            {
                // Stores the value even when setTargetToParent is true; there it has no effect
                // until the flag is cleared.
                if (_anchorsTarget == value) return;
                _anchorsTarget = value;
                UpdateAnchors();
            }
        }

        void Awake()
        {
            _rect = GetComponent<UIRect>();
            _tr = transform;
        }

        void OnEnable()
        {
            InitiateUpdateAnchors();
        }

        void Start()
        {
            InitiateUpdateAnchors();
        }

        /// <summary>
        /// Applies at once and then once per frame for ten more frames, eleven times in all, so
        /// targets that move during the first frames are still followed.
        /// </summary>
        IEnumerator UpdateAnchorsCoroutine()
        {
            UpdateAnchors();
            for (int i = 0; i < 10; i++)
            {
                yield return null;
                UpdateAnchors();
            }
        }

        private void InitiateUpdateAnchors()
        {
            StopCoroutine("UpdateAnchorsCoroutine");
            StartCoroutine(UpdateAnchorsCoroutine());
        }

        void UpdateAnchors()
        {
            // HORIZONTAL sets only the left and right anchors, VERTICAL only top and bottom, and
            // ALL sets all four; sides not selected keep their current target.
            if (anchorsSet == AnchorsSet.ALL || anchorsSet == AnchorsSet.HORIZONTAL)
            {
                _rect.leftAnchor.target = anchorsTarget;
                _rect.rightAnchor.target = anchorsTarget;
            }
            if (anchorsSet == AnchorsSet.ALL || anchorsSet == AnchorsSet.VERTICAL)
            {
                _rect.topAnchor.target = anchorsTarget;
                _rect.bottomAnchor.target = anchorsTarget;
            }
            // Runs the anchor update and then resets the anchors so the new targets take effect.
            _rect.UpdateAnchors();
            _rect.ResetAnchors();
        }
    }
}

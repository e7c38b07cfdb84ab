/*
 * Locks a button by disabling its collider and showing the Locked object, and reports locked from
 * the collider's state.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class LockableButton : MonoBehaviour
    {
        public GameObject Locked;

        private Collider _collider;

        private void Awake()
        {
            _collider = this.GetComponent<Collider>();
            SetLocked(false);
        }

        public void SetLocked(bool locked)
        {
            // Without a collider nothing changes, not even the Locked object, and IsLocked stays
            // false.
            if (_collider != null)
            {
                _collider.enabled = !locked;
                Locked.gameObject.SetActive(locked);
            }
        }

        public bool IsLocked()
        {
            return _collider != null && !_collider.enabled;
        }
    }
}

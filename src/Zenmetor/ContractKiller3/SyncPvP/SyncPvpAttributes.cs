/*
 * Turns inspector-edited group entries into a lookup, in Awake, from each group object's name to
 * the names of its opposed groups. Lookups go by object name, not by reference.
 */
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SyncPvP
{
    [System.Serializable]
    public class SyncPvpGroup
    {
        public GameObject group;
        public GameObject[] opposedGroups;
    }

    public class SyncPvpGroups : MonoBehaviour
    {
        public SyncPvpGroup[] groups;

        private readonly System.Collections.Generic.Dictionary<string, string[]> _groupToOpposedGroups = new System.Collections.Generic.Dictionary<string, string[]>();

        public System.Collections.Generic.Dictionary<string, string[]> groupToOpposedGroups
        {
            get
            {
                return _groupToOpposedGroups;
            }
        }

        // ReSharper disable once UnusedMember.Local
        private void Awake()
        {
            foreach (var groupInfo in groups)
            {
                // Dictionary.Add throws if two group objects share a name, so group names must be
                // unique.
                _groupToOpposedGroups.Add(groupInfo.group.name, groupInfo.opposedGroups.Select(item => item.name).ToArray());
            }
        }
    }
}

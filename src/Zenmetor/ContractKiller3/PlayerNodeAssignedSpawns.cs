/*
 * Component holding an inspector-set list of enemy spawn nodes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class PlayerNodeAssignedSpawns : MonoBehaviour {
        public System.Collections.Generic.List<EnemySpawnNode> SpawnNodes;
    }
}

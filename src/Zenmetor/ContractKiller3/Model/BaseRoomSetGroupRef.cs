using System;
using System.Collections.Generic;
using Zenmetor.StringInterning;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Model {
    /// <summary>
    /// Group of base room sets that opens only after the listed upgrades are done.
    /// </summary>
    [Serializable]
    public class BaseRoomSetGroupRef : EntityRef {
        public int level;

        /// <summary>
        /// BaseRoomSetRef додає свій groupId в upgradesPerformed() після завершення, що відкриває необхідні BaseRoomSetGroupRef
        /// Також цей список пошукається в КОЖНОМУ прогресі на апгрейд в кожен з бейсів
        /// </summary>
        public List<InternedString> upgrades_required;

        public override void CacheReference(IReference reference) {
            base.CacheReference(reference);

            // A row with no upgrades list gets an empty one, so callers can enumerate it without a
            // null check.
            if (upgrades_required == null) {
                upgrades_required = new List<InternedString>(0);
            }
        }

        public IEnumerable<InternedString> GetRequiredUpgrades() {
            return upgrades_required;
        }

        private void CheckUpgrades(IReference reference) {
            for (int i = 0; i < upgrades_required.Count; i++) {
            }
        }
    }
}

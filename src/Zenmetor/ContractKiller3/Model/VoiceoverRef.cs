/*
 * Turns a voice's list of acknowledgement ids into a lookup by placement once the reference is
 * cached.
 */
using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// A voice: its acknowledgements (ack_ids), one for each placement.
    /// </summary>
    public class VoiceoverRef : EntityRef
    {
        public List<InternedString> ack_ids = new List<InternedString>(0);

        public Dictionary<VoiceoverPlacementType, VoiceoverAckRef> acksMap = new Dictionary<VoiceoverPlacementType, VoiceoverAckRef>();

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
            // A new map is made on each call, so no entries from an earlier caching survive.
            acksMap = new Dictionary<VoiceoverPlacementType, VoiceoverAckRef>();
            foreach (var ackId in ack_ids)
            {
                var ack = iReference.Get<VoiceoverAckRef>(ackId);
                // This assigns through the indexer rather than calling Add: when two acks share a
                // placement, the later one in ack_ids replaces the earlier one and nothing throws.
                acksMap[ack.placement] = ack;
            }
        }
    }
}

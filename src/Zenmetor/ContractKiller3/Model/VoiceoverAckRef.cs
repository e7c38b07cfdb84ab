using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Sounds said at one placement, with the chance to say one and the pause after it.
    /// </summary>
    public class VoiceoverAckRef : EntityRef
    {
        public VoiceoverPlacementType placement;
        public List<string> soundIds = new List<string>(0);
        public float probability;
        public float systemTimeout;
    }
}

using System.Collections.Generic;

namespace Zenmetor.ABTesting{
    /// <summary>
    /// groupId is set by the constructor; because the setter is private, outside code cannot change
    /// it afterwards. VariantId names the variant the device was put in, and Data holds what the
    /// variant gives by name (such as the reference config's address).
    /// </summary>
    public class ABTestingResolution {
        public int groupId{ get; private set; }
        public string VariantId{ get; private set; }
        public Dictionary<string, string> Data{ get; private set; }
        public ABTestingResolution(int groupId) {
            this.groupId = groupId;
        }
        public ABTestingResolution(int groupId, string variantId, Dictionary<string, string> data) : this(groupId) {
            VariantId = variantId;
            Data = data;
        }
    }
}

/*
 * Optional asset given by path and tag, tied to a pack and optionally to an equipped skin.
 */
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    public class OptionalAssetRef : EntityRef, IPackRef
    {
        public InternedString pack_id { get; set; }
        public string path;
        public string tag;        
        public string for_equipped_skin;
    }
}

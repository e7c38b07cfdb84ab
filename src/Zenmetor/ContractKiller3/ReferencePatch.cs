/*
 * Holds patched values keyed first by entity id and then by property name, with the values stored
 * untyped.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3
{
    public class ReferencePatch
    {
        public Dictionary<InternedString, Dictionary<string, object>> content =
             new Dictionary<InternedString, Dictionary<string, object>>();
    }
}

/*
 * Wraps a UnitNodesSet and reads start ID, finish ID and set type from its underscore-separated
 * name.
 */
using System;
using Zenmetor.ContractKiller3.AI.Humanoid;

namespace Zenmetor.ContractKiller3
{
    public class NodeSetsGroup
    {
        public enum SetType
        {
            usual,
            boss
        }

        public UnitNodesSet nodeSet;
        public string startID;
        public string finishID;

        public SetType setType;

        public NodeSetsGroup(UnitNodesSet set)
        {
            var name = set.name;
            // Example: a name a_b_12_30_x_boss gives start "12", finish "30" and type boss; four
            // or five parts set only the IDs, and fewer leave them null.
            string[] strArray = name.Split("_"[0]);
            if (strArray.Length > 3)
            {
                startID = strArray[2];
                finishID = strArray[3];
            }
            if (strArray.Length > 5)
            {
                try
                {
                    // Enum.Parse is case-sensitive here, so a part like Boss throws and falls back
                    // to usual, which is also the default for names with fewer than six parts.
                    setType = (SetType)Enum.Parse(typeof(SetType), strArray[5]);
                }
                catch
                {
                    setType = SetType.usual;
                }
            }
            nodeSet = set;
        }
    }
}

using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace DLC
{
    /// <summary>
    /// The list of downloadable packs of one content version: for each pack its hash, the packs it
    /// builds on, its size and the scenes it holds.
    /// </summary>
    public class SuperPack
    {
        public class Record
        {
            public InternedString Id;

            public string Hash;

            public List<InternedString> BasePacks = new List<InternedString>();

            public int Size;

            public List<InternedString> Scenes = new List<InternedString>();
        }

        public static readonly SuperPack Empty = new SuperPack();

        public List<Record> Records = new List<Record>();

        public Record GetPackRecordWithScene(InternedString scene)
        {
            return Records.Find(r => r.Scenes.Contains(scene));
        }
    }
}

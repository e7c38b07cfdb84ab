using System.Collections.Generic;
using LitJson;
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

        /// <summary>
        /// Reads {"Records": [{"Id", "Hash", "BasePacks": [...], "Size", "Scenes": [...]}]}.
        /// </summary>
        public static SuperPack FromJson(string json)
        {
            var superPack = new SuperPack();
            JsonData records = JsonMapper.ToObject(json)["Records"];
            for (int i = 0; i < records.Count; i++)
            {
                JsonData r = records[i];
                var record = new Record { Id = (string)r["Id"], Hash = (string)r["Hash"], Size = (int)r["Size"] };
                for (int j = 0; j < r["BasePacks"].Count; j++) record.BasePacks.Add((string)r["BasePacks"][j]);
                for (int j = 0; j < r["Scenes"].Count; j++) record.Scenes.Add((string)r["Scenes"][j]);
                superPack.Records.Add(record);
            }
            return superPack;
        }

        public Record GetPackRecordWithScene(InternedString scene)
        {
            return Records.Find(r => r.Scenes.Contains(scene));
        }
    }
}

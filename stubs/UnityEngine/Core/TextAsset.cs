// Stands in for the Unity engine (UnityEngine): see README.md.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] _bytes = new byte[0];

        internal TextAsset(byte[] bytes) { _bytes = bytes; }

        public string text { get { return Encoding.UTF8.GetString(_bytes); } }

        public byte[] bytes { get { return _bytes; } }

        public override string ToString() { return text; }
    }
}

// Stands in for the Unity engine (UnityEngine): see README.md.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    // A form posted as application/x-www-form-urlencoded.
    public class WWWForm
    {
        readonly List<string> _fields = new List<string>();

        public void AddField(string fieldName, string value) { _fields.Add(WWW.EscapeURL(fieldName) + "=" + WWW.EscapeURL(value)); }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", _fields)); } }
    }
}

// Stands in for the Unity engine (UnityEngine): see README.md.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;

        internal Transform() { }

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Q(0f, 0f, 0f, 1f);

        public Vector3 localScale { get; set; } = V(1f, 1f, 1f);

        public bool hasChanged { get; set; }

        public Transform parent { get { return _parent; } set { SetParent(value); } }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 position = this.position, scale = lossyScale;
            Quaternion rotation = this.rotation;
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                this.position = position;
                this.rotation = rotation;
                Vector3 parentScale = parent == null ? V(1f, 1f, 1f) : parent.lossyScale;
                localScale = V(Divide(scale.x, parentScale.x), Divide(scale.y, parentScale.y), Divide(scale.z, parentScale.z));
            }
            Scene.Refresh(gameObject);
        }

        static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : Mul(_parent.rotation, localRotation); }
            set { localRotation = _parent == null ? value : Mul(Inverse(_parent.rotation), value); }
        }

        public Vector3 lossyScale
        {
            get { return _parent == null ? localScale : V(_parent.lossyScale.x * localScale.x, _parent.lossyScale.y * localScale.y, _parent.lossyScale.z * localScale.z); }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = Add(localPosition, Rotate(localRotation, V(localScale.x * position.x, localScale.y * position.y, localScale.z * position.z)), 1f);
            return _parent == null ? p : _parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = Add(_parent == null ? position : _parent.InverseTransformPoint(position), localPosition, -1f);
            p = Rotate(Inverse(localRotation), p);
            return V(Divide(p.x, localScale.x), Divide(p.y, localScale.y), Divide(p.z, localScale.z));
        }

        // Until the engine's math types carry their operators.
        static Vector3 V(float x, float y, float z) { return new Vector3 { x = x, y = y, z = z }; }

        static Quaternion Q(float x, float y, float z, float w) { return new Quaternion { x = x, y = y, z = z, w = w }; }

        static Vector3 Add(Vector3 a, Vector3 b, float k) { return V(a.x + k * b.x, a.y + k * b.y, a.z + k * b.z); }

        static Quaternion Inverse(Quaternion q) { return Q(-q.x, -q.y, -q.z, q.w); }

        static Quaternion Mul(Quaternion a, Quaternion b)
        {
            return Q(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            Quaternion r = Mul(Mul(q, Q(v.x, v.y, v.z, 0f)), Inverse(q));
            return V(r.x, r.y, r.z);
        }

        public Transform root { get { return _parent == null ? this : _parent.root; } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t._parent)
                if (t == parent) return true;
            return false;
        }

        public int GetSiblingIndex() { return _parent == null ? 0 : _parent.children.IndexOf(this); }

        // A name, or a path of names split by '/', below this transform; inactive children count.
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Transform FindChild(string name) { return Find(name); }
    }
}

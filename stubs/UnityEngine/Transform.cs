// Stand-in for the Unity engine: Transform and RectTransform (anchors and pivot at the centre; rotation kept, not applied).
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal static List<Transform> roots = new List<Transform>();
        [NonSerialized] Transform _parent;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        public Quaternion localRotation { get; set; } = new Quaternion(0, 0, 0, 1);
        public Vector3 lossyScale => _parent == null ? localScale : Mul(_parent.lossyScale, localScale);
        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + Mul(_parent.lossyScale, localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Vector3 InverseTransformPoint(Vector3 p) => Div(p - position, lossyScale);

        public Transform parent { get => _parent; set => SetParent(value); }
        internal Transform root => _parent == null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Only a direct child with exactly this name matches, while Unity's Find also takes a path
        /// such as "a/b".
        /// </summary>
        public Transform FindChild(string name) => children.Find(c => c.name == name);
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Attach(p);
            if (worldPositionStays)
            {
                position = pos;
                localScale = p == null ? scale : Div(scale, p.lossyScale);
            }
            Host.Wake(gameObject);
        }

        internal void Attach(Transform p)
        {
            (_parent?.children ?? roots).Remove(this);
            _parent = p;
            (p?.children ?? roots).Add(this);
        }

        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Vector2 sizeDelta { get; set; }
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}

// Stand-in for Unity's Transform and RectTransform (UnityEngine): hierarchy, world = parent x local, simple UI rects.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Mul(m_Parent.lossyScale, m_LocalScale); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value.x, value.y, value.z); } }
        public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }

        /// <summary>
        /// Scale is applied per axis before rotation, so a rotated child under a non-uniformly
        /// scaled parent lands without the skew Unity's matrices would give.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Mul(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p) { return Div(Quaternion.Inverse(rotation) * (p - position), lossyScale); }

        static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
        static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z)); }

        // Hierarchy. Setting parent keeps the world position, rotation and scale.
        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public void SetParent(Transform parent) { SetParent(parent, true); }
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, null) || parent.m_Destroyed) parent = null;
            if (parent == m_Parent) return;
            for (var p = parent; p != null; p = p.m_Parent)
                if (p == this) { Debug.LogError("Can't make '" + name + "' a child of itself or its children."); return; }
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            m_Parent?.m_Children.Remove(this);
            m_Parent = parent;
            parent?.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                m_LocalScale = parent == null ? ws : Div(ws, parent.lossyScale);
            }
            Host.RefreshTree(m_GameObject);
        }

        // Children by name or path "a/b", inactive ones too.
        public Transform Find(string name)
        {
            var t = this;
            foreach (var part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.m_Children.Find(c => c.m_GameObject.m_Name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string name) { return Find(name); }
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException, where Unity throws
        /// its own out-of-bounds exception.
        /// </summary>
        public Transform GetChild(int index) { return m_Children[index]; }
        public int childCount { get { return m_Children.Count; } }
        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

        /// <summary>
        /// For a root object this does nothing, while Unity reorders root objects within the scene;
        /// the index is clamped into the sibling list instead of rejected.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null) return;
            var list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) { m_LocalRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle); }
        public void Translate(Vector3 translation) { position = position + rotation * translation; }
    }

    // Every GameObject's transform. Anchors sit together at the parent's centre: rect comes from sizeDelta and pivot,
    // anchoredPosition is localPosition's x and y, and the offsets are the rect's corners relative to the anchor.
    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_SizeDelta;
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y); }
            set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
        }
        public Rect rect { get { return new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y); } }
        public Vector2 offsetMin
        {
            get { var a = anchoredPosition; return new Vector2(a.x - m_SizeDelta.x * m_Pivot.x, a.y - m_SizeDelta.y * m_Pivot.y); }
            set { SetCorners(value, offsetMax); }
        }
        public Vector2 offsetMax
        {
            get { var a = anchoredPosition; return new Vector2(a.x + m_SizeDelta.x * (1 - m_Pivot.x), a.y + m_SizeDelta.y * (1 - m_Pivot.y)); }
            set { SetCorners(offsetMin, value); }
        }
        void SetCorners(Vector2 min, Vector2 max)
        {
            m_SizeDelta = new Vector2(max.x - min.x, max.y - min.y);
            anchoredPosition = new Vector2(min.x + m_SizeDelta.x * m_Pivot.x, min.y + m_SizeDelta.y * m_Pivot.y);
        }
    }
}

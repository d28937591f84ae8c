// Stand-in for Unity's UnityEngine.Transform and RectTransform: the hierarchy (parent, ordered children) and
// position, rotation and scale with plain maths; a RectTransform places itself in its parent's rect by anchors.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        // ---- hierarchy ----

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; }
        }

        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (IsNull(p)) p = null;
            if (ReferenceEquals(p, m_Parent)) return;
            for (Transform t = p; t != null; t = t.m_Parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot set the parent of '" + name + "' to itself or one of its children.");
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            if (worldPositionStays)
            {
                rotation = worldRotation;
                position = worldPosition;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            Lifecycle.Refresh(m_GameObject);
        }

        private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public int GetSiblingIndex() { return m_Parent != null ? m_Parent.m_Children.IndexOf(this) : Lifecycle.RootIndex(m_GameObject); }

        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null) { Lifecycle.SetRootIndex(m_GameObject, index); return; }
            List<Transform> list = m_Parent.m_Children;
            list.Remove(this);
            if (index < 0) index = 0;
            if (index > list.Count) index = list.Count;
            list.Insert(index, this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        /// <summary>Finds a child by name, or by a path of names separated by '/'.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.m_Children)
                {
                    if (child.name == part) { next = child; break; }
                }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public void DetachChildren()
        {
            foreach (Transform child in m_Children.ToArray()) child.SetParent(null, true);
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.m_Parent) if (ReferenceEquals(t, p)) return true;
            return false;
        }

        /// <summary>
        /// This enumerates a copy of the children taken when enumeration starts, so reparenting or
        /// reordering during a loop does not change what the loop visits. Unity's enumerator reads
        /// the live child list by index, so there such changes can skip or repeat children.
        /// </summary>
        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

        // ---- placement ----

        internal virtual Vector3 GetLocalPosition() { return m_LocalPosition; }
        internal virtual void SetLocalPosition(Vector3 value) { m_LocalPosition = value; }

        public Vector3 localPosition { get { return GetLocalPosition(); } set { SetLocalPosition(value); } }

        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }

        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return m_Parent != null ? m_Parent.TransformPoint(localPosition) : localPosition; }
            set { localPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation; }
            set { m_LocalRotation = m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            // Here the world scale is only the component-wise product of the local scales up the
            // chain, and parent rotations are ignored. Unity's lossyScale also takes rotation into
            // account, so under a rotated, non-uniformly scaled parent the two can differ. For
            // example, a parent scaled (2, 1, 1) and turned 90° about z, with a child at scale
            // one, gives (2, 1, 1) here.
            get { return m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, m_LocalScale) : m_LocalScale; }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * q;
            else rotation = q * rotation;
        }

        /// <summary>From this transform's local space to world space.</summary>
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = localPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_Parent != null ? m_Parent.TransformPoint(inParent) : inParent;
        }

        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

        /// <summary>From world space to this transform's local space.</summary>
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = m_Parent != null ? m_Parent.InverseTransformPoint(p) : p;
            Vector3 v = Quaternion.Inverse(m_LocalRotation) * (inParent - localPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }

        public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

        public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

        internal virtual void CopyPlacementFrom(Transform source)
        {
            m_LocalPosition = source.m_LocalPosition;
            m_LocalRotation = source.m_LocalRotation;
            m_LocalScale = source.m_LocalScale;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchoredPosition = Vector2.zero;
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        private float m_LocalZ;

        internal RectTransform() { }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalZ); }
            set { m_AnchoredPosition = new Vector2(value.x, value.y); m_LocalZ = value.z; }
        }

        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                m_AnchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        private Vector2 ParentSize()
        {
            RectTransform p = m_Parent as RectTransform;
            return p != null ? p.rect.size : Vector2.zero;
        }

        /// <summary>The rect in local space: its size is sizeDelta plus the parent's size between the anchors; the pivot is at (0, 0).</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = m_SizeDelta + Vector2.Scale(ParentSize(), m_AnchorMax - m_AnchorMin);
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        private Vector2 AnchorReference()
        {
            RectTransform p = m_Parent as RectTransform;
            if (p == null) return Vector2.zero;
            Rect pr = p.rect;
            Vector2 anchor = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
            return pr.min + Vector2.Scale(pr.size, anchor);
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 reference = AnchorReference();
            return new Vector3(reference.x + m_AnchoredPosition.x, reference.y + m_AnchoredPosition.y, m_LocalZ);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            Vector2 reference = AnchorReference();
            m_AnchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
            m_LocalZ = value.z;
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        /// <summary>The rect's corners in world space: bottom left, top left, top right, bottom right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 delta = m_SizeDelta;
            delta[i] = size - ParentSize()[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            m_SizeDelta = delta;
        }

        internal override void CopyPlacementFrom(Transform source)
        {
            base.CopyPlacementFrom(source);
            RectTransform r = source as RectTransform;
            if (r == null) return;
            m_AnchorMin = r.m_AnchorMin;
            m_AnchorMax = r.m_AnchorMax;
            m_AnchoredPosition = r.m_AnchoredPosition;
            m_SizeDelta = r.m_SizeDelta;
            m_Pivot = r.m_Pivot;
            m_LocalZ = r.m_LocalZ;
        }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}

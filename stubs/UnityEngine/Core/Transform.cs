// Stand-in for the Unity engine's Transform and RectTransform (UnityEngine): a parent/child hierarchy with local
// position, rotation and scale; world values compose the parents' ones. RectTransform keeps anchors, pivot and size
// and derives anchoredPosition from the local position (simple, consistent layout math; no layout pass).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Stores only local position, rotation and scale plus a parent link. Every world value is
    /// recomputed on each read by walking up the parents, and setting a world value converts it
    /// back through the parent, so SetParent with worldPositionStays reads the world values first
    /// and writes them back after relinking.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();

        protected Transform() { }

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        public int childCount => m_Children.Count;

        public Transform GetChild(int index) => m_Children[index];

        public IEnumerator GetEnumerator() => new List<Transform>(m_Children).GetEnumerator();

        public int GetSiblingIndex() => m_Parent == null ? Engine.RootIndex(this) : m_Parent.m_Children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null) { Engine.SetRootIndex(this, index); return; }
            List<Transform> siblings = m_Parent.m_Children;
            siblings.Remove(this);
            if (index < 0) index = 0;
            if (index > siblings.Count) index = siblings.Count;
            siblings.Insert(index, this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            for (Transform t = p; t != null; t = t.m_Parent)
                if (t == this) { Debug.LogError("Can't set a transform's parent to itself or one of its children."); return; }
            Vector3 position = this.position;
            Quaternion rotation = this.rotation;
            Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            if (worldPositionStays)
            {
                this.position = position;
                this.rotation = rotation;
                Vector3 parentScale = p == null ? new Vector3(1f, 1f, 1f) : p.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, parentScale.x), Div(scale.y, parentScale.y), Div(scale.z, parentScale.z));
            }
            Engine.HierarchyChanged(gameObject, wasActive);
        }

        internal Transform FindPath(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform child in current.m_Children)
                    if (child.name == part) { next = child; break; }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set => m_LocalRotation = value;
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        public Vector3 position
        {
            get => m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        /// <summary>
        /// This is internal in this stub, while Unity exposes lossyScale publicly.
        /// </summary>
        internal Vector3 lossyScale
        {
            get
            {
                if (m_Parent == null) return m_LocalScale;
                Vector3 p = m_Parent.lossyScale;
                return new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
            }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 scaled = new Vector3(point.x * m_LocalScale.x, point.y * m_LocalScale.y, point.z * m_LocalScale.z);
            Vector3 local = m_LocalPosition + m_LocalRotation * scaled;
            return m_Parent == null ? local : m_Parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = m_Parent == null ? point : m_Parent.InverseTransformPoint(point);
            Vector3 p = Quaternion.Inverse(m_LocalRotation) * (local - m_LocalPosition);
            return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
        }

        public void Rotate(Vector3 axis, float angle) => m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);

        public void Translate(float x, float y, float z) => position = position + rotation * new Vector3(x, y, z);

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        internal virtual void CopyTransform(Transform source)
        {
            m_LocalPosition = source.m_LocalPosition;
            m_LocalRotation = source.m_LocalRotation;
            m_LocalScale = source.m_LocalScale;
        }
    }

    public class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);

        protected RectTransform() { }

        Rect ParentRect => (m_Parent as RectTransform)?.rect ?? new Rect(0f, 0f, 0f, 0f);

        // The point of the parent's rect (in the parent's local space) that anchoredPosition is measured from.
        Vector2 AnchorReference
        {
            get
            {
                Rect p = ParentRect;
                float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
                float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
                return new Vector2(p.x + p.width * ax, p.y + p.height * ay);
            }
        }

        /// <summary>
        /// This stub stores the local position and derives anchoredPosition from it on each read.
        /// Unity stores anchoredPosition, so in Unity, resizing the parent or changing anchors
        /// moves the child. Here it leaves the position in place and changes the anchoredPosition
        /// that is read back.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 r = AnchorReference;
                return new Vector2(m_LocalPosition.x - r.x, m_LocalPosition.y - r.y);
            }
            set
            {
                Vector2 r = AnchorReference;
                m_LocalPosition = new Vector3(value.x + r.x, value.y + r.y, m_LocalPosition.z);
            }
        }

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set => m_SizeDelta = value;
        }

        public Vector2 pivot
        {
            get => m_Pivot;
            set => m_Pivot = value;
        }

        public Vector2 offsetMin
        {
            get => new Vector2(anchoredPosition.x - m_SizeDelta.x * m_Pivot.x, anchoredPosition.y - m_SizeDelta.y * m_Pivot.y);
            set
            {
                Vector2 current = offsetMin;
                Vector2 offset = new Vector2(value.x - current.x, value.y - current.y);
                Vector2 anchored = anchoredPosition;
                m_SizeDelta = m_SizeDelta - offset;
                anchoredPosition = new Vector2(anchored.x + offset.x * (1f - m_Pivot.x), anchored.y + offset.y * (1f - m_Pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get => new Vector2(anchoredPosition.x + m_SizeDelta.x * (1f - m_Pivot.x), anchoredPosition.y + m_SizeDelta.y * (1f - m_Pivot.y));
            set
            {
                Vector2 current = offsetMax;
                Vector2 offset = new Vector2(value.x - current.x, value.y - current.y);
                Vector2 anchored = anchoredPosition;
                m_SizeDelta = m_SizeDelta + offset;
                anchoredPosition = new Vector2(anchored.x + offset.x * m_Pivot.x, anchored.y + offset.y * m_Pivot.y);
            }
        }

        public Rect rect
        {
            get
            {
                Rect p = ParentRect;
                float width = p.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x;
                float height = p.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
                return new Rect(-m_Pivot.x * width, -m_Pivot.y * height, width, height);
            }
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }

        internal override void CopyTransform(Transform source)
        {
            base.CopyTransform(source);
            if (source is RectTransform r)
            {
                m_AnchorMin = r.m_AnchorMin;
                m_AnchorMax = r.m_AnchorMax;
                m_Pivot = r.m_Pivot;
                m_SizeDelta = r.m_SizeDelta;
            }
        }
    }
}

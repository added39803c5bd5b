// Stand-in for the Unity engine: UnityEngine.RectTransform (anchors, pivot, size of UI elements).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Transform of a UI element: a rectangle placed by anchors, pivot and size.</summary>
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        public enum Edge
        {
            Left = 0,
            Right = 1,
            Top = 2,
            Bottom = 3
        }

        internal Vector2 m_vAnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_vAnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_vPivot = new Vector2(0.5f, 0.5f);
        internal Vector2 m_vSizeDelta = new Vector2(100f, 100f);

        public RectTransform() { }

        private Rect ParentRect
        {
            get
            {
                RectTransform p = m_parent as RectTransform;
                if (p != null) return p.rect;
                return new Rect(0f, 0f, 0f, 0f);
            }
        }

        /// <summary>Local position of the point the anchors and pivot refer to in the parent's rect.</summary>
        private Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 a = m_vAnchorMin + Vector2.Scale(m_vAnchorMax - m_vAnchorMin, m_vPivot);
                return pr.min + Vector2.Scale(pr.size, a);
            }
        }

        public Vector2 anchorMin { get { return m_vAnchorMin; } set { m_vAnchorMin = value; } }
        public Vector2 anchorMax { get { return m_vAnchorMax; } set { m_vAnchorMax = value; } }
        public Vector2 pivot { get { return m_vPivot; } set { m_vPivot = value; } }

        /// <summary>
        /// The size less what the anchors give. As in Unity, each UI child keeps its anchored position when the size
        /// changes, so a child anchored to an edge stays on that edge.
        /// </summary>
        public Vector2 sizeDelta
        {
            get { return m_vSizeDelta; }
            set
            {
                List<RectTransform> children = m_lstChildren.OfType<RectTransform>().ToList();
                List<Vector2> anchored = children.ConvertAll(c => c.anchoredPosition);
                m_vSizeDelta = value;
                for (int i = 0; i < children.Count; i++) children[i].anchoredPosition = anchored[i];
            }
        }

        /// <summary>Position of the pivot relative to the anchor reference point.</summary>
        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference; }
            set
            {
                Vector2 p = AnchorReference + value;
                localPosition = new Vector3(p.x, p.y, localPosition.z);
            }
        }

        /// <summary>The rectangle in local space (its origin at the pivot).</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentRect.size, m_vAnchorMax - m_vAnchorMin) + m_vSizeDelta;
                return new Rect(-m_vPivot.x * size.x, -m_vPivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_vSizeDelta, m_vPivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - m_vPivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(m_vSizeDelta, Vector2.one - m_vPivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, m_vPivot);
            }
        }

        /// <summary>Makes the rect size along axis equal to size, anchors kept.</summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 sd = m_vSizeDelta;
            sd[i] = size - ParentRect.size[i] * (m_vAnchorMax[i] - m_vAnchorMin[i]);
            sizeDelta = sd;
        }

        /// <summary>Corners in local space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
                return;
            }
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.x, r.y, 0f);
            fourCornersArray[1] = new Vector3(r.x, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.y, 0f);
        }

        /// <summary>Corners in world space, in the order of GetLocalCorners.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            if (fourCornersArray == null || fourCornersArray.Length < 4) return;
            Matrix4x4 m = localToWorldMatrix;
            for (int i = 0; i < 4; i++) fourCornersArray[i] = m.MultiplyPoint3x4(fourCornersArray[i]);
        }
    }
}

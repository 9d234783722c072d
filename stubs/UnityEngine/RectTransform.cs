// Stand-in of the Unity engine (not Unity's code): RectTransform, a Transform laid out in its parent's rect.
// Its rect is sizeDelta plus the anchors' share of the parent's size; localPosition follows from the
// anchors, the pivot and anchoredPosition, as in Unity.
using System;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }

        /// <summary>
        /// These are fields, so one component can be set in place (anchorMin.x = 1f). In Unity they
        /// are properties, where that does not compile.
        /// </summary>
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        float z;

        Vector2 ParentSize => parent is RectTransform p ? p.rect.size : Vector2.zero;
        Vector2 ParentMin => parent is RectTransform p ? p.rect.min : Vector2.zero;

        public Rect rect
        {
            get
            {
                var ps = ParentSize;
                float w = sizeDelta.x + (anchorMax.x - anchorMin.x) * ps.x;
                float h = sizeDelta.y + (anchorMax.y - anchorMin.y) * ps.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        Vector2 AnchorReference()
        {
            var ps = ParentSize; var pm = ParentMin;
            return new Vector2(pm.x + ps.x * (anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x),
                               pm.y + ps.y * (anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y));
        }
        internal override Vector3 GetLocalPosition()
        {
            var r = AnchorReference();
            return new Vector3(r.x + anchoredPosition.x, r.y + anchoredPosition.y, z);
        }
        internal override void SetLocalPosition(Vector3 v)
        {
            var r = AnchorReference();
            anchoredPosition = new Vector2(v.x - r.x, v.y - r.y);
            z = v.z;
        }

        public Vector3 anchoredPosition3D
        {
            get => new Vector3(anchoredPosition.x, anchoredPosition.y, z);
            set { anchoredPosition = new Vector2(value.x, value.y); z = value.z; }
        }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                var offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
            }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                var offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, pivot);
            }
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float anchor = end ? 1f : 0f;
            anchorMin[axis] = anchor; anchorMax[axis] = anchor;
            sizeDelta[axis] = size;
            anchoredPosition[axis] = end ? -inset - size * (1f - pivot[axis]) : inset + size * pivot[axis];
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            sizeDelta[i] = size - ParentSize[i] * (anchorMax[i] - anchorMin[i]);
        }

        internal override void CopyLayout(Transform src)
        {
            base.CopyLayout(src);
            if (src is RectTransform r)
            {
                anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot;
                anchoredPosition = r.anchoredPosition; sizeDelta = r.sizeDelta; z = r.z;
            }
        }
    }
}

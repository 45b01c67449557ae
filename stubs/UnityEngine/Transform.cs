// Stand-in for Unity's Transform and RectTransform: the hierarchy, local and world position,
// rotation and scale, and the UI rectangle (anchors, pivot, sizeDelta, offsets, corners).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPositionField = Vector3.zero;
        internal Quaternion localRotationField = Quaternion.identity;
        internal Vector3 localScaleField = Vector3.one;

        internal virtual void CopyFrom(Transform other)
        {
            parentField = other.parentField;
            localPositionField = other.localPositionField;
            localRotationField = other.localRotationField;
            localScaleField = other.localScaleField;
        }

        public Transform root { get { Transform t = this; while (t.parentField != null) t = t.parentField; return t; } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        /// <summary>
        /// Matches only direct children by exact name, whereas Unity's Find also takes a path such
        /// as "a/b" to reach deeper descendants.
        /// </summary>
        public Transform Find(string n)
        {
            foreach (Transform c in children)
                if (c.name == n) return c;
            return null;
        }

        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

        /// <summary>
        /// A root always reports 0, and SetSiblingIndex leaves it in place, whereas Unity gives and
        /// changes its order among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() { return parentField != null ? parentField.children.IndexOf(this) : 0; }

        public void SetSiblingIndex(int index)
        {
            if (parentField == null) return;
            List<Transform> list = parentField.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentField)) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool before = go.activeInHierarchy;
            if (parentField != null) parentField.children.Remove(this);
            else if (p != null) gameObject.sceneHandle = p.root.gameObject.sceneHandle;
            parentField = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                localScaleField = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                position = pos;
            }
            if (before != go.activeInHierarchy) EngineHost.ActivationChanged(go);
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public virtual Vector3 localPosition { get { return localPositionField; } set { localPositionField = value; } }
        public Vector3 localScale { get { return localScaleField; } set { localScaleField = value; } }

        public Vector3 position
        {
            get { return parentField != null ? parentField.TransformPoint(localPosition) : localPosition; }
            set { localPosition = parentField != null ? parentField.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return parentField != null ? parentField.rotation * localRotationField : localRotationField; }
            set { localRotationField = parentField != null ? Quaternion.Inverse(parentField.rotation) * value : value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            get { return parentField != null ? Vector3.Scale(parentField.lossyScale, localScaleField) : localScaleField; }
        }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }

        public void Rotate(Vector3 eulers) { localRotationField = localRotationField * Quaternion.Euler(eulers); }
        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }
    }

    public sealed class RectTransform : Transform
    {
        Vector2 anchorMinField = new Vector2(0.5f, 0.5f);
        Vector2 anchorMaxField = new Vector2(0.5f, 0.5f);
        Vector2 anchoredPositionField = Vector2.zero;
        Vector2 sizeDeltaField = new Vector2(100, 100);
        Vector2 pivotField = new Vector2(0.5f, 0.5f);
        float z;

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            if (other is RectTransform r)
            {
                anchorMinField = r.anchorMinField;
                anchorMaxField = r.anchorMaxField;
                anchoredPositionField = r.anchoredPositionField;
                sizeDeltaField = r.sizeDeltaField;
                pivotField = r.pivotField;
                z = r.z;
            }
        }

        RectTransform ParentRect { get { return parentField as RectTransform; } }

        Vector2 ParentSize { get { return ParentRect != null ? ParentRect.rect.size : Vector2.zero; } }

        public Vector2 anchorMin { get { return anchorMinField; } set { Change(() => anchorMinField = value); } }
        public Vector2 anchorMax { get { return anchorMaxField; } set { Change(() => anchorMaxField = value); } }
        public Vector2 anchoredPosition { get { return anchoredPositionField; } set { anchoredPositionField = value; } }
        public Vector2 sizeDelta { get { return sizeDeltaField; } set { Change(() => sizeDeltaField = value); } }

        public Vector2 offsetMin
        {
            get { return anchoredPositionField - Vector2.Scale(sizeDeltaField, pivotField); }
            set
            {
                Vector2 offset = value - offsetMin;
                Change(() => sizeDeltaField -= offset);
                anchoredPositionField += Vector2.Scale(offset, Vector2.one - pivotField);
            }
        }

        public Vector2 offsetMax
        {
            get { return offsetMin + sizeDeltaField; }
            set
            {
                Vector2 offset = value - offsetMax;
                Change(() => sizeDeltaField += offset);
                anchoredPositionField += Vector2.Scale(offset, pivotField);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentSize, anchorMaxField - anchorMinField) + sizeDeltaField;
                return new Rect(-Vector2.Scale(pivotField, size), size);
            }
        }

        /// <summary>Nothing to do: the rectangle is always worked out from the current values.</summary>
        public void ForceUpdateRectTransforms() { }

        // The pivot's place in the parent's rectangle: the anchors' reference point plus anchoredPosition.
        public override Vector3 localPosition
        {
            get
            {
                if (ParentRect == null) return localPositionField;
                Rect p = ParentRect.rect;
                Vector2 anchor = p.min + Vector2.Scale(p.size, anchorMinField + Vector2.Scale(anchorMaxField - anchorMinField, pivotField));
                Vector2 v = anchor + anchoredPositionField;
                return new Vector3(v.x, v.y, z);
            }
            set
            {
                if (ParentRect == null) { localPositionField = value; return; }
                Rect p = ParentRect.rect;
                Vector2 anchor = p.min + Vector2.Scale(p.size, anchorMinField + Vector2.Scale(anchorMaxField - anchorMinField, pivotField));
                anchoredPositionField = (Vector2)value - anchor;
                z = value.z;
            }
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        void Change(System.Action set)
        {
            Vector2 before = rect.size;
            set();
            if (rect.size != before) EngineHost.DimensionsChanged(this);
        }
    }
}

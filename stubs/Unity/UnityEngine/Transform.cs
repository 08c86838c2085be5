// Stand-in for UnityEngine.Transform, RectTransform and RectTransformUtility: hierarchy in sibling order, local / world
// position, rotation and scale, and a plain rect model (anchors, pivot, sizeDelta, anchoredPosition). An overlay
// canvas's world space is screen pixels.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentValue;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        internal Vector3 localPositionValue;
        internal Quaternion localRotationValue = Quaternion.identity;
        internal Vector3 localScaleValue = Vector3.one;

        internal void Adopt(Transform old)
        {
            parentValue = old.parentValue;
            children = old.children;
            foreach (var c in children) c.parentValue = this;
            if (parentValue != null) parentValue.children[parentValue.children.IndexOf(old)] = this;
            localPositionValue = old.localPositionValue;
            localRotationValue = old.localRotationValue;
            localScaleValue = old.localScaleValue;
        }

        public Transform parent => parentValue;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentValue) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            GameObject go = gameObject;
            if (parentValue != null) parentValue.children.Remove(this);
            else Engine.roots.Remove(go);
            parentValue = p;
            if (p != null) p.children.Add(this);
            else if (!go.isPrefab) Engine.roots.Add(go);
            if (worldPositionStays)
            {
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                localScaleValue = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                rotation = rot;
                position = pos;
            }
            bool now = go.activeInHierarchy;
            if (!was && now) Engine.Activate(go);
            else if (was && !now) Engine.Deactivate(go);
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public int GetSiblingIndex() => parentValue != null ? parentValue.children.IndexOf(this) : Engine.roots.IndexOf(gameObject);

        public void SetSiblingIndex(int index)
        {
            List<Transform> list = parentValue?.children;
            // A root object is left where it is in this stub, unlike Unity, which reorders root
            // objects in the scene hierarchy.
            if (list == null) return;
            list.Remove(this);
            list.Insert(Math.Clamp(index, 0, list.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        internal virtual Vector3 LocalPosition
        {
            get => localPositionValue;
            set => localPositionValue = value;
        }

        public Vector3 localPosition
        {
            get => LocalPosition;
            set => LocalPosition = value;
        }

        public Vector3 position
        {
            get => parentValue == null ? LocalPosition : parentValue.TransformPoint(LocalPosition);
            set => LocalPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value);
        }

        public Quaternion localRotation
        {
            get => localRotationValue;
            set => localRotationValue = value;
        }

        public Quaternion rotation
        {
            get => parentValue == null ? localRotationValue : Quaternion.Mul(parentValue.rotation, localRotationValue);
            set => localRotationValue = parentValue == null ? value : Quaternion.Mul(parentValue.rotation.Inverse(), value);
        }

        public Vector3 localEulerAngles
        {
            get => localRotationValue.eulerAngles;
            set => localRotationValue = Quaternion.Euler(value.x, value.y, value.z);
        }

        public Vector3 localScale
        {
            get => localScaleValue;
            set => localScaleValue = value;
        }

        public Vector3 lossyScale => parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = LocalPosition + localRotationValue.Rotate(Vector3.Scale(localScaleValue, p));
            return parentValue == null ? inParent : parentValue.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = parentValue == null ? p : parentValue.InverseTransformPoint(p);
            Vector3 r = localRotationValue.Inverse().Rotate(q - LocalPosition);
            return new Vector3(Div(r.x, localScaleValue.x), Div(r.y, localScaleValue.y), Div(r.z, localScaleValue.z));
        }

        // Space.Self, as Unity's one-argument Translate: along the object's own axes.
        public void Translate(Vector3 translation) => position = position + rotation.Rotate(translation);

        public void Rotate(float xAngle, float yAngle, float zAngle) =>
            localRotationValue = Quaternion.Mul(localRotationValue, Quaternion.Euler(xAngle, yAngle, zAngle));
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        internal Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        internal Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        internal Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        internal Vector2 sizeDeltaValue = new Vector2(100f, 100f);
        internal Vector2 anchoredPositionValue;

        public Vector2 anchorMin { get => anchorMinValue; set => anchorMinValue = value; }
        public Vector2 anchorMax { get => anchorMaxValue; set => anchorMaxValue = value; }
        public Vector2 pivot { get => pivotValue; set => pivotValue = value; }
        public Vector2 sizeDelta { get => sizeDeltaValue; set => sizeDeltaValue = value; }
        public Vector2 anchoredPosition { get => anchoredPositionValue; set => anchoredPositionValue = value; }

        Rect ParentRect => parentValue is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        public Rect rect
        {
            get
            {
                Vector2 ps = ParentRect.size;
                float w = ps.x * (anchorMaxValue.x - anchorMinValue.x) + sizeDeltaValue.x;
                float h = ps.y * (anchorMaxValue.y - anchorMinValue.y) + sizeDeltaValue.y;
                return new Rect(-pivotValue.x * w, -pivotValue.y * h, w, h);
            }
        }

        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                return new Vector2(
                    pr.x + pr.width * (anchorMinValue.x + (anchorMaxValue.x - anchorMinValue.x) * pivotValue.x),
                    pr.y + pr.height * (anchorMinValue.y + (anchorMaxValue.y - anchorMinValue.y) * pivotValue.y));
            }
        }

        internal override Vector3 LocalPosition
        {
            get
            {
                Vector2 a = AnchorReference + anchoredPositionValue;
                return new Vector3(a.x, a.y, localPositionValue.z);
            }
            set
            {
                anchoredPositionValue = new Vector2(value.x, value.y) - AnchorReference;
                localPositionValue = new Vector3(0f, 0f, value.z);
            }
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
            corners[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
            corners[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
            corners[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 ps = ParentRect.size;
            if (axis == Axis.Horizontal) sizeDeltaValue.x = size - ps.x * (anchorMaxValue.x - anchorMinValue.x);
            else sizeDeltaValue.y = size - ps.y * (anchorMaxValue.y - anchorMinValue.y);
        }

        internal bool ContainsScreenPoint(Vector2 screenPoint)
        {
            Vector3 local = InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            return rect.Contains(new Vector2(local.x, local.y));
        }

        internal Vector2 ScreenCenter => TransformPoint(rect.center);
    }

    // Every canvas is taken as screen-space overlay: world space is screen pixels, cameras are ignored.
    public sealed class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 p = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            localPoint = new Vector2(p.x, p.y);
            return true;
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => rect.ContainsScreenPoint(screenPoint);

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) => rect.ContainsScreenPoint(screenPoint);

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => new Vector2(worldPoint.x, worldPoint.y);
    }
}

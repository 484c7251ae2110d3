// Stand-in for UnityEngine (Unity's engine): the Transform hierarchy, world position from the parents with their scale and rotation.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform ParentTransform;
        internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return ParentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.ParentTransform != null)
                {
                    t = t.ParentTransform;
                }
                return t;
            }
        }

        public int childCount => Children.Count;

        internal void ReplaceWith(Transform other)
        {
            other.localPosition = localPosition;
            other.localRotation = localRotation;
            other.localScale = localScale;
            other.ParentTransform = ParentTransform;
            if (ParentTransform != null)
            {
                ParentTransform.Children[ParentTransform.Children.IndexOf(this)] = other;
            }
            foreach (Transform child in Children)
            {
                child.ParentTransform = other;
                other.Children.Add(child);
            }
        }

        public Transform GetChild(int index)
        {
            return Children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return Children.ToArray().GetEnumerator();
        }

        public Transform Find(string childName)
        {
            // This stub searches only direct children, by exact name; Unity's Find also takes a
            // path with slashes to reach deeper.
            return Children.Find(c => c.gameObject.name == childName);
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent is not null && newParent.IsDestroyed)
            {
                newParent = null;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            ParentTransform?.Children.Remove(this);
            ParentTransform = newParent;
            newParent?.Children.Add(this);
            if (worldPositionStays)
            {
                Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                rotation = worldRotation;
                localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
                position = worldPosition;
            }
            if (newParent != null && newParent.gameObject.IsAsset != gameObject.IsAsset)
            {
                Engine.MoveToWorld(gameObject, newParent.gameObject.IsAsset);
            }
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive != isActive)
            {
                Engine.SendActivation(gameObject, isActive);
            }
        }

        static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 scale = localScale;
                for (Transform t = ParentTransform; t != null; t = t.ParentTransform)
                {
                    scale = Vector3.Scale(scale, t.localScale);
                }
                return scale;
            }
        }

        public Quaternion rotation
        {
            get { return ParentTransform == null ? localRotation : ParentTransform.rotation * localRotation; }
            set { localRotation = ParentTransform == null ? value : Quaternion.Inverse(ParentTransform.rotation) * value; }
        }

        public Vector3 position
        {
            get { return ParentTransform == null ? localPosition : ParentTransform.TransformPoint(localPosition); }
            set { localPosition = ParentTransform == null ? value : ParentTransform.InverseTransformPoint(value); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            // This stub keeps only a turn about z from the vector's x and y and ignores its z;
            // Unity sets the rotation by FromToRotation from Vector3.right.
            set { rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(value.y, value.x) * Mathf.Rad2Deg); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * Vector3.Scale(point, lossyScale);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 anchoredPosition
        {
            // This is simply localPosition in this stub; Unity measures it from the anchors'
            // reference point in the parent, so the two differ once the anchors move.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Anchors are ignored here; in Unity, anchors spread apart add that share of the parent's
        /// size to sizeDelta.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        }
    }
}

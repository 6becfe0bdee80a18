// A plain stand-in for the Unity engine (UnityEngine): the hierarchy and Unity's RectTransform
// layout rule (no rotation), only the members the game's files call.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        private Vector3 plainLocalPosition;

        public Vector3 localScale { get; set; } = Vector3.one;
        public Transform parent => parentTransform;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public virtual Vector3 localPosition
        {
            get => plainLocalPosition;
            set => plainLocalPosition = value;
        }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        /// <summary>
        /// Moves the point only by the parent chain's scale and position, because this stub has no
        /// rotation; Unity's TransformPoint also rotates the point by the transform's rotation.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point) => position + Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 scale = lossyScale;
            Vector3 d = point - position;
            return new Vector3(d.x / scale.x, d.y / scale.y, scale.z == 0 ? 0 : d.z / scale.z);
        }

        /// <summary>Keeps the local values (the game always passes worldPositionStays = false).</summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            // worldPositionStays is ignored. In Unity, passing true changes the local values so
            // that the world position stays the same.
            Detach();
            parentTransform = newParent;
            (newParent == null ? Host.roots : newParent.children).Add(this);
            Host.Wake(this);
        }

        internal void Detach()
        {
            (parentTransform == null ? Host.roots : parentTransform.children).Remove(this);
            parentTransform = null;
        }

        internal void AttachInPrefab(Transform newParent)
        {
            parentTransform = newParent;
            newParent.children.Add(this);
        }

        public void SetAsLastSibling()
        {
            List<Transform> siblings = parent == null ? Host.roots : parent.children;
            siblings.Remove(this);
            siblings.Add(this);
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string name in path.Split('/'))
            {
                current = current.children.Find(child => child.gameObject.name == name);
                if (current == null) return null;
            }
            return current;
        }

        internal string Path() => parent == null ? gameObject.name : parent.Path() + "/" + gameObject.name;
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchoredPosition { get; set; }
        private float z;

        private Rect parentRect => parent is RectTransform rectTransform ? rectTransform.rect : new Rect();

        public Rect rect
        {
            get
            {
                Rect p = parentRect;
                Vector2 size = Vector2.Scale(p.size, anchorMax - anchorMin) + sizeDelta;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>Unity's rule: the pivot sits at anchoredPosition from the anchors' point chosen by the pivot.</summary>
        private Vector2 anchorReference
        {
            get
            {
                Rect p = parentRect;
                Vector2 anchor = anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot);
                return p.min + Vector2.Scale(p.size, anchor);
            }
        }

        public override Vector3 localPosition
        {
            get => new Vector3(anchorReference.x + anchoredPosition.x, anchorReference.y + anchoredPosition.y, z);
            set
            {
                anchoredPosition = (Vector2)value - anchorReference;
                z = value.z;
            }
        }

        public void GetLocalCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0);
            corners[1] = new Vector3(r.xMin, r.yMax, 0);
            corners[2] = new Vector3(r.xMax, r.yMax, 0);
            corners[3] = new Vector3(r.xMax, r.yMin, 0);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++)
            {
                corners[i] = TransformPoint(corners[i]);
            }
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // cam is ignored, and the method always returns true. Unity casts a ray through the
            // camera and returns false when the ray misses the rectangle's plane.
            localPoint = rect.InverseTransformPoint(Camera.ScreenToWorld(screenPoint));
            return true;
        }
    }
}

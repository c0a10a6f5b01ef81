// Stand-in for UnityEngine.Transform and RectTransform (engine substitute for running the scripts outside Unity).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new();
        private Transform parentTransform;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public Transform root => parentTransform is null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            if (parentTransform is not null) parentTransform.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            // Local position, rotation and scale stay as they were, so the world position may
            // change; Unity's SetParent and parent setter keep the world position by default.
            parentTransform = newParent;
            if (newParent is not null) newParent.children.Add(this);
            else if (!isAsset)
            {
                gameObject.sceneHandle = SceneManagement.SceneManager.ActiveHandle;
                Engine.roots.Add(gameObject);
            }
        }

        /// <summary>Finds a child by name, or by a path of names separated by '/'.</summary>
        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.children.Find(c => !c.destroyed && c.gameObject.name == part);
                if (current is null) return null;
            }
            return current;
        }

        public void SetAsLastSibling()
        {
            if (parentTransform is null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Add(this);
        }

        public void SetLocalPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            localPosition = position;
            localRotation = rotation;
        }

        internal virtual void CopyTo(Transform other)
        {
            other.localPosition = localPosition;
            other.localRotation = localRotation;
            other.localScale = localScale;
        }
    }

    /// <summary>Every object's transform; anchoredPosition shares x and y with localPosition.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

        internal override void CopyTo(Transform other)
        {
            base.CopyTo(other);
            ((RectTransform)other).sizeDelta = sizeDelta;
        }
    }
}

namespace UnityEngine
{
    /// <summary>A flat canvas with no scaling: screen points are positions summed down the hierarchy.</summary>
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            var origin = Vector3.zero;
            // Camera, rotation, scale, anchors and pivots are ignored and the result is always
            // true; Unity projects through the camera and can return false.
            for (Transform t = rect; t is not null; t = t.parent) origin = origin + t.localPosition;
            localPoint = new Vector2(screenPoint.x - origin.x, screenPoint.y - origin.y);
            return true;
        }
    }
}

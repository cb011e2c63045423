// Stand-in for the Unity engine's Transform: the hierarchy and real local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Position, rotation and scale of an object, and its place in the hierarchy.</summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

        internal Transform()
        {
        }

        #region Hierarchy

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if ((object)parent == (object)m_Parent)
            {
                return;
            }
            if ((object)parent != null && parent.IsChildOf(this))
            {
                Debug.LogError("Cannot set the parent of '" + name + "' to one of its own children.");
                return;
            }
            GameObject go = m_GameObject;
            bool wasActive = go.activeInHierarchy;
            AttachTo(parent, worldPositionStays);
            bool isActive = go.activeInHierarchy;
            if (isActive && !wasActive)
            {
                Lifecycle.ActivateTree(go);
            }
            else if (wasActive && !isActive)
            {
                Lifecycle.DeactivateTree(go);
            }
        }

        /// <summary>Moves this transform under parent (or to the scene root) without sending messages.</summary>
        internal void AttachTo(Transform parent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = ApproximateWorldScale();

            if ((object)m_Parent != null)
            {
                m_GameObject.m_Scene = root.m_GameObject.m_Scene;
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = parent;
            if ((object)parent != null)
            {
                parent.m_Children.Add(this);
            }

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = (object)parent == null ? new Vector3(1f, 1f, 1f) : parent.ApproximateWorldScale();
                m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        /// <summary>
        /// Multiplies the local scales axis by axis up the parent chain and ignores their
        /// rotations. Under a rotated parent with non-uniform scale, this result, and the local
        /// scale that SetParent keeps, can differ from Unity, which derives world scale from the
        /// full matrix.
        /// </summary>
        private Vector3 ApproximateWorldScale()
        {
            Vector3 scale = m_LocalScale;
            for (Transform t = m_Parent; (object)t != null; t = t.m_Parent)
            {
                scale = new Vector3(scale.x * t.m_LocalScale.x, scale.y * t.m_LocalScale.y, scale.z * t.m_LocalScale.z);
            }
            return scale;
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while ((object)t.m_Parent != null)
                {
                    t = t.m_Parent;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return m_Children[index];
        }

        /// <summary>Finds a child by name, or by a path such as "Child/Grandchild".</summary>
        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.m_Children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if ((object)next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; (object)t != null; t = t.m_Parent)
            {
                if ((object)t == (object)parent)
                {
                    return true;
                }
            }
            return false;
        }

        public int GetSiblingIndex()
        {
            // A root transform reports 0 here, whereas Unity gives its index among the root
            // objects of its scene.
            return (object)m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            // On a root transform this does nothing here, whereas Unity reorders the root objects
            // of the scene.
            if ((object)m_Parent == null)
            {
                return;
            }
            List<Transform> siblings = m_Parent.m_Children;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public IEnumerator GetEnumerator()
        {
            // Enumerates a copy of the child list taken at this call, so children added or removed
            // during the loop are not seen. Unity's enumerator reads the live children by index.
            return m_Children.ToArray().GetEnumerator();
        }

        #endregion

        #region Local and world space

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.LocalToWorldPoint(m_LocalPosition); }
            set { m_LocalPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get
            {
                Quaternion result = m_LocalRotation;
                for (Transform t = m_Parent; (object)t != null; t = t.m_Parent)
                {
                    result = t.m_LocalRotation * result;
                }
                return result;
            }
            set { m_LocalRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return (object)m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
            }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            return LocalToWorldPoint(position);
        }

        private Vector3 LocalToWorldPoint(Vector3 point)
        {
            for (Transform t = this; (object)t != null; t = t.m_Parent)
            {
                Vector3 s = t.m_LocalScale;
                point = t.m_LocalRotation * new Vector3(point.x * s.x, point.y * s.y, point.z * s.z) + t.m_LocalPosition;
            }
            return point;
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 point = (object)m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
            point = Quaternion.Inverse(m_LocalRotation) * (point - m_LocalPosition);
            return new Vector3(Divide(point.x, m_LocalScale.x), Divide(point.y, m_LocalScale.y), Divide(point.z, m_LocalScale.z));
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(rotation) * direction;
        }

        /// <summary>Moves the transform by translation in its own axes.</summary>
        public void Translate(Vector3 translation)
        {
            position = position + TransformDirection(translation);
        }

        /// <summary>Rotates by euler angles (degrees) about the transform's own axes.</summary>
        public void Rotate(Vector3 eulerAngles)
        {
            m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulerAngles);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle));
        }

        /// <summary>The old form: rotates about a world axis through the transform's position, angle in radians.</summary>
        public void RotateAround(Vector3 axis, float angle)
        {
            rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis) * rotation;
        }

        public void LookAt(Transform target)
        {
            Vector3 direction = target.position - position;
            if (direction != Vector3.zero)
            {
                rotation = Quaternion.LookRotation(direction, Vector3.up);
            }
        }

        #endregion

        #region Stand-in helpers

        internal void CopyLocalFrom(Transform source)
        {
            m_LocalPosition = source.m_LocalPosition;
            m_LocalRotation = source.m_LocalRotation;
            m_LocalScale = source.m_LocalScale;
            RectTransform rect = this as RectTransform;
            RectTransform sourceRect = source as RectTransform;
            if ((object)rect != null && (object)sourceRect != null)
            {
                rect.m_AnchorMin = sourceRect.m_AnchorMin;
                rect.m_AnchorMax = sourceRect.m_AnchorMax;
                rect.m_Pivot = sourceRect.m_Pivot;
                rect.m_SizeDelta = sourceRect.m_SizeDelta;
            }
        }

        /// <summary>AddComponent&lt;RectTransform&gt;: the object's Transform is replaced by a RectTransform in place.</summary>
        internal RectTransform ReplaceWithRectTransform()
        {
            RectTransform rect = new RectTransform();
            GameObject go = m_GameObject;
            rect.m_GameObject = go;
            rect.m_Awoken = m_Awoken;
            rect.CopyLocalFrom(this);
            rect.m_Parent = m_Parent;
            if ((object)m_Parent != null)
            {
                List<Transform> siblings = m_Parent.m_Children;
                siblings[siblings.IndexOf(this)] = rect;
            }
            foreach (Transform child in m_Children)
            {
                child.m_Parent = rect;
                rect.m_Children.Add(child);
            }
            m_Children.Clear();
            m_Parent = null;
            go.m_Components[go.m_Components.IndexOf(this)] = rect;
            go.m_Transform = rect;
            m_Destroyed = true;
            return rect;
        }

        #endregion
    }
}

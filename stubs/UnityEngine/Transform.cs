// Stands in for Unity's UnityEngine.Transform and RectTransform: hierarchy and plain positions (no rotation or scale maths).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Parent and children in sibling order. World position is the parents' local positions added up;
    /// rotation and scale are kept as values only.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Vector3 m_LocalScale = new Vector3(1, 1, 1);
        [SerializeField] private Vector3 m_EulerAngles;

        public Transform parent
        {
            get { return parentTransform; }
        }

        /// <summary>
        /// worldPositionStays keeps the world position; otherwise the local position is kept.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays) position = world;
            if (wasActive != gameObject.activeInHierarchy) EngineLoop.ActiveChanged(gameObject, !wasActive);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// A direct child by name, or a path "Child/Grandchild"; inactive ones too. Null if absent.
        /// </summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(children).GetEnumerator();
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 position
        {
            get
            {
                Vector3 p = m_LocalPosition;
                for (Transform t = parentTransform; t != null; t = t.parentTransform)
                {
                    p = new Vector3(p.x + t.m_LocalPosition.x, p.y + t.m_LocalPosition.y, p.z + t.m_LocalPosition.z);
                }
                return p;
            }
            set
            {
                Vector3 origin = parentTransform == null ? new Vector3(0, 0, 0) : parentTransform.position;
                m_LocalPosition = new Vector3(value.x - origin.x, value.y - origin.y, value.z - origin.z);
            }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            m_EulerAngles = new Vector3((m_EulerAngles.x + xAngle) % 360f, (m_EulerAngles.y + yAngle) % 360f, (m_EulerAngles.z + zAngle) % 360f);
        }

        /// <summary>
        /// Takes the place of another transform of the same object (AddComponent of RectTransform).
        /// </summary>
        internal void TakeOver(Transform old)
        {
            m_LocalPosition = old.m_LocalPosition;
            m_LocalScale = old.m_LocalScale;
            m_EulerAngles = old.m_EulerAngles;
        }
    }

    /// <summary>
    /// A UI transform; anchoredPosition is the local x and y here.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}

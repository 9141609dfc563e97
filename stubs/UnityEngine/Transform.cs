// Stands in for the Unity engine: transforms with parent/child TRS, and rect transforms.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Transforms keep local position, rotation and scale and work out world values through the
    /// parent chain on each read. SetParent moves the object between its parent's child list and
    /// the engine's root list, keeps world values when asked, and deactivates or activates the
    /// object when the move changes whether it is active in the hierarchy. Rect transforms keep a
    /// centred pivot, so their world corners come from the position and a size stretched by the
    /// anchors.
    /// </summary>
    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component
    {
        [SerializeField]
        internal Vector3 m_LocalPosition;
        [SerializeField]
        internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField]
        internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : Quaternion.Multiply(m_Parent.rotation, m_LocalRotation); }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Multiply(Quaternion.Inverse(m_Parent.rotation), value); }
        }

        public Vector3 right
        {
            get { return Quaternion.Rotate(rotation, Vector3.right); }
        }

        internal Vector3 TransformPoint(Vector3 p)
        {
            return Vector3.Add(position, Quaternion.Rotate(rotation, Vector3.Scale(lossyScale, p)));
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 local = Quaternion.Rotate(Quaternion.Inverse(rotation), p - position);
            return new Vector3(Divide(local.x, s.x), Divide(local.y, s.y), Divide(local.z, s.z));
        }

        static float Divide(float a, float b)
        {
            return b == 0 ? 0 : a / b;
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (wasActive && newParent != null && !newParent.gameObject.activeInHierarchy)
            {
                Engine.Deactivate(gameObject);
            }
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            else
            {
                Engine.s_Roots.Remove(gameObject);
            }
            m_Parent = newParent;
            if (newParent != null)
            {
                newParent.m_Children.Add(this);
            }
            else
            {
                Engine.s_Roots.Add(gameObject);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            if (!wasActive && gameObject.activeInHierarchy)
            {
                Engine.Activate(gameObject);
            }
        }

        public void Rotate(Vector3 eulers)
        {
            Rotate(eulers, Space.Self);
        }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers.x, eulers.y, eulers.z);
            if (relativeTo == Space.Self)
            {
                m_LocalRotation = Quaternion.Multiply(m_LocalRotation, q);
            }
            else
            {
                rotation = Quaternion.Multiply(q, rotation);
            }
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = Vector3.Add(point, Quaternion.Rotate(q, position - point));
            rotation = Quaternion.Multiply(q, rotation);
        }

        List<Transform> Siblings
        {
            get { return m_Parent != null ? m_Parent.m_Children : null; }
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetSiblingIndex(int index)
        {
            var siblings = Siblings;
            if (siblings == null)
            {
                Engine.s_Roots.Remove(gameObject);
                Engine.s_Roots.Insert(System.Math.Clamp(index, 0, Engine.s_Roots.Count), gameObject);
                return;
            }
            siblings.Remove(this);
            siblings.Insert(System.Math.Clamp(index, 0, siblings.Count), this);
        }
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField]
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField]
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField]
        Vector2 m_SizeDelta = new Vector2(100, 100);

        public Vector2 anchorMin { internal get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { internal get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        // The pivot is the centre, so the anchored position is the local position.
        public Vector2 offsetMin
        {
            set
            {
                Vector2 offset = value - ((Vector2)m_LocalPosition - m_SizeDelta * 0.5f);
                m_SizeDelta = m_SizeDelta - offset;
                Move(offset * 0.5f);
            }
        }

        public Vector2 offsetMax
        {
            set
            {
                Vector2 offset = value - ((Vector2)m_LocalPosition + m_SizeDelta * 0.5f);
                m_SizeDelta = m_SizeDelta + offset;
                Move(offset * 0.5f);
            }
        }

        void Move(Vector2 by)
        {
            m_LocalPosition = new Vector3(m_LocalPosition.x + by.x, m_LocalPosition.y + by.y, m_LocalPosition.z);
        }

        // Size in the parent's units: anchors stretch the size with the parent rect.
        internal Vector2 Size
        {
            get
            {
                var parentRect = m_Parent as RectTransform;
                if (parentRect == null)
                {
                    return m_SizeDelta;
                }
                Vector2 parentSize = parentRect.Size;
                return new Vector2(m_SizeDelta.x + parentSize.x * (m_AnchorMax.x - m_AnchorMin.x), m_SizeDelta.y + parentSize.y * (m_AnchorMax.y - m_AnchorMin.y));
            }
        }

        // Corners in world space: lower left and upper right, rotation left out.
        internal void GetWorldRect(out Vector3 min, out Vector3 max)
        {
            Vector3 scale = m_Parent == null ? Vector3.one : m_Parent.lossyScale;
            Vector2 half = new Vector2(System.Math.Abs(Size.x * scale.x), System.Math.Abs(Size.y * scale.y)) * 0.5f;
            Vector3 centre = position;
            min = new Vector3(centre.x - half.x, centre.y - half.y, centre.z);
            max = new Vector3(centre.x + half.x, centre.y + half.y, centre.z);
        }
    }
}

// Stand-in for Unity's Component, Behaviour, MonoBehaviour, Transform and RectTransform (the transform tree with
// world/local poses), written for this project; no rendering/audio/physics engine.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }

        internal virtual void Attach(GameObject go)
        {
            m_GameObject = go;
            go.m_Components.Add(this);
        }
        internal virtual void ResetForCopy(GameObject go) { m_Destroyed = false; Attach(go); }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => transform.FindInChildren<T>();
        public bool CompareTag(string tag) => m_GameObject.tag == tag;
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && mb.m_Awake && !Engine.s_Building && m_GameObject.activeInHierarchy)
                    Engine.Send(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awake, m_Started;

        internal override void Attach(GameObject go)
        {
            base.Attach(go);
            Engine.s_Behaviours.Add(this);
        }
        internal override void ResetForCopy(GameObject go) { m_Awake = m_Started = false; base.ResetForCopy(go); }

        public Coroutine StartCoroutine(IEnumerator routine) => UnityCoroutines.Start(this, routine);
    }

    public class Transform : Component
    {
        internal Vector3 m_LocalPosition, m_LocalScale = Vector3.one;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value.Normalized(); }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 position
        {
            get => m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = (m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value).Normalized();
        }
        public Vector3 lossyScale => m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);
        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Transform parent => m_Parent;
        public Transform root { get { Transform t = this; while (!(t.m_Parent is null)) t = t.m_Parent; return t; } }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];

        // Keeps world position, rotation and scale; null makes a root.
        public void SetParent(Transform parent)
        {
            if (ReferenceEquals(parent, m_Parent)) return;
            GameObject go = m_GameObject;
            bool was = go.activeInHierarchy, now = go.m_ActiveSelf && (parent is null || parent.m_GameObject.activeInHierarchy);
            Vector3 p = position, s = lossyScale;
            Quaternion r = rotation;
            if (was && !now) Engine.DeactivatePass(go);
            if (m_Parent is null) Engine.s_Roots.Remove(go); else m_Parent.m_Children.Remove(this);
            m_Parent = parent;
            if (parent is null) Engine.s_Roots.Add(go); else parent.m_Children.Add(this);
            position = p;
            rotation = r;
            Vector3 ps = parent is null ? Vector3.one : parent.lossyScale;
            m_LocalScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
            if (was && !now) UnityCoroutines.StopInactive();
            else if (!was && now) Engine.ActivatePass(go, false);
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        // Relative path, one level of direct children per segment, inactive children included.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t.m_Children) if (c.m_GameObject.name == part) { next = c; break; }
                if (next is null) return null;
                t = next;
            }
            return t;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_Parent is null ? q : m_Parent.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = (m_Parent is null ? p : m_Parent.InverseTransformPoint(p)) - m_LocalPosition;
            q = Quaternion.Inverse(m_LocalRotation) * q;
            return new Vector3(Div(q.x, m_LocalScale.x), Div(q.y, m_LocalScale.y), Div(q.z, m_LocalScale.z));
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        internal T FindInChildren<T>()
        {
            foreach (Component c in m_GameObject.m_Components) if (c is T t) return t;
            foreach (Transform ch in m_Children)
            {
                if (!ch.m_GameObject.activeInHierarchy) continue;
                T r = ch.FindInChildren<T>();
                if (r != null) return r;
            }
            return default;
        }
        internal T[] CollectInChildren<T>(bool includeInactive)
        {
            var r = new List<T>();
            Collect(r, includeInactive);
            return r.ToArray();
        }
        void Collect<T>(List<T> r, bool includeInactive)
        {
            foreach (Component c in m_GameObject.m_Components) if (c is T t) r.Add(t);
            foreach (Transform ch in m_Children)
                if (includeInactive || ch.m_GameObject.activeInHierarchy) ch.Collect(r, includeInactive);
        }
    }

    public class RectTransform : Transform
    {
        // UI is a screen overlay: the anchored position is the local (x, y) from the parent's pivot.
        public Vector2 anchoredPosition
        {
            // Unity measures anchoredPosition from the anchors' reference point, so it equals
            // local x, y only when that point lies at the parent's pivot. This stub ignores
            // anchors and pivots and always maps it straight to the local position.
            get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            set => m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }
    }
}

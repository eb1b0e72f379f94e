// Stand-in for Unity's GameObject (tags, activation with Awake/OnEnable passes, components, Find by name or path),
// written for this project; no rendering/audio/physics engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true, m_Prefab, m_KeepOnLoad;
        /// <summary>
        /// Any string is accepted as a tag here, and CompareTag only compares strings. Unity
        /// instead throws when a tag is set that is not defined in the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            transform = rect ? new RectTransform() : new Transform();
            transform.m_GameObject = this;
            m_Components.Add(transform);
            Engine.s_Roots.Add(this);
            if (components != null)
                foreach (Type t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }
        internal GameObject(Transform t, string name)
        {
            this.name = name;
            transform = t;
            t.m_GameObject = this;
            m_Components.Add(t);
        }

        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; ; t = t.m_Parent)
                {
                    GameObject g = t.m_GameObject;
                    if (!g.m_ActiveSelf || g.m_Destroyed) return false;
                    if (t.m_Parent is null) return !g.m_Prefab;
                }
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            if (was) Engine.DeactivatePass(this);
            m_ActiveSelf = value;
            if (was) UnityCoroutines.StopInactive();
            else if (activeInHierarchy) Engine.ActivatePass(this, false);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType);
            c.Attach(this);
            if (c is MonoBehaviour mb && !Engine.s_Building && activeInHierarchy) Engine.Wake(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components) if (c is T t) return t;
            return default;
        }
        public T[] GetComponents<T>()
        {
            var r = new List<T>();
            foreach (Component c in m_Components) if (c is T t) r.Add(t);
            return r.ToArray();
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.CollectInChildren<T>(includeInactive);
        public bool CompareTag(string tag) => this.tag == tag;

        // Only objects active in the hierarchy; "/a/b" starts at a root, "a/b" at any depth.
        public static GameObject Find(string name)
        {
            Transform t = Engine.FindPath(name, false);
            return t is null ? null : t.m_GameObject;
        }
    }
}

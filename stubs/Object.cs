// Stand-in for Unity's UnityEngine.Object (names, Instantiate with in-tree reference remapping, Destroy at frame end,
// DontDestroyOnLoad, fake-null after destroy), written for this project; no rendering/audio/physics engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        internal readonly int m_Id = ++s_NextId;
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name { get => m_Name; set => m_Name = value; }

        public static implicit operator bool(Object o) => !(o is null) && !o.m_Destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object x ? this == x : o == null && !this;
        public override int GetHashCode() => m_Id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, true, position, rotation);
        public static void Destroy(Object obj) { if (obj) Engine.s_PendingDestroy.Add(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A call on a child object marks that child's root to be kept. Unity instead warns
            // that DontDestroyOnLoad only works for root GameObjects and does not apply it.
            if (go) go.transform.root.gameObject.m_KeepOnLoad = true;
        }

        // ---- Instantiate: copy the tree, then remap every field that points inside it ----
        static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        static Object Clone(Object original, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src is null)
            {
                // A plain asset, such as a ScriptableObject, gets only a shallow memberwise copy
                // here, so its arrays, lists and nested objects are shared with the original.
                // Unity instead copies the serialized fields into new storage.
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(src, null, map);
            foreach (var kv in new List<KeyValuePair<object, object>>(map))
                if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, kv.Value, map, typeof(Component));
            clone.name = src.name + "(Clone)";
            Transform t = clone.transform;
            t.m_LocalPosition = setPose ? position : src.transform.position;
            t.m_LocalRotation = setPose ? rotation : src.transform.rotation;
            Engine.s_Roots.Add(clone);
            if (!Engine.s_Building && clone.activeInHierarchy) Engine.ActivatePass(clone, false);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject s, Transform parent, Dictionary<object, object> map)
        {
            Transform st = s.transform;
            Transform t = st is RectTransform ? new RectTransform() : new Transform();
            t.m_LocalPosition = st.m_LocalPosition; t.m_LocalRotation = st.m_LocalRotation; t.m_LocalScale = st.m_LocalScale;
            var g = new GameObject(t, s.name) { tag = s.tag, m_ActiveSelf = s.m_ActiveSelf };
            map[s] = g; map[st] = t;
            if (!(parent is null)) { t.m_Parent = parent; parent.m_Children.Add(t); }
            foreach (Component c in s.m_Components)
            {
                if (c is Transform) continue;
                // MemberwiseClone copies every field of the component, private and non-serialized
                // ones included, and CloneValue then remaps all reference fields. Unity's
                // Instantiate carries over only serialized fields and leaves the rest at their
                // initial values.
                var cc = (Component)c.ShallowCopy();
                cc.ResetForCopy(g);
                map[c] = cc;
            }
            foreach (Transform ch in st.m_Children) CloneTree(ch.gameObject, t, map);
            return g;
        }

        internal static FieldInfo[] FieldsOf(Type t, Type stop)
        {
            if (s_Fields.TryGetValue(t, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (Type k = t; k != null && k != stop && k != typeof(Component) && k != typeof(Behaviour) && k != typeof(MonoBehaviour) && k != typeof(object); k = k.BaseType)
                foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum) list.Add(f);
            return s_Fields[t] = list.ToArray();
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, Type stop)
        {
            foreach (var f in FieldsOf(src.GetType(), stop)) f.SetValue(dst, CloneValue(f.GetValue(src), map));
        }

        // A reference into the copied tree gets its copy; assets and outside objects are kept;
        // arrays and lists are copied (elements remapped), [Serializable] plain classes deep-copied.
        static object CloneValue(object v, Dictionary<object, object> map)
        {
            if (v is null || v is string || v is Delegate || v is Type) return v;
            Type t = v.GetType();
            if (t.IsValueType) return v;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Object) return v;
            if (v is Array a)
            {
                var n = (Array)a.Clone();
                map[v] = n;
                if (!t.GetElementType().IsValueType)
                    for (int i = 0; i < a.Length; i++) n.SetValue(CloneValue(a.GetValue(i), map), i);
                return n;
            }
            if (t.IsGenericType && v is IList l)
            {
                var n = (IList)Activator.CreateInstance(t);
                map[v] = n;
                foreach (var e in l) n.Add(CloneValue(e, map));
                return n;
            }
            if (t.IsGenericType && v is IDictionary d)
            {
                var n = (IDictionary)Activator.CreateInstance(t);
                map[v] = n;
                foreach (DictionaryEntry e in d) n[CloneValue(e.Key, map)] = CloneValue(e.Value, map);
                return n;
            }
            if (!t.IsSerializable || t.Assembly == typeof(object).Assembly) return v;
            object c = s_MemberwiseClone.Invoke(v, null);
            map[v] = c;
            CopyFields(v, c, map, typeof(object));
            return c;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}

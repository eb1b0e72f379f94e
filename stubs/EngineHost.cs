// Stand-in for the Unity engine's player loop and scene manager: the host-side API (EngineHost) that builds scenes,
// registers resources, feeds input and runs frames in Unity's order, and the internal Engine that sends the
// lifecycle messages by reflection. Written for this project; no rendering/audio/physics engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.EventSystems;
using MEC;

namespace UnityEngine
{
    public static class EngineHost
    {
        static string s_DataPath;
        internal static bool s_PointerOverUI;

        public static string DataPath
        {
            get
            {
                if (s_DataPath == null) DataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? "./data";
                return s_DataPath;
            }
            set { s_DataPath = value; Directory.CreateDirectory(value); }
        }
        public static void SetSeed(int seed) => Random.s_Rng = new System.Random(seed);
        public static float FrameTime { get; } = 1f / 30f;
        public static int ScreenWidth { get; } = 1920;
        public static int ScreenHeight { get; } = 1080;
        public static SystemLanguage SystemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool QuitRequested => Engine.s_Quit;

        public static void RegisterScene(string name, Action build) => Engine.s_Scenes[name] = build;
        public static void RegisterResource(string path, Object obj) => Resources.s_Registry[path] = obj;

        // Inside a scene builder: runs the activation pass of go's subtree now (Awake then OnEnable, parents first);
        // the game's code that runs meanwhile sees the engine as at run time.
        public static void Activate(GameObject go)
        {
            bool building = Engine.s_Building;
            Engine.s_Building = false;
            try { Engine.ActivatePass(go, true); }
            finally { Engine.s_Building = building; }
        }

        // Takes a root out of the scene: no messages, invisible to Find, kept across loads; only Instantiate copies it.
        public static void MakePrefab(GameObject root)
        {
            if (!(root.transform.m_Parent is null)) root.transform.SetParent(null);
            root.m_Prefab = true;
            Engine.s_Roots.Remove(root);
            Engine.s_Prefabs.Add(root);
        }

        public static void LoadScene(string name) => Engine.LoadNow(name);
        public static void RunFrame() => Engine.RunFrame();

        public static GameObject FindAny(string path)
        {
            Transform t = Engine.FindPath(path, true);
            return t is null ? null : t.m_GameObject;
        }
        public static IEnumerable<GameObject> SceneRoots => Engine.s_Roots.FindAll(g => g);

        public static void SetButton(string name, bool held)
        {
            if (held == Input.s_Held.Contains(name)) return;
            if (held) { Input.s_Held.Add(name); Input.s_NextDown.Add(name); }
            else { Input.s_Held.Remove(name); Input.s_NextUp.Add(name); }
        }
        public static void SetMousePosition(Vector3 p) => Input.s_NextMouse = p;
        public static void SetPointerOverUI(bool over) => s_PointerOverUI = over;

        public static void SendPointerDown(GameObject go, Vector2 screenPos) => Pointer<IPointerDownHandler>(go, screenPos, (h, e) => h.OnPointerDown(e));
        public static void SendDrag(GameObject go, Vector2 screenPos) => Pointer<IDragHandler>(go, screenPos, (h, e) => h.OnDrag(e));
        public static void SendPointerUp(GameObject go, Vector2 screenPos) => Pointer<IPointerUpHandler>(go, screenPos, (h, e) => h.OnPointerUp(e));
        static void Pointer<T>(GameObject go, Vector2 pos, Action<T, PointerEventData> call)
        {
            var e = new PointerEventData { position = pos };
            foreach (T h in go.GetComponents<T>())
                try { call(h, e); } catch (Exception ex) { Debug.LogException(ex); }
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> s_Roots = new(), s_Prefabs = new();
        internal static readonly List<MonoBehaviour> s_Behaviours = new();
        internal static readonly List<Object> s_PendingDestroy = new();
        internal static readonly Dictionary<string, Action> s_Scenes = new();
        internal static string s_PendingScene;
        internal static bool s_Building, s_Quit;
        internal static int s_FrameCount;
        internal static double s_Time;
        internal static float s_DeltaTime = 1f / 30f;

        // ---- messages by name, public or private, found once per type ----
        sealed class Msg { public MethodInfo m; public int n; }
        static readonly Dictionary<(Type, string), Msg> s_Msgs = new();

        static Msg Find(Type type, string name)
        {
            if (s_Msgs.TryGetValue((type, name), out Msg msg)) return msg;
            for (Type k = type; k != null && k != typeof(MonoBehaviour) && msg == null; k = k.BaseType)
                foreach (MethodInfo m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1) { msg = new Msg { m = m, n = m.GetParameters().Length }; break; }
            return s_Msgs[(type, name)] = msg;
        }
        internal static bool Has(MonoBehaviour mb, string name) => Find(mb.GetType(), name) != null;

        // Exceptions are logged with their stack trace and the frame goes on.
        internal static void Send(MonoBehaviour mb, string name, object arg = null)
        {
            Msg msg = Find(mb.GetType(), name);
            if (msg == null) return;
            try
            {
                object[] args = null;
                if (msg.n == 1)
                {
                    Type pt = msg.m.GetParameters()[0].ParameterType;
                    args = new[] { arg != null && pt.IsInstanceOfType(arg) ? arg : pt.IsValueType ? Activator.CreateInstance(pt) : null };
                }
                object r = msg.m.Invoke(mb, args);
                // Any message that returns an IEnumerator becomes a coroutine here, including
                // Update and Awake, which Unity does not run as coroutines.
                if (r is System.Collections.IEnumerator e && mb.m_GameObject.activeInHierarchy) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        internal static void Wake(MonoBehaviour mb)
        {
            mb.m_Awake = true;
            Send(mb, "Awake");
            if (mb.m_Enabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        // Depth first, parents first: Awake (once) then OnEnable; onlyNew skips components already awake.
        internal static void ActivatePass(GameObject go, bool onlyNew)
        {
            if (s_Building || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                if (!mb.m_Awake) Wake(mb);
                else if (!onlyNew && mb.m_Enabled) Send(mb, "OnEnable");
            }
            foreach (Transform ch in go.transform.m_Children.ToArray()) ActivatePass(ch.m_GameObject, onlyNew);
        }

        // Before go leaves the hierarchy: OnDisable to its awake, enabled components.
        internal static void DeactivatePass(GameObject go)
        {
            if (s_Building || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.m_Awake && mb.m_Enabled && !mb.m_Destroyed && Has(mb, "OnDisable")) Send(mb, "OnDisable");
            foreach (Transform ch in go.transform.m_Children.ToArray()) DeactivatePass(ch.m_GameObject);
        }

        // ---- the frame, in Unity's order ----
        internal static void RunFrame()
        {
            // Each frame advances time by the fixed EngineHost.FrameTime, unlike Unity, where
            // deltaTime is the measured length of the last frame.
            s_DeltaTime = EngineHost.FrameTime;
            s_Time += s_DeltaTime;
            Input.BeginFrame();

            StartPending();
            // Exactly one contact pass and one FixedUpdate run per frame, with the frame step as
            // delta. Unity runs as many fixed steps as its fixed timestep fits into the elapsed
            // time, which may be zero or several.
            Physics.Step();
            SendAll("FixedUpdate");
            Timing.RunSegment(Segment.FixedUpdate, s_DeltaTime);

            StartPending();
            SendAll("Update");
            Timing.RunSegment(Segment.Update, s_DeltaTime);
            UnityCoroutines.Run();
            Timing.RunSegment(Segment.RealtimeUpdate, s_DeltaTime);

            Animator.FireEvents();

            SendAll("LateUpdate");
            Timing.RunSegment(Segment.LateUpdate, s_DeltaTime);

            FlushDestroys();
            if (s_PendingScene != null) { string n = s_PendingScene; s_PendingScene = null; LoadNow(n); }
            s_FrameCount++;
        }

        // a script's Start comes before its first physics message, FixedUpdate and Update
        static void StartPending()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Awake && !mb.m_Started && !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.activeInHierarchy)
                {
                    mb.m_Started = true;
                    Send(mb, "Start");
                }
        }

        static void SendAll(string name)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Started && !mb.m_Destroyed && mb.m_Enabled && Has(mb, name) && mb.m_GameObject.activeInHierarchy) Send(mb, name);
        }

        // ---- destroy at frame end ----
        internal static void FlushDestroys()
        {
            while (s_PendingDestroy.Count > 0)
            {
                Object[] list = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            if (o is GameObject go)
            {
                DeactivatePass(go);
                Transform t = go.transform;
                if (t.m_Parent is null) { s_Roots.Remove(go); s_Prefabs.Remove(go); }
                else t.m_Parent.m_Children.Remove(t);
                Kill(go);
                UnityCoroutines.StopInactive();
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.m_Awake && mb.m_Enabled && mb.m_GameObject.activeInHierarchy && Has(mb, "OnDisable")) Send(mb, "OnDisable");
                    if (mb.m_Awake) Send(mb, "OnDestroy");
                    s_Behaviours.Remove(mb);
                    UnityCoroutines.StopOwner(mb);
                }
                c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else if (!(o is Component)) o.m_Destroyed = true;
        }

        static void Kill(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.m_Awake) Send(mb, "OnDestroy");
            foreach (Component c in go.m_Components)
            {
                c.m_Destroyed = true;
                if (c is MonoBehaviour mb) s_Behaviours.Remove(mb);
            }
            go.m_Destroyed = true;
            foreach (Transform ch in go.transform.m_Children.ToArray()) Kill(ch.m_GameObject);
        }

        // ---- scenes ----
        internal static void LoadNow(string name)
        {
            if (!s_Scenes.TryGetValue(name, out Action build)) { Debug.LogError("Scene '" + name + "' is not registered"); return; }
            foreach (GameObject root in s_Roots.ToArray()) if (!root.m_KeepOnLoad) s_PendingDestroy.Add(root);
            FlushDestroys();
            s_Building = true;
            try { build(); }
            finally { s_Building = false; }
            foreach (GameObject root in s_Roots.ToArray()) if (root) ActivatePass(root, true);
        }

        // ---- finding ----
        internal static IEnumerable<Transform> AllSceneTransforms(bool includeInactive)
        {
            var stack = new Stack<Transform>();
            for (int i = s_Roots.Count - 1; i >= 0; i--) stack.Push(s_Roots[i].transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (t.m_GameObject.m_Destroyed || (!includeInactive && !t.m_GameObject.m_ActiveSelf)) continue;
                yield return t;
                for (int i = t.m_Children.Count - 1; i >= 0; i--) stack.Push(t.m_Children[i]);
            }
        }

        // "/a/b" from a root; "a/b" starting at any depth.
        internal static Transform FindPath(string path, bool includeInactive)
        {
            bool rooted = path.StartsWith("/");
            string[] parts = path.TrimStart('/').Split('/');
            foreach (Transform t in AllSceneTransforms(includeInactive))
            {
                if (rooted && !(t.m_Parent is null)) continue;
                if (t.m_GameObject.name != parts[0]) continue;
                Transform cur = t;
                for (int i = 1; i < parts.Length && !(cur is null); i++)
                {
                    Transform next = null;
                    foreach (Transform c in cur.m_Children)
                        if (c.m_GameObject.name == parts[i] && (includeInactive || c.m_GameObject.m_ActiveSelf)) { next = c; break; }
                    cur = next;
                }
                if (!(cur is null)) return cur;
            }
            return null;
        }
    }
}

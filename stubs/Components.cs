// Stand-in for Unity's components and assets: Camera, Light, Skybox, Renderer, SpriteRenderer, Material, Shader,
// Texture, AudioClip, Sprite, Font, Animator (parameters and host-attached animation events), AudioSource,
// Rigidbody, Collider/SphereCollider, Collision (sphere-contact messages) and Terrain, written for this project;
// no rendering/audio/physics engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        public Shader(string name) { this.name = name; }
        /// <summary>
        /// Unity's Shader.Find returns null for a shader it cannot find. This stub never does; it
        /// builds a new Shader for any name.
        /// </summary>
        public static Shader Find(string name) => new Shader(name);
    }
    public class Texture : Object { public Texture(string name) { this.name = name; } }
    public class Texture2D : Texture { public Texture2D(string name) : base(name) { } }
    public class AudioClip : Object { public AudioClip(string name) { this.name = name; } }
    public class Sprite : Object { public Sprite(string name) { this.name = name; } }
    public class Font : Object { public Font(string name) { this.name = name; } }

    // Keeps each value under its property name; color is "_Color".
    public class Material : Object
    {
        internal readonly Dictionary<string, object> m_Values = new();
        public Material(string name) { this.name = name; }
        internal Material(Material src) { name = src.name + " (Instance)"; shader = src.shader; foreach (var kv in src.m_Values) m_Values[kv.Key] = kv.Value; }
        public Shader shader { get; set; }
        public Color color { get => m_Values.TryGetValue("_Color", out object c) ? (Color)c : Color.white; set => m_Values["_Color"] = value; }
        public void SetTexture(string name, Texture value) => m_Values[name] = value;
        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetColor(string name, Color value) => m_Values[name] = value;
        public void SetTextureScale(string name, Vector2 value) => m_Values[name + "_ST"] = value;
    }

    public class Camera : Behaviour
    {
        public float farClipPlane { get; set; } = 1000f;
        // The enabled Camera on an active scene object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Transform t in Engine.AllSceneTransforms(false))
                    if (t.m_GameObject.tag == "MainCamera")
                        foreach (Component c in t.m_GameObject.m_Components) if (c is Camera cam && cam.m_Enabled) return cam;
                return null;
            }
        }
    }
    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }
    public class Skybox : Behaviour { public Material material { get; set; } }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        bool m_Instanced;
        public bool enabled { get; set; } = true;
        // Like Unity, reading material(s) gives this renderer its own copies of the shared materials.
        public Material[] materials
        {
            get
            {
                if (!m_Instanced) { m_Instanced = true; for (int i = 0; i < m_Materials.Length; i++) if (m_Materials[i]) m_Materials[i] = new Material(m_Materials[i]); }
                return (Material[])m_Materials.Clone();
            }
        }
        public Material material
        {
            get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; m_Instanced = false; }
        }
        internal override void ResetForCopy(GameObject go) { m_Instanced = false; base.ResetForCopy(go); }
    }
    public class SpriteRenderer : Renderer { public Sprite sprite { get; set; } }

    public class AudioSource : Behaviour
    {
        float m_Volume = 1f;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying becomes true for any set clip and stays true until Stop. In Unity it turns
        /// false on its own once a non-looping clip ends.
        /// </summary>
        public void Play() => isPlaying = clip;
        public void Stop() => isPlaying = false;
        internal AudioClip m_OneShot;
        public void PlayOneShot(AudioClip clip) => m_OneShot = clip;  // no sound plays: the clip is recorded
    }

    // Parameters by hash; the host attaches events that stand in for the animation clips' events.
    public class Animator : Behaviour
    {
        sealed class AnimEvent { public int hash; public float delay; public string method; }
        sealed class Pending { public Animator anim; public AnimEvent ev; public double at; }
        static readonly List<Pending> s_Pending = new();
        Dictionary<int, bool> m_Bools = new();
        Dictionary<int, int> m_Ints = new();
        List<AnimEvent> m_Events = new();

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char ch in name) { h ^= ch; h *= 16777619; }
            return (int)h;
        }
        /// <summary>
        /// Any id is accepted and stored here. Unity instead warns when the controller has no such
        /// parameter.
        /// </summary>
        public void SetBool(int id, bool value)
        {
            bool old = GetBool(id);
            m_Bools[id] = value;
            if (old != value) Changed(id);
        }
        public bool GetBool(int id) => m_Bools.TryGetValue(id, out bool v) && v;
        public void SetInteger(int id, int value) => m_Ints[id] = value;
        public int GetInteger(int id) => m_Ints.TryGetValue(id, out int v) ? v : 0;

        public void AddEvent(string parameter, float delay, string method) =>
            m_Events.Add(new AnimEvent { hash = StringToHash(parameter), delay = delay, method = method });

        bool Holds(AnimEvent e) => GetBool(e.hash);
        void Changed(int id)
        {
            s_Pending.RemoveAll(p => p.anim == (object)this && p.ev.hash == id && !Holds(p.ev));
            foreach (AnimEvent e in m_Events)
                if (e.hash == id && Holds(e)) s_Pending.Add(new Pending { anim = this, ev = e, at = Engine.s_Time + e.delay });
        }

        // Runs between the Update and LateUpdate phases.
        internal static void FireEvents()
        {
            foreach (Pending p in s_Pending.ToArray())
            {
                if (p.at > Engine.s_Time + 1e-5) continue;
                s_Pending.Remove(p);
                Animator a = p.anim;
                if (!a || !a.m_Enabled || !a.m_GameObject.activeInHierarchy || !a.Holds(p.ev)) continue;
                foreach (Component c in a.m_GameObject.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awake) Engine.Send(mb, p.ev.method);
            }
        }
    }

    /// <summary>
    /// Unlike Unity's Rigidbody, nothing here moves a body: there is no gravity, velocity or mass,
    /// only two flags.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
    }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }
        internal override void Attach(GameObject go) { base.Attach(go); Physics.s_Colliders.Add(this); }
    }
    public class SphereCollider : Collider { public float radius { get; set; } = 0.5f; }

    public class Collision
    {
        internal Collision(GameObject other) { gameObject = other; }
        public GameObject gameObject { get; }
    }

    // Sphere contacts between colliders on different roots, sent once per FixedUpdate phase.
    internal static class Physics
    {
        internal static readonly List<Collider> s_Colliders = new();
        static Dictionary<(int, int), (Collider a, Collider b, bool trigger)> s_Contacts = new();

        static Rigidbody BodyOf(Collider c)
        {
            for (Transform t = c.transform; !(t is null); t = t.m_Parent)
            {
                Rigidbody rb = t.m_GameObject.GetComponent<Rigidbody>();
                if (!(rb is null)) return rb;
            }
            return null;
        }

        internal static void Step()
        {
            s_Colliders.RemoveAll(c => c.m_Destroyed);
            var live = new List<(Collider c, Rigidbody rb, Vector3 p, float r, Transform root)>();
            foreach (Collider c in s_Colliders)
            {
                // Only SphereCollider takes part in contacts, whereas Unity also tests box,
                // capsule, mesh and other colliders.
                if (!(c is SphereCollider sc) || !c.m_GameObject.activeInHierarchy) continue;
                Rigidbody rb = BodyOf(c);
                if (!(rb is null) && !rb.detectCollisions) continue;
                Vector3 s = c.transform.lossyScale;
                live.Add((c, rb, c.transform.position, sc.radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))), c.transform.root));
            }
            var now = new Dictionary<(int, int), (Collider a, Collider b, bool trigger)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    var a = live[i]; var b = live[j];
                    if (a.root == (object)b.root || (a.rb is null && b.rb is null)) continue;
                    float rr = a.r + b.r;
                    if ((a.p - b.p).sqrMagnitude < rr * rr) now[(a.c.m_Id, b.c.m_Id)] = (a.c, b.c, a.c.isTrigger || b.c.isTrigger);
                }
            var before = s_Contacts;
            s_Contacts = now;
            foreach (var kv in now) Send(kv.Value.a, kv.Value.b, kv.Value.trigger, before.ContainsKey(kv.Key) ? "Stay" : "Enter");
            foreach (var kv in before)
                if (!now.ContainsKey(kv.Key) && kv.Value.a && kv.Value.b) Send(kv.Value.a, kv.Value.b, kv.Value.trigger, "Exit");
        }

        static void Send(Collider a, Collider b, bool trigger, string phase)
        {
            Rigidbody ra = BodyOf(a), rb = BodyOf(b);
            GameObject oa = ra is null ? a.m_GameObject : ra.m_GameObject, ob = rb is null ? b.m_GameObject : rb.m_GameObject;
            if (trigger)
            {
                To(a.m_GameObject, "OnTrigger" + phase, b);
                if (oa != (object)a.m_GameObject) To(oa, "OnTrigger" + phase, b);
                To(b.m_GameObject, "OnTrigger" + phase, a);
                if (ob != (object)b.m_GameObject) To(ob, "OnTrigger" + phase, a);
            }
            else
            {
                To(oa, "OnCollision" + phase, new Collision(ob));
                To(ob, "OnCollision" + phase, new Collision(oa));
            }
        }
        static void To(GameObject go, string message, object arg)
        {
            if (!go || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.m_Awake && !mb.m_Destroyed) Engine.Send(mb, message, arg);
        }
    }

    public class Terrain : Behaviour
    {
        // Enabled Terrains on active scene objects.
        public static Terrain[] activeTerrains
        {
            get
            {
                var r = new List<Terrain>();
                foreach (Transform t in Engine.AllSceneTransforms(false))
                    foreach (Component c in t.m_GameObject.m_Components) if (c is Terrain tr && tr.m_Enabled) r.Add(tr);
                return r.ToArray();
            }
        }
        // The host's terrains are flat at height 0.
        public float SampleHeight(Vector3 worldPosition) => 0f;
    }
}

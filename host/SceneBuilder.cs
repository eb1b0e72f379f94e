// The engine's part: builds in code the scenes, prefabs and Resources of shared/SCENE.md.
// This file: helpers, the bootstrap scene and the roots of scDino in their activation order (SCENE.md §2, §7).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DINO = GameManager.DINO_IDX;

static partial class SceneBuilder
{
    /// <summary>
    /// Program loads this name first, through Register.
    /// </summary>
    public const string BootScene = "Bootstrap";

    public static void Register()
    {
        // The boot scene is a single StartLoading object; scDino is made by BuildDino.
        EngineHost.RegisterScene(BootScene, () => new GameObject("StartLoading", typeof(StartLoading)));
        EngineHost.RegisterScene("scDino", BuildDino);
    }

    // ---- placeholder art: one blank asset per role name, shared by every field that names it
    static readonly Dictionary<string, UnityEngine.Object> assets = new Dictionary<string, UnityEngine.Object>();
    static T Asset<T>(string name) where T : UnityEngine.Object
    {
        // The cache is keyed by the full name, so every request for one name returns the one
        // object made first, built by passing the name to T's constructor. A name must always be
        // asked for with the same type, or this cast throws.
        if (!assets.TryGetValue(name, out UnityEngine.Object a)) assets[name] = a = (T)Activator.CreateInstance(typeof(T), name);
        return (T)a;
    }
    /// <summary>
    /// The prefixes keep kinds apart: Spr("X") is "spr_X" and Tex("X") is "tex_X", while clips use
    /// the bare name.
    /// </summary>
    static Sprite Spr(string name) { return Asset<Sprite>("spr_" + name); }
    static AudioClip Clip(string name) { return Asset<AudioClip>(name); }
    static Texture2D Tex(string name) { return Asset<Texture2D>("tex_" + name); }
    /// <summary>
    /// Sprs("Alarm", "Alert", "Panic") gives spr_Alarm_Alert and spr_Alarm_Panic, in the order
    /// given.
    /// </summary>
    static Sprite[] Sprs(string prefix, params string[] names) { return Array.ConvertAll(names, n => Spr(prefix + "_" + n)); }
    /// <summary>
    /// Sprs("Arrows", 4) gives spr_Arrows_0 to spr_Arrows_3.
    /// </summary>
    static Sprite[] Sprs(string prefix, int count) { return Sprs(prefix, Nums(count)); }
    static AudioClip[] Clips(string prefix, params string[] names) { return Array.ConvertAll(names, n => Clip(prefix + "_" + n)); }
    static Texture2D[] Texs(string prefix, int count) { return Array.ConvertAll(Nums(count), n => Tex(prefix + "_" + n)); }
    /// <summary>
    /// Nums(3) is "0", "1", "2", the suffixes used by the counted helpers.
    /// </summary>
    static string[] Nums(int count) { string[] s = new string[count]; for (int i = 0; i < count; i++) s[i] = i.ToString(); return s; }
    static string[] Names<E>() where E : struct, Enum { return Enum.GetNames<E>(); }
    /// <summary>
    /// The first 15 names of DINO_IDX in declaration order, each giving spr_Faces_&lt;NAME&gt;.
    /// </summary>
    static Sprite[] Faces() { return Sprs("Faces", Names<DINO>()[..15]); } // by DINO_IDX, PLAYER left out

    // ---- objects
    // A 3D object under parent at local position pos.
    static GameObject Obj(string name, Transform parent, Vector3 pos, params Type[] comps)
    {
        GameObject go = new GameObject(name, comps);
        // Parenting comes before the position is set, so pos is relative to the parent rather than
        // kept as a world position.
        if (parent != null) go.transform.SetParent(parent);
        go.transform.localPosition = pos;
        return go;
    }
    static GameObject Obj(string name, Transform parent, params Type[] comps) { return Obj(name, parent, Vector3.zero, comps); }
    /// <summary>
    /// Off hands back the same object so it can wrap a creation call.
    /// </summary>
    static GameObject Off(GameObject go) { go.SetActive(false); return go; }

    // A UI object (RectTransform) at a '/' path below parent: missing segments are made, each new one with the
    // components its prefix implies (Btn_: Image + Button, Txt_/Num_: Text, Img_: Image, "Txt": Text + Outline);
    // the last one also gets comps. Returns the last segment.
    static GameObject UI(string path, Transform parent, params Type[] comps)
    {
        string[] segs = path.Split('/');
        Transform cur = parent;
        for (int i = 0; i < segs.Length; i++)
        {
            Transform found = cur == null ? null : cur.Find(segs[i]);
            // Existing segments are reused only on the way down; the last segment is always made
            // new, even when one of that name exists, so UI("A/B", p) called twice gives one A
            // holding two B children.
            if (found != null && i < segs.Length - 1) { cur = found; continue; }
            List<Type> types = new List<Type> { typeof(RectTransform) };
            string n = segs[i];
            if (n.StartsWith("Btn_")) { types.Add(typeof(Image)); types.Add(typeof(Button)); }
            else if (n.StartsWith("Txt_") || n.StartsWith("Num_")) types.Add(typeof(Text));
            else if (n.StartsWith("Img_")) types.Add(typeof(Image));
            else if (n == "Txt") { types.Add(typeof(Text)); types.Add(typeof(Outline)); }
            // comps are added only to the last segment, skipping any type its prefix already
            // added; Panel_Option has no prefix, so it gets Button and Image only from comps.
            if (i == segs.Length - 1) foreach (Type t in comps) if (!types.Contains(t)) types.Add(t);
            GameObject go = new GameObject(n, types.ToArray());
            if (cur != null) go.transform.SetParent(cur);
            go.transform.localPosition = Vector3.zero;
            Button b = go.GetComponent<Button>();
            // A Button is pointed at the Image on its own object.
            if (b != null) b.image = go.GetComponent<Image>();
            cur = go.transform;
        }
        return cur.gameObject;
    }
    /// <summary>
    /// Paths are made in order, so a later path can pass through segments an earlier one created.
    /// </summary>
    static void UIs(Transform parent, params string[] paths) { foreach (string p in paths) UI(p, parent); }
    static T C<T>(GameObject go) where T : Component { return go.GetComponent<T>(); }
    /// <summary>
    /// root.Find must succeed: a path that was never built gives null and the call throws.
    /// </summary>
    static T C<T>(Transform root, string path) where T : Component { return root.Find(path).GetComponent<T>(); }
    static T[] Cs<T>(Transform root, params string[] paths) where T : Component { return Array.ConvertAll(paths, p => C<T>(root, p)); }
    /// <summary>
    /// Paths("Btn_Buy_{0}/Txt_Amount", 2) gives Btn_Buy_0/Txt_Amount and Btn_Buy_1/Txt_Amount.
    /// </summary>
    static string[] Paths(string format, int count) { return Array.ConvertAll(Nums(count), i => string.Format(format, i)); }

    static SphereCollider Col(GameObject go, float radius, bool trigger = false)
    {
        SphereCollider c = go.AddComponent<SphereCollider>();
        c.radius = radius;
        c.isTrigger = trigger;
        return c;
    }
    static Renderer Rend<R>(GameObject go, string material) where R : Renderer
    {
        R r = go.AddComponent<R>();
        // Each call makes a new material named "mat_" + material; unlike Asset, nothing is shared.
        r.material = new Material("mat_" + material);
        return r;
    }
    static SkinChanger Skin(GameObject mesh, string owner, int textures, bool auto)
    {
        Rend<Renderer>(mesh, owner);
        SkinChanger s = mesh.AddComponent<SkinChanger>();
        // The textures are tex_<owner>_0 to tex_<owner>_<textures-1>; every skin shares the one
        // noise texture.
        s.m_Textures = Texs(owner, textures);
        s.isAutoChange = auto;
        s.noiseTexture = Tex("Noise");
        return s;
    }

    // ---- scDino
    static void BuildDino()
    {
        // Prefabs and Resources first: they take no part in the scene and Terrains.Awake loads Terrain_0 at once.
        Prefabs p = BuildPrefabs();

        // 1. camera, light, event system
        GameObject cam = Obj("Main Camera", null, new Vector3(81.5f, 60f, 81.5f), typeof(Camera), typeof(Skybox));
        // The camera is tagged MainCamera, the tag Camera.main looks for.
        cam.tag = "MainCamera";
        FollowTarget follow = cam.AddComponent<FollowTarget>();
        // One clip per BGM_IDX name, in the enum's order.
        follow.audioClips = Clips("BGM", Names<FollowTarget.BGM_IDX>());
        // Five new skybox materials, mat_Skybox_0 to mat_Skybox_4.
        follow.mat_Skyboxes = Array.ConvertAll(Nums(5), i => new Material("mat_Skybox_" + i));
        GameObject light = Obj("Directional Light", null, new Vector3(0f, 100f, 0f), typeof(Light));
        GameObject events = Obj("EventSystem", null, typeof(EventSystem));

        // 2. the player and its babies (roots; the babies start inactive)
        GameObject[] babies = new GameObject[4];
        // Baby(i) hands back each baby already inactive.
        for (int i = 0; i < 4; i++) babies[i] = Baby(i);
        // The splash prefab is handed to the player for its sound manager.
        GameObject player = Player(p.Splash);

        // 3. the UI
        GameObject canvas = Canvas(p.ImgDino);
        Transform ui = canvas.transform;
        // The player's UI references are filled in only after Canvas has run, because they point
        // at objects inside it; each ui.Find path must exist.
        PlayerManager pm = C<PlayerManager>(player);
        pm.obj_Babies = babies;
        pm.obj_TextEffect = ui.Find("Page_InGame/Eff_TextEffect").gameObject;
        pm.obj_Invincible = ui.Find("Page_InGame/Panel_Invincible").gameObject;
        pm.obj_GameOver = ui.Find("Panel_GameOver").gameObject;
        pm.obj_AskContinue = ui.Find("Pop_AskContinue").gameObject;
        pm.obj_CountWait = ui.Find("Pop_CountWait").gameObject;

        // 4. GameManager
        GameObject gm = Obj("GameManager", null, typeof(GameManager), typeof(GPG));
        GameManager g = C<GameManager>(gm);
        g.prefab_Dinosaurs = p.Dinosaurs;
        g.prefab_Pack = p.Pack;
        g.prefab_Items = p.Items;
        g.prefab_Jewel = p.Jewel;
        // Two fonts, in the order Chinese, Korean.
        g.m_Fonts = new Font[] { Asset<Font>("font_Chinese"), Asset<Font>("font_Korean") };

        // 6. the rest of the roots
        GameObject uiManager = Obj("UI Manager", null, typeof(UIManager), typeof(UISoundManager), typeof(AudioSource));
        // One UI clip per UISOUND_IDX name.
        C<UISoundManager>(uiManager).snd_UI = Clips("UI", Names<UISoundManager.UISOUND_IDX>());

        GameObject digits = Obj("Eff_DamageDigits", null, typeof(DamageDigitCtrl));
        C<DamageDigitCtrl>(digits).spr_Texts = Sprs("Texts", "Kill", "Critical", "Miss");
        // Seven digit slots, each with a sprite TextEffect and two TextMeshPro children,
        // DamageDigits and ComboDigits.
        for (int i = 0; i < 7; i++)
        {
            GameObject d = Obj("DamageDigits_" + i, digits.transform);
            Rend<SpriteRenderer>(Obj("TextEffect", d.transform), "TextEffect");
            Obj("DamageDigits", d.transform, typeof(TMPro.TextMeshPro));
            Obj("ComboDigits", d.transform, typeof(TMPro.TextMeshPro));
        }
        GameObject blood = Obj("Eff_BloodSplash", null, typeof(BloodSplashCtrl));
        // Seven splash children under the blood effect.
        for (int i = 0; i < 7; i++) Obj("Blood_Splash02_" + i, blood.transform);

        GameObject terrains = Obj("Terrains", null, typeof(TerrainManager));
        // 11 matches the 11 by 11 grid of Terrain_0 to Terrain_120 made in BuildPrefabs.
        C<TerrainManager>(terrains).m_iWidth = 11;
        // The lobby dinosaur stands where the player starts, at (64, 0, 64).
        GameObject lobbyDino = Obj("Lobby_Dino", null, new Vector3(64f, 0f, 64f), typeof(DinoSpinner));
        GameObject opening = Obj("Eff_Opening", null, typeof(EffectManager), typeof(AudioSource));
        C<EffectManager>(opening).snd_Effect = Clip("Snd_Opening");
        C<EffectManager>(opening).m_fTime_Duration = 3f;

        // Activation in the order of SCENE.md §7.2
        foreach (GameObject go in new[] { cam, light, events, player }) EngineHost.Activate(go);
        // Page_InGame and Page_Result are switched off while the canvas and then GameManager are
        // activated, then switched back on and activated on their own, so these two pages come
        // after GameManager while the rest of the canvas comes before it.
        GameObject inGame = ui.Find("Page_InGame").gameObject, result = ui.Find("Page_Result").gameObject;
        inGame.SetActive(false);
        result.SetActive(false);
        EngineHost.Activate(canvas);
        EngineHost.Activate(gm);
        inGame.SetActive(true);
        result.SetActive(true);
        EngineHost.Activate(inGame);
        EngineHost.Activate(result);
        // The remaining roots follow in this order.
        foreach (GameObject go in new[] { uiManager, digits, blood, terrains, lobbyDino, opening }) EngineHost.Activate(go);
    }

    static GameObject Player(GameObject splash)
    {
        // The player starts at (64, 0, 64), tagged TREX, with a solid sphere collider of radius 2.
        GameObject player = Obj("Player", null, new Vector3(64f, 0f, 64f), typeof(PlayerManager), typeof(PlayerDamageCtrl), typeof(Rigidbody));
        player.tag = "TREX";
        C<PlayerDamageCtrl>(player).isPlayer = true;
        Col(player, 2f);

        GameObject model = Obj("Model", player.transform, typeof(Animator));
        foreach (string fx in new[] { "Effect16_Explosion", "Effect14", "Blood_Splash_Sphere" }) Obj(fx, model.transform);
        GameObject jaw = Obj("Jaw", model.transform, new Vector3(0f, 2f, 3f));
        // The jaw's collider is a trigger, so bites detect overlaps without pushing.
        Col(jaw, 1f, true);
        Skin(Obj("Mesh", model.transform), "Player", 4, false);

        PlayerSoundMgr snd = model.AddComponent<PlayerSoundMgr>();
        snd.isPlayer = true;
        string[] sounds = Names<PlayerSoundMgr.SOUND_IDX>();
        // Clips are made for every SOUND_IDX name but the last.
        snd.Snd_Player = Clips("Snd_Player", sounds[..^1]);
        snd.myJaw = jaw;
        snd.prefab_Splash = splash;

        Animator anim = C<Animator>(model);
        // Each event pairs an animation state and a time with a method name: a bite checks for a
        // hit at 0.3 and ends at 0.6.
        anim.AddEvent("isBite", 0.3f, "check_Biting");
        anim.AddEvent("isBite", 0.6f, "end_Biting");
        anim.AddEvent("isHold", 2.0f, "end_Holding");
        anim.AddEvent("isDodge", 0.5f, "end_Dodging");
        anim.AddEvent("isJump", 0.8f, "set_Shockwave");
        return player;
    }

    static GameObject Baby(int i)
    {
        // Babies stand in a row at z = 58: x = 58, 62, 66 and 70 for i = 0 to 3.
        GameObject baby = Obj("Baby_Tyranno_" + i, null, new Vector3(58f + 4f * i, 0f, 58f),
            typeof(BabyManager), typeof(PlayerDamageCtrl), typeof(Rigidbody));
        baby.tag = "BABY";
        Col(baby, 1.5f);
        Rend<SpriteRenderer>(Obj("Mark_Alarm", baby.transform, new Vector3(0f, 3f, 0f)), "Mark_Alarm");

        GameObject model = Obj("Model", baby.transform, typeof(Animator));
        GameObject jaw = Obj("Jaw", model.transform, new Vector3(0f, 1f, 1.5f), typeof(ActionBabyAttack));
        Col(jaw, 1f, true);
        Skin(Obj("Mesh", model.transform), "Baby", 4, false);
        // Both extras start inactive.
        GameObject extra1 = Off(Obj("Extra1", model.transform)), extra2 = Off(Obj("Extra2", model.transform));

        PlayerSoundMgr snd = model.AddComponent<PlayerSoundMgr>();
        snd.isPlayer = false;
        snd.myJaw = jaw;
        // A baby's sound manager gets no clips; its own sounds go on BabyManager below.
        snd.Snd_Player = new AudioClip[0];

        BabyManager b = C<BabyManager>(baby);
        b.m_iBabyIndex = i;
        b.m_fOffsetY = 0f;
        b.myJaw = jaw;
        b.obj_Extra1 = extra1;
        b.obj_Extra2 = extra2;
        b.Snd_Attack = Clip("Snd_Baby_Attack");
        b.Snd_Walk = Clip("Snd_Baby_Walk");
        b.Snd_Die = Clip("Snd_Baby_Die");
        C<PlayerDamageCtrl>(baby).isPlayer = false;

        Animator anim = C<Animator>(model);
        anim.AddEvent("isBite", 0.3f, "check_Biting");
        anim.AddEvent("isBite", 0.6f, "end_Biting");
        // The baby is switched off before it is returned.
        return Off(baby);
    }
}

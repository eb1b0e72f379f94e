// The engine's part: the prefabs and the Resources Terrain_0..120 of scDino (SCENE.md §5).
using System;
using UnityEngine;
using UnityEngine.UI;
using DINO = GameManager.DINO_IDX;
using ITEM = GameManager.ITEM_IDX;

static partial class SceneBuilder
{
    /// <summary>
    /// Prefabs carries what BuildPrefabs makes to the builders that hand it to scene objects.
    /// </summary>
    class Prefabs
    {
        public GameObject[] Dinosaurs;
        public GameObject Pack, Jewel, ImgDino, Splash;
        public GameObject[] Items;
    }

    /// <summary>
    /// Prefab marks the object and hands it back, so it can wrap a construction.
    /// </summary>
    static GameObject Prefab(GameObject root) { EngineHost.MakePrefab(root); return root; }

    static Prefabs BuildPrefabs()
    {
        Prefabs p = new Prefabs();
        p.Dinosaurs = new GameObject[15];
        // Prefab i is built from (DINO)i for i = 0 to 14, so prefab_Dinosaurs is indexed by
        // DINO_IDX value.
        for (int i = 0; i < 15; i++) p.Dinosaurs[i] = Prefab(Dinosaur((DINO)i));
        p.Pack = Prefab(new GameObject("Pack", typeof(PackManager)));
        // The items are in the order eggs, then mushroom.
        p.Items = new GameObject[] { Prefab(Item("Item_Eggs", ITEM.EGGS)), Prefab(Item("Item_Mushroom", ITEM.MUSHROOM)) };

        // The jewel is finished (index, trigger collider and mesh) before it is made a prefab.
        p.Jewel = new GameObject("Jewel", typeof(JewelSpinner));
        C<JewelSpinner>(p.Jewel).m_iItemIndex = ITEM.JEWEL;
        Col(p.Jewel, 1.5f, true);
        Rend<Renderer>(Obj("Mesh", p.Jewel.transform), "Jewel");
        Prefab(p.Jewel);

        p.ImgDino = Prefab(new GameObject("Img_Dino", typeof(RectTransform), typeof(Image)));
        p.Splash = Prefab(new GameObject("Eff_Splash"));

        // Tiles are registered as Resources named Terrain_0 to Terrain_120.
        for (int n = 0; n < 121; n++) EngineHost.RegisterResource("Terrain_" + n, Prefab(TerrainTile(n)));
        return p;
    }

    static GameObject Item(string name, ITEM index)
    {
        GameObject item = new GameObject(name, typeof(ItemCtrl));
        C<ItemCtrl>(item).m_iItemIndex = index;
        Col(item, 1.5f, true);
        Rend<Renderer>(Obj("Mesh", item.transform), name);
        return item;
    }

    static GameObject TerrainTile(int n)
    {
        // n / 11 picks the x column and n % 11 the z row, each shifted by -5 and spaced 128 apart:
        // n = 0 lies at (-640, 0, -640), n = 60 at (0, 0, 0) and n = 120 at (640, 0, 640).
        GameObject t = Obj("Terrain_" + n, null, new Vector3((n / 11 - 5) * 128f, 0f, (n % 11 - 5) * 128f), typeof(Terrain));
        // Only the listed tiles get a Water child at (64, 0.8, 64).
        if (Array.IndexOf(new[] { 5, 16, 27, 37, 48, 59, 70, 81, 92, 103, 114 }, n) >= 0) Obj("Water", t.transform, new Vector3(64f, 0.8f, 64f));
        return t;
    }

    static GameObject Dinosaur(DINO idx)
    {
        // Three types get their own Actions class; every other type uses DinoActions.
        Type actions = idx == DINO.PTERANODON ? typeof(PteroActions) : idx == DINO.ICHTHYOSTEGA ? typeof(AmphibianActions)
                     : idx == DINO.OVIRAPTOR ? typeof(AvianActions) : typeof(DinoActions);
        // isPack is written only for DinoActions and AvianActions, so this value has no effect on
        // the other classes.
        bool pack = idx == DINO.MAIASAURA || idx == DINO.VELOCIRAPTOR || idx == DINO.PARASAUROLOPHUS
                 || idx == DINO.COMPSOGNATHUS || idx == DINO.OVIRAPTOR;
        string name = idx.ToString();

        GameObject dino = new GameObject(name);
        // dynamic lets one set of assignments serve every Actions class; a field one class lacks
        // fails only when the assignment runs, with a RuntimeBinderException.
        dynamic a = dino.AddComponent(actions);
        dino.AddComponent<DinoHandler>();
        dino.AddComponent<Rigidbody>();
        dino.tag = "DINO";
        Col(dino, 2f);
        Rend<SpriteRenderer>(Obj("Mark_Alarm", dino.transform, new Vector3(0f, 4f, 0f)), "Mark_Alarm");
        GameObject model = Obj("Model", dino.transform, typeof(Animator));
        Skin(Obj("Mesh", model.transform), name, 2, true);
        GameObject head = Obj("Head", model.transform, new Vector3(0f, 2f, 2f));
        GameObject jaw = Obj("Jaw", model.transform, new Vector3(0f, 2f, 3f), typeof(ActionFightBack));
        Col(jaw, 1f, true);

        // The four Actions classes share these field names (DinoHandler picks the class at run time).
        a.m_iDinoType = idx;
        a.m_fHP = 100f;
        a.m_fRunSpeed = 12f;
        a.m_fWalkSpeed = 6f;
        a.m_fDamage = 10f;
        a.m_fAttackRange = 6f;
        a.m_fAttackTime = 1.5f;
        a.m_fBiteTime = 0.5f;
        a.m_fOffsetY = 0f;
        a.myJaw = jaw.transform;
        a.spr_Alarm = Sprs("Alarm", "Alert", "Panic");
        // Clips are made for every DinoSnd_Idx name but the last, named Snd_<TYPE>_<NAME>.
        a.audioClips = Clips("Snd_" + name, Names<GameManager.DinoSnd_Idx>()[..^1]);
        if (actions == typeof(DinoActions) || actions == typeof(AvianActions)) a.isPack = pack;
        if (actions == typeof(DinoActions))
        {
            a.isTwofeets = false;
            a.isTailAttack = false;
            a.isJumping = false;
            // Only DinoActions gets the head transform and the three flags.
            a.myHead = head.transform;
        }
        return dino;
    }
}

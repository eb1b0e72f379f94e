// The engine's part: the host program. Sets up the engine stand-in from the command line, loads the bootstrap scene,
// then runs frames at a fixed step as told by commands on standard input (one a line; see README.md "Playing").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    static bool stickDown, quit;

    static int Main(string[] args)
    {
        // Setting the invariant culture makes float.Parse of command words and every "0.0" format
        // in the output use a dot as decimal separator whatever the machine's locale, so a script
        // and its transcript read the same on any machine.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        for (int i = 0; i < args.Length; i++)
        {
            // next is null when a flag is the last argument; flags that take a value consume it by
            // advancing i past it.
            string next = i + 1 < args.Length ? args[i + 1] : null;
            switch (args[i])
            {
                case "--data": EngineHost.DataPath = next; i++; break;
                case "--seed": EngineHost.SetSeed(int.Parse(next)); i++; break;
                case "--offline": EngineHost.InternetReachability = NetworkReachability.NotReachable; break;
                case "--lang":
                    // Parsing ignores case, so "english" matches SystemLanguage.English.
                    EngineHost.SystemLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), next, true); i++; break;
                // Any word that is not a known flag, including a value written after --offline,
                // prints the usage line and exits with code 2 before any scene is registered or
                // loaded.
                default:
                    Console.Error.WriteLine("usage: host [--data DIR] [--seed N] [--lang english|chinese|korean] [--offline]");
                    return 2;
            }
        }

        // Register must run before LoadScene, because LoadScene is given only the name BootScene
        // and Register is what pairs that name with its builder.
        SceneBuilder.Register();
        EngineHost.LoadScene(SceneBuilder.BootScene);

        string line;
        // Reading stops at end of input, after a quit command, or once a frame run has seen the
        // game ask to quit.
        while (!quit && (line = Console.In.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without being echoed, so a script
            // can carry its own comments.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            // Each command is echoed with "> " before its own output, so a transcript shows which
            // lines each command produced.
            Console.WriteLine("> " + line);
            // Any exception from a command, such as a parse error or a missing word (w[1] out of
            // range), becomes one "error:" line and the loop moves on to the next command.
            try { Run(line); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
        return 0;
    }

    static void Frames(int n)
    {
        // The loop also checks quit, so once the game has asked to quit, the remaining frames of
        // this run and of any later command are not run.
        for (int i = 0; i < n && !quit; i++)
        {
            EngineHost.RunFrame();
            // QuitRequested is checked after every frame; "quit" is printed the first time it is
            // seen, because setting quit ends this loop.
            if (EngineHost.QuitRequested) { quit = true; Console.WriteLine("quit"); }
        }
    }

    static void Run(string line)
    {
        // Main passes only trimmed, non-empty lines, so w[0] always exists; rest keeps everything
        // after the command word with its inner spaces, which show and look need for paths such as
        // "UI Canvas/Page_Start".
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(w[0].Length).Trim();
        switch (w[0])
        {
            case "frames": Frames(int.Parse(w[1])); break;
            // Seconds become a frame count by rounding time / FrameTime: with a FrameTime of 0.02,
            // "seconds 1" runs 50 frames and "seconds 0.005" rounds to 0 frames; Math.Round sends
            // halves to the even number.
            case "seconds": Frames((int)Math.Round(float.Parse(w[1]) / EngineHost.FrameTime)); break;
            case "call": Call(w); break;
            case "stick": Stick(new Vector2(float.Parse(w[1]), float.Parse(w[2]))); break;
            case "release":
                // A pointer-up is sent only while a stick press is held, at the last point that
                // was sent; the frame runs either way.
                if (stickDown) EngineHost.SendPointerUp(MoveStick(), stickPos);
                stickDown = false;
                Frames(1);
                break;
            case "drag": Drag(float.Parse(w[1])); break;
            case "key":
                // The button is down for one frame and up for the next, so the game sees one press
                // and one release.
                EngineHost.SetButton(w[1], true); Frames(1);
                EngineHost.SetButton(w[1], false); Frames(1);
                break;
            // With no path, show lists the texts of the whole "UI Canvas".
            case "show": Show(rest.Length > 0 ? rest : "UI Canvas"); break;
            case "state": State(); break;
            case "dinos": Dinos(); break;
            case "items": Items(); break;
            case "look": Look(rest); break;
            case "quit": quit = true; break;
            default: Console.WriteLine("error: unknown command " + w[0]); break;
        }
    }

    // call PATH Component.Method [ARG]: the path may hold spaces ("UI Canvas/..."); Component.Method is the token after it.
    static void Call(string[] w)
    {
        // The method token is the last word that contains a dot, starts with a letter and has no
        // slash. For "call UI Canvas/Page_Start StartManager.Play 2", w is [call, UI,
        // Canvas/Page_Start, StartManager.Play, 2], so m = 3, path = "UI Canvas/Page_Start" and
        // arg = "2".
        int m = Array.FindLastIndex(w, t => t.Contains('.') && char.IsLetter(t[0]) && !t.Contains('/'));
        // m is -1 when no word qualifies and 1 when the token directly follows "call"; both leave
        // no path.
        if (m < 2) { Console.WriteLine("error: call PATH Component.Method [ARG]"); return; }
        string path = string.Join(" ", w, 1, m - 1);
        string[] cm = w[m].Split('.');
        // Everything after the token is joined with single spaces into one string argument; it is
        // null when nothing follows.
        string arg = m + 1 < w.Length ? string.Join(" ", w, m + 1, w.Length - m - 1) : null;

        GameObject go = EngineHost.FindAny(path);
        if (go == null) { Console.WriteLine("error: no object " + path); return; }
        // The component is matched by its short type name and the first match wins; the null test
        // skips missing script components.
        Component comp = go.GetComponents<Component>().FirstOrDefault(c => c != null && c.GetType().Name == cm[0]);
        if (comp == null) { Console.WriteLine("error: no component " + cm[0] + " on " + path); return; }
        // Methods are told apart only by parameter count: no argument selects a method with none,
        // an argument selects one with exactly one parameter; the first public instance method
        // with that name and count is used.
        MethodInfo method = comp.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(x => x.Name == cm[1] && x.GetParameters().Length == (arg == null ? 0 : 1));
        if (method == null) { Console.WriteLine("error: no public method " + cm[0] + "." + cm[1] + (arg == null ? "()" : "(ARG)")); return; }
        object[] args = new object[0];
        if (arg != null)
        {
            Type t = method.GetParameters()[0].ParameterType;
            // The text is converted to the parameter's type: enums by case-insensitive name,
            // anything else through Convert.ChangeType with the invariant culture, so "1.5"
            // becomes a float.
            args = new[] { t.IsEnum ? Enum.Parse(t, arg, true) : Convert.ChangeType(arg, t, CultureInfo.InvariantCulture) };
        }
        try { method.Invoke(comp, args); }
        catch (TargetInvocationException e) { Console.WriteLine("error: " + e.InnerException); }
        // One frame runs after a successful invoke so that its effects show up in the next query.
        Frames(1);
    }

    static GameObject MoveStick() { return EngineHost.FindAny("UI Canvas/Page_InGame/Panel_Buttons/Img_MoveStick"); }
    /// <summary>
    /// stickPos holds the last point sent to the stick; release sends its pointer-up there.
    /// </summary>
    static Vector2 stickPos;

    static void Stick(Vector2 offset)
    {
        GameObject s = MoveStick();
        Vector3 p = s.transform.position;
        // The touch point is the stick's position moved by offset: a stick at (100, 80) with
        // "stick 30 0" gives (130, 80).
        stickPos = new Vector2(p.x + offset.x, p.y + offset.y);
        // The first stick command presses and later ones drag while the press is held, so a run of
        // stick commands moves one finger without lifting it.
        if (!stickDown) EngineHost.SendPointerDown(s, stickPos);
        else EngineHost.SendDrag(s, stickPos);
        stickDown = true;
        Frames(1);
    }

    // Turn the camera: hold Fire1 at the screen centre, move the mouse by dx over 4 frames, release.
    static void Drag(float dx)
    {
        Vector3 centre = new Vector3(EngineHost.ScreenWidth / 2f, EngineHost.ScreenHeight / 2f, 0f);
        EngineHost.SetPointerOverUI(false);
        EngineHost.SetMousePosition(centre);
        EngineHost.SetButton("Fire1", true);
        Frames(1);
        for (int i = 1; i <= 4; i++)
        {
            // The mouse moves in four equal steps, one per frame: dx = 100 gives x offsets of 25,
            // 50, 75 and 100. Counting the press and the release, a drag runs 6 frames.
            EngineHost.SetMousePosition(centre + new Vector3(dx * i / 4f, 0f, 0f));
            Frames(1);
        }
        EngineHost.SetButton("Fire1", false);
        Frames(1);
    }

    /// <summary>
    /// Recursion up to the root builds the full slash path, such as "UI
    /// Canvas/Page_InGame/Txt_Level", the form that show and look accept.
    /// </summary>
    static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

    static void Show(string path)
    {
        GameObject root = EngineHost.FindAny(path);
        if (root == null) { Console.WriteLine("error: no object " + path); return; }
        // An inactive root prints this one line and nothing below it.
        if (!root.activeInHierarchy) { Console.WriteLine(path + ": (inactive)"); return; }
        ShowTexts(root.transform);
    }
    static void ShowTexts(Transform t)
    {
        // Inactive subtrees are skipped whole. The walk is depth-first, a parent before its
        // children.
        if (!t.gameObject.activeInHierarchy) return;
        foreach (Text x in t.gameObject.GetComponents<Text>())
            if (x.enabled && !string.IsNullOrEmpty(x.text)) Console.WriteLine(PathOf(t) + ": " + x.text.Replace("\n", "\\n"));
        foreach (TMPro.TextMeshPro x in t.gameObject.GetComponents<TMPro.TextMeshPro>())
            if (x.enabled && !string.IsNullOrEmpty(x.text)) Console.WriteLine(PathOf(t) + ": " + x.text.Replace("\n", "\\n"));
        // Buttons are listed only when they are not interactable, marked "(off)".
        foreach (Button b in t.gameObject.GetComponents<Button>()) if (!b.interactable) Console.WriteLine(PathOf(t) + ": (off)");
        for (int i = 0; i < t.childCount; i++) ShowTexts(t.GetChild(i));
    }

    /// <summary>
    /// V prints each component with one decimal, so (1.25, 0, -3) prints as (1.3, 0.0, -3.0).
    /// </summary>
    static string V(Vector3 v) { return string.Format("({0:0.0}, {1:0.0}, {2:0.0})", v.x, v.y, v.z); }

    // A private value read by name from an object (the player's HP is not public).
    static object Field(object o, params string[] names)
    {
        if (o == null) return null;
        foreach (string n in names)
        {
            // Names are tried in order, and for each name a field is tried before a property,
            // public or not, instance or static; the first hit wins, so "m_fHP" is read before
            // "m_fHealth".
            FieldInfo f = o.GetType().GetField(n, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            if (f != null) return f.GetValue(o);
            PropertyInfo p = o.GetType().GetProperty(n, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            if (p != null) return p.GetValue(o);
        }
        // null means o is null or no name matched; a member that holds null gives the same result.
        return null;
    }

    static void State()
    {
        Console.WriteLine("state: " + GameManager.m_iGameState);
        Console.WriteLine("popup: " + GameManager.m_iPopupIndex);
        GameObject player = GameObject.Find("Player");
        // The player is found by its object name; without a PlayerManager on it, the position, hp
        // and baby lines are left out.
        PlayerManager pm = player == null ? null : player.GetComponent<PlayerManager>();
        if (pm != null)
        {
            Console.WriteLine("position: " + V(player.transform.position));
            Console.WriteLine("hp: " + Field(pm, PlayerHP));
            // Only active babies are listed, by object name and position.
            foreach (GameObject b in pm.obj_Babies) if (b.activeInHierarchy) Console.WriteLine(b.name + ": " + V(b.transform.position));
        }
        GameManager.GameData s = GameManager.savedGame;
        // Everything from level on needs a loaded save; with none, the output ends after the
        // player lines.
        if (s == null) return;
        Console.WriteLine("level: " + s.Level);
        Console.WriteLine("experience: " + s.Experience);
        Console.WriteLine("coin: " + s.Coin);
        Console.WriteLine("jewel: " + s.Jewel);
        if (GameManager.gData != null) Console.WriteLine("score: " + GameManager.gData.m_iCurrentScore);
        if (GameManager.gData != null) Console.WriteLine("camera: " + GameManager.gData.m_vCameraAngle.y.ToString("0.0"));
        Console.WriteLine("kills: " + s.Kill);
        Console.WriteLine("playtime: " + s.PlayTime.ToString("0.0"));
        // what the player hears and sees beyond the texts: the music, the camera's distance, the turn speed, the quality,
        // the lobby's turning dinosaur, the item shop panel's x
        Camera cam = Camera.main;
        AudioSource bgm = cam == null ? null : cam.GetComponent<AudioSource>();
        // The music line gives the clip name only while the main camera's AudioSource is playing,
        // otherwise "off".
        Console.WriteLine("music: " + (bgm != null && bgm.isPlaying ? bgm.clip.name : "off"));
        if (cam != null && PlayerManager.pData != null)
        {
            Vector3 d = cam.transform.position - PlayerManager.pData.myTransJaw.position;
            // The distance ignores height: d = (3, 10, 4) prints 5.0.
            Console.WriteLine("camera distance: " + Math.Sqrt(d.x * d.x + d.z * d.z).ToString("0.0"));
            Console.WriteLine("turn speed: " + PlayerManager.pData.m_fTurnSpeed);
        }
        Console.WriteLine("quality: " + QualitySettings.GetQualityLevel());
        GameObject spinner = GameObject.Find("Lobby_Dino");
        if (spinner != null) Console.WriteLine("lobby dino: " + spinner.transform.eulerAngles.y.ToString("0.0"));
        GameObject shop = EngineHost.FindAny("UI Canvas/Page_Start/Panel_Items");
        // The shop's anchored x is printed as a whole number.
        if (shop != null) Console.WriteLine("shop: " + ((RectTransform)shop.transform).anchoredPosition.x.ToString("0"));
        // Each active entry of babyInfo prints as level/experience, space separated and in array
        // order.
        Console.WriteLine("babies: " + string.Join(" ", s.babyInfo.Where(b => b.isActive).Select(b => b.Level + "/" + b.Experience)));
    }
    /// <summary>
    /// Tried in this order by Field.
    /// </summary>
    static readonly string[] PlayerHP = { "m_fHP", "m_fHealth" };

    static void Dinos()
    {
        GameObject player = GameObject.Find("Player");
        // With no player, distances are measured from the origin.
        Vector3 pp = player == null ? Vector3.zero : player.transform.position;
        // Roots, and the one held in the player's jaw.
        List<GameObject> dinos = EngineHost.SceneRoots.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.CompareTag("DINO") ? new[] { g } : g.GetComponentsInChildren<DinoHandler>().Select(h => h.gameObject).Where(d => d.CompareTag("DINO")).ToArray()).ToList();
        // A root tagged DINO counts itself; any other active root adds each object below it that
        // has a DinoHandler and is tagged DINO. Sorting by squared distance gives the same order
        // as by distance and avoids a square root for each compare.
        foreach (GameObject go in dinos.OrderBy(g => (g.transform.position - pp).sqrMagnitude))
        {
            DinoHandler h = go.GetComponent<DinoHandler>();
            Vector3 p = go.transform.position;
            Transform mark = go.transform.Find("Mark_Alarm");
            SpriteRenderer alarm = mark == null ? null : mark.GetComponent<SpriteRenderer>();
            // hp is 0 without a DinoHandler. The alarm sprite's name is appended only while
            // Mark_Alarm's renderer is enabled and has a sprite.
            Console.WriteLine(string.Format("{0} at {1} dist {2:0.0} hp {3:0.0}", go.name, V(p), Math.Sqrt((p - pp).sqrMagnitude), h == null ? 0f : h.m_fHP)
                + (alarm != null && alarm.enabled && alarm.sprite != null ? " " + alarm.sprite.name : "") + (h != null && h.isCaught ? " caught" : ""));
        }
        // The count covers every object listed above.
        Console.WriteLine("dinos: " + dinos.Count);
    }

    // The ground items and the jewel (parented to the terrain tiles), nearest first.
    static void Items()
    {
        GameObject player = GameObject.Find("Player");
        Vector3 pp = player == null ? Vector3.zero : player.transform.position;
        var items = new List<Transform>();
        foreach (GameObject r in EngineHost.SceneRoots)
            if (r.activeInHierarchy)
                foreach (MonoBehaviour c in r.GetComponentsInChildren<MonoBehaviour>())
                    if (c is ItemCtrl || c is JewelSpinner) items.Add(c.transform);
        foreach (Transform t in items.OrderBy(t => (t.position - pp).sqrMagnitude))
        {
            // Alpha is read only for ItemCtrl objects, from the renderer on their first child;
            // jewels print without it.
            Renderer r = t.GetComponent<ItemCtrl>() != null ? t.GetChild(0).GetComponent<Renderer>() : null;
            Console.WriteLine(string.Format("{0} at {1} dist {2:0.0}", t.name, V(t.position), Math.Sqrt((t.position - pp).sqrMagnitude))
                + (r == null ? "" : string.Format(" alpha {0:0.00}", r.material.color.a)));
        }
        Console.WriteLine("items: " + items.Count);
    }

    // What the player sees of one object: shown or not, where, its image's fill and colour, its light and sky.
    static void Look(string path)
    {
        GameObject go = EngineHost.FindAny(path);
        if (go == null) { Console.WriteLine("error: no object " + path); return; }
        Console.WriteLine("active: " + go.activeInHierarchy);
        Console.WriteLine("position: " + V(go.transform.position));
        Console.WriteLine("rotation: " + V(go.transform.rotation.eulerAngles));
        int shown = 0;
        // Children are counted by their own active flag, so on an inactive object a child can
        // still count as shown.
        for (int i = 0; i < go.transform.childCount; i++) if (go.transform.GetChild(i).gameObject.activeSelf) shown++;
        Console.WriteLine("children: " + shown + " shown of " + go.transform.childCount);
        // The anchored position is printed only for UI objects.
        if (go.transform is RectTransform rt) Console.WriteLine(string.Format("anchored: ({0:0.0}, {1:0.0})", rt.anchoredPosition.x, rt.anchoredPosition.y));
        Image img = go.GetComponent<Image>();
        SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
        if (sr != null) Console.WriteLine("sprite: " + (sr.sprite == null ? "none" : sr.sprite.name) + (sr.enabled ? "" : " (hidden)"));
        // Fill and colour come out as two lines from one format string.
        if (img != null) Console.WriteLine(string.Format("fill: {0:0.00}\ncolor: ({1:0.00}, {2:0.00}, {3:0.00}, {4:0.00})", img.fillAmount, img.color.r, img.color.g, img.color.b, img.color.a));
        Light light = go.GetComponent<Light>();
        Skybox sky = go.GetComponent<Skybox>();
        if (light != null) Console.WriteLine(string.Format("light: ({0:0.00}, {1:0.00}, {2:0.00}) intensity {3:0.00}", light.color.r, light.color.g, light.color.b, light.intensity));
        if (sky != null) Console.WriteLine("sky: " + (sky.material == null ? "none" : sky.material.name));
    }
}

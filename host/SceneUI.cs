// The engine's part: the `UI Canvas` of scDino with its pages and popups (SCENE.md §3, §4).
using System;
using UnityEngine;
using UnityEngine.UI;
using POP = GameManager.POPUP_IDX;

static partial class SceneBuilder
{
    static GameObject Canvas(GameObject prefabImgDino)
    {
        // The canvas is a root, made with no parent.
        GameObject canvas = UI("UI Canvas", null);
        Transform ui = canvas.transform;

        // loading screen
        UI("Panel_Loading", ui, typeof(LoadingManager));
        // These paths are made under Panel_Loading, reusing Panel_LoadingBar and Panel_Tips as
        // they are made.
        UIs(ui.Find("Panel_Loading"), "Img_Title", "Img_Scratch", "Img_Effect", "Panel_LoadingBar/Txt_Loading",
            "Panel_LoadingBar/Img_LoadingBar", "Panel_Tips/Txt_Tip");
        UI("Eff_Sparks", ui);
        GameObject frames = UI("Txt_FrameCount", ui, typeof(TestManager));
        // The frame counter writes to the Text on its own object, which its Txt_ prefix gave it.
        C<TestManager>(frames).txt_FrameCount = C<Text>(frames);
        UI("Panel_PopBack", ui);
        // Panel_Option has no prefix, so Button and Image come only from the comps passed here.
        UI("Panel_Option", ui, typeof(Button), typeof(Image));

        // lobby
        Transform start = UI("Page_Start", ui, typeof(StartManager)).transform;
        // Buttons get Image and Button and the Txt_ entries get Text, all from their prefixes.
        UIs(start, "Panel_Currency/Btn_Achieve", "Panel_Currency/Btn_Ranking", "Panel_Currency/Txt_Coin", "Panel_Currency/Txt_Jewel");
        Transform dino = UI("Panel_Dino", start, typeof(UIDinoManager)).transform;
        // Each stat gets a label and a value, such as Txt_Level and Num_Level.
        foreach (string n in new[] { "Level", "Health", "Damage", "Speed" }) UIs(dino, "Txt_" + n, "Num_" + n); // UIDinoManager.Set_Language
        GameObject items = UI("Panel_Items", start, typeof(UIItemShopCtrl), typeof(UIItemManager));
        items.transform.localPosition = new Vector3(540f, 0f, 0f); // the shop waits off screen; UIItemShopCtrl slides its tab in to 490
        UIItemShopCtrl shop = C<UIItemShopCtrl>(items);
        // The arrow's Button comes from its Btn_ prefix.
        shop.btn_Arrow = C<Button>(UI("Btn_Arrow", items.transform));
        UIs(items.transform, "Btn_BuyBaby/Txt_BuyBaby", "Btn_BuyBaby/Txt_Price"); // UIItemManager.Set_Language
        shop.spr_Arrows = Sprs("Arrows", 4);
        UI("Panel_Tips", start);

        InGamePage(ui, prefabImgDino);
        ResultPage(ui);
        // The game-over panel is made inactive; its two images are added afterwards through
        // ui.Find.
        Off(UI("Panel_GameOver", ui, typeof(Image), typeof(UIGameOver)));
        UIs(ui.Find("Panel_GameOver"), "Img_GameOver", "Img_KissMark");

        Popups(ui);
        return canvas;
    }

    static void InGamePage(Transform ui, GameObject prefabImgDino)
    {
        Transform page = UI("Page_InGame", ui, typeof(InGameManager), typeof(Image)).transform;
        // Panel_Buttons is made here as a plain intermediate; Program finds the stick at this very
        // path.
        UI("Panel_Buttons/Img_MoveStick", page, typeof(UIMoveStick));

        Transform info = UI("Panel_GameInfo", page, typeof(UIInfoCtrl)).transform;
        UIs(info, "Panel_CoinCurrent/Txt_CoinCurrent", "Panel_CoinCurrent/Coin", "Panel_JewelCurrent/Txt_JewelCurrent",
            "Panel_Score/Txt_Score", "Panel_Score/Num_Score", "Img_HealthBar", "Img_ExpBar", "Txt_Level");
        // Btn_Info sits directly on the page, not inside the info panel.
        C<UIInfoCtrl>(info.gameObject).obj_InfoButton = UI("Btn_Info", page);

        GameObject sensor = UI("Panel_DinoSensor", page, typeof(DinoSensorCtrl), typeof(UIDinoSensor));
        UI("Img_Vision", sensor.transform);
        DinoSensorCtrl sc = C<DinoSensorCtrl>(sensor);
        sc.prefab_ImgDino = prefabImgDino;
        sc.spr_Faces = Faces();

        Transform health = UI("Panel_Health", page, typeof(UIBabyHealthCtrl)).transform;
        // For each i this makes Panel_Baby_i/Img_Health; the array keeps the panel, the parent of
        // the returned image.
        C<UIBabyHealthCtrl>(health.gameObject).panel_BabyHealth =
            Array.ConvertAll(Nums(4), i => UI("Panel_Baby_" + i + "/Img_Health", health).transform.parent.gameObject);

        UIs(page, "Eff_Extinction/Txt_Bonus", "Eff_Extinction/Img_Extinction/Img_Face");

        Transform quest = UI("Panel_Quest", page, typeof(QuestManager)).transform;
        // Names without a known prefix, such as energyBlast, get only a RectTransform.
        UIs(quest, "energyBlast", "Btn_Quest", "Txt_Quest", "Num_Quest", "Img_Face", "Txt_Title");
        QuestManager qm = C<QuestManager>(quest.gameObject);
        qm.spr_Buttons = Sprs("QuestButtons", 4);
        // The quest faces use this fixed list in its own order, not the order of DINO_IDX that
        // Faces follows.
        qm.spr_Faces = Sprs("Faces", "MAIASAURA", "PARASAUROLOPHUS", "ICHTHYOSTEGA", "EDMONTONIA", "STEGOSAURUS", "ANKYLOSAURUS",
            "TRICERATOPS", "COMPSOGNATHUS", "OVIRAPTOR", "APATOSAURUS", "SPINOSAURUS", "VELOCIRAPTOR", "PTERANODON", "CARNOTAURUS", "TYRANNOSAURUS");

        Off(UI("Eff_TextEffect", page, typeof(TextEffectCtrl)));
        // Txt_Effect is added under the inactive text effect found through page.Find.
        UI("Txt_Effect", page.Find("Eff_TextEffect"));
        GameObject inv = Off(UI("Panel_Invincible", page, typeof(UIInvincible)));
        // The timer image is made under the inactive invincible panel and handed to its script.
        C<UIInvincible>(inv).img_InvincibleTimer = C<Image>(UI("Img_Timer", inv.transform));

        InGameManager ig = C<InGameManager>(page.gameObject);
        // Each reference reads a path made above in this method.
        ig.img_HealthBar = C<Image>(info, "Img_HealthBar");
        ig.img_ExpCurrent = C<Image>(info, "Img_ExpBar");
        ig.txt_Score = C<Text>(info, "Panel_Score/Num_Score");
        ig.txt_CoinCurrent = C<Text>(info, "Panel_CoinCurrent/Txt_CoinCurrent");
        ig.txt_JewelCurrent = C<Text>(info, "Panel_JewelCurrent/Txt_JewelCurrent");
        ig.txt_Level = C<Text>(info, "Txt_Level");
        // Faces makes a new array, but its sprites are the same cached objects the sensor uses.
        ig.spr_Faces = Faces();
    }

    static void ResultPage(Transform ui)
    {
        Transform page = UI("Page_Result", ui, typeof(ResultManager)).transform;
        UIs(page, "Panel_Title/Txt_Title",
            "Panel_Level/Panel_Exp/Txt_Level", "Panel_Level/Panel_Exp/Num_Level", "Panel_Level/Panel_Exp/Num_Exp", "Panel_Level/Panel_Exp/Img_ExpBar",
            "Panel_Level/Panel_Attribute/Txt_Health", "Panel_Level/Panel_Attribute/Num_Health", "Panel_Level/Panel_Attribute/Txt_Damage",
            "Panel_Level/Panel_Attribute/Num_Damage", "Panel_Level/Panel_Attribute/Txt_Speed", "Panel_Level/Panel_Attribute/Num_Speed",
            "Panel_Result/Panel_Kill/Txt_Kill", "Panel_Result/Panel_Kill/Num_Kill", "Panel_Result/Panel_Exp/Txt_Exp", "Panel_Result/Panel_Exp/Num_Exp",
            "Panel_Result/Panel_PlayTime/Txt_Time", "Panel_Result/Panel_PlayTime/Num_Time", "Panel_Result/Panel_Score/Txt_Score",
            "Panel_Result/Panel_Score/Num_Score", "Panel_Result/Panel_Gold/Txt_Gold", "Panel_Result/Panel_Gold/Num_Gold",
            "Panel_Buttons/Btn_Next/Txt_Next");
        ResultManager rm = C<ResultManager>(page.gameObject);
        // Array order is level, experience, health, damage, speed, the order ResultManager
        // receives, not the order the texts were made in.
        rm.txt_DinoInfo = Cs<Text>(page, "Panel_Level/Panel_Exp/Num_Level", "Panel_Level/Panel_Exp/Num_Exp",
            "Panel_Level/Panel_Attribute/Num_Health", "Panel_Level/Panel_Attribute/Num_Damage", "Panel_Level/Panel_Attribute/Num_Speed");
        // The same holds here: kill, time, score, experience, gold.
        rm.txt_Result = Cs<Text>(page, "Panel_Result/Panel_Kill/Num_Kill", "Panel_Result/Panel_PlayTime/Num_Time",
            "Panel_Result/Panel_Score/Num_Score", "Panel_Result/Panel_Exp/Num_Exp", "Panel_Result/Panel_Gold/Num_Gold");
        rm.img_ExpBar = C<Image>(page, "Panel_Level/Panel_Exp/Img_ExpBar");
        // Reward sprites go coin then jewel here; UIQuestComplete below gets them jewel then coin.
        rm.spr_Reward = new Sprite[] { Spr("Reward_Coin"), Spr("Reward_Jewel") };
        // txt_Achievement, txt_Amount, img_Reward: set in Popups, which makes Pop_Achievement
    }

    static GameObject Popup(Transform ui, string name, POP index, Type[] comps, params string[] children)
    {
        // ClosePopup is appended to the given types, so every popup gets one, and popIndex ties it
        // to its POPUP_IDX entry.
        Type[] all = new Type[comps.Length + 1];
        comps.CopyTo(all, 0);
        all[comps.Length] = typeof(ClosePopup);
        GameObject pop = UI(name, ui, all);
        C<ClosePopup>(pop).popIndex = index;
        UIs(pop.transform, children);
        return pop;
    }
    /// <summary>
    /// Types gives a way to pass the component list as a plain array before the params list of
    /// children.
    /// </summary>
    static Type[] Types(params Type[] t) { return t; }

    static void Popups(Transform ui)
    {
        Popup(ui, "Pop_AskQuit", POP.ASKQUIT, Types(), "Panel_AskQuit/Txt_AskQuit", "Btn_Yes/Txt_Yes", "Btn_No/Txt_No");
        Popup(ui, "Pop_Event", POP.EVENT, Types());

        GameObject buyCoin = Popup(ui, "Pop_BuyCoin", POP.BUYCOIN, Types(typeof(UIBuyCoin)), "Panel_Title/Txt_Title");
        Transform bc = buyCoin.transform;
        for (int i = 0; i < 5; i++) UIs(bc, "Btn_Buy_" + i + "/Txt_Amount", "Btn_Buy_" + i + "/Txt_Price");
        // The confirm popup is nested inside Pop_BuyCoin, not under the canvas.
        GameObject confirm = Popup(bc, "Pop_BuyCoinConfirm", POP.ASKBUYCOIN, Types(), "Panel_Ask/Txt_Ask", "Btn_Confirm/Txt_Confirm", "Btn_Cancel/Txt_Cancel");
        UIBuyCoin ub = C<UIBuyCoin>(buyCoin);
        ub.txt_Amounts = Cs<Text>(bc, Paths("Btn_Buy_{0}/Txt_Amount", 5));
        ub.txt_Price = Cs<Text>(bc, Paths("Btn_Buy_{0}/Txt_Price", 5));
        // The five amounts and prices are read by the same numbered paths that were just built.
        ub.txt_BuyConfirm = C<Text>(confirm.transform, "Panel_Ask/Txt_Ask");

        Popup(ui, "Pop_BuyJewel", POP.BUYJEWEL, Types());
        Popup(ui, "Pop_FailedConnect", POP.FAILEDCONNECT, Types(), "Panel_Failed/Txt_Failed", "Btn_OK/Txt_OK");

        GameObject qc = Popup(ui, "Pop_QuestComplete", POP.QUESTCOMPLETE, Types(typeof(UIQuestComplete)), "Panel_Title/Txt_Title",
            "Panel_Reward/Txt_Reward", "Panel_Reward/Img_Reward", "Panel_Reward/Txt_Quantity", "Img_Face", "Btn_OK/Txt_OK");
        UIQuestComplete uq = C<UIQuestComplete>(qc);
        uq.img_Reward = C<Image>(qc.transform, "Panel_Reward/Img_Reward");
        uq.img_Face = C<Image>(qc.transform, "Img_Face");
        uq.txt_RewardQuantity = C<Text>(qc.transform, "Panel_Reward/Txt_Quantity");
        uq.spr_Rewards = new Sprite[] { Spr("Reward_Jewel"), Spr("Reward_Coin") };

        GameObject ach = Popup(ui, "Pop_Achievement", POP.ACHIEVEMENT, Types(), "Panel_Title/Txt_Title", "Btn_OK/Txt_OK",
            "Txt_Achievement", "Txt_Amount", "Img_Reward");
        // Page_Result must already exist: ResultPage runs before Popups, and these three fields
        // point into Pop_Achievement, which only now exists.
        ResultManager rm = C<ResultManager>(ui.Find("Page_Result").gameObject);
        rm.txt_Achievement = C<Text>(ach.transform, "Txt_Achievement");
        rm.txt_Amount = C<Text>(ach.transform, "Txt_Amount");
        rm.img_Reward = C<Image>(ach.transform, "Img_Reward");

        Popup(ui, "Pop_LevelUp", POP.LEVELUP, Types(), "Panel_Title/Txt_Title", "Btn_OK/Txt_OK");

        GameObject ask = Popup(ui, "Pop_AskContinue", POP.ASKCONTINUE, Types(typeof(UIAskContinue)), "Btn_AD/Txt_AD", "Btn_Yes",
            "Img_TimeLeft", "Txt_TimeLeft", "Txt_Amount", "Txt_Ask");
        UIAskContinue ac = C<UIAskContinue>(ask);
        ac.txt_TimeLeft = C<Text>(ask.transform, "Txt_TimeLeft");
        ac.txt_AmountContinue = C<Text>(ask.transform, "Txt_Amount");
        ac.txt_AskContinue = C<Text>(ask.transform, "Txt_Ask");

        Popup(ui, "Pop_CountWait", POP.COUNTWAIT, Types());
        Popup(ui, "Pop_FailedAd", POP.FAILEDAD, Types(), "Panel_Failed/Txt_Failed", "Btn_OK/Txt_OK");
        Popup(ui, "Pop_AskSignIn", POP.ASKSIGNINGPG, Types(), "Panel_Ask/Txt_Ask");

        GameObject opt = Popup(ui, "Pop_Options", POP.OPTIONS, Types(typeof(UIOptions)), "Panel_Title/Txt_Title");
        Transform o = opt.transform;
        // Each entry reads panel/label/button stem/count: "Camera/Txt_CamMode/Cam/3" makes
        // Panel_Options/Panel_Camera/Txt_CamMode and Btn_Cam_0 to Btn_Cam_2, each with a Txt
        // child.
        string[] groups = { "BGM/Txt_BGM/BGM/2", "Camera/Txt_CamMode/Cam/3", "FollowCam/Txt_FollowCam/FC/2",
                            "Quality/Txt_Quality/Quality/3", "Language/Txt_Language/Language/2" };
        foreach (string g in groups)
        {
            string[] s = g.Split('/');
            string panel = "Panel_Options/Panel_" + s[0] + "/";
            // Panel_Options and each Panel_X are made on the first call and reused as
            // intermediates after that.
            UI(panel + s[1], o);
            // Only the Language buttons get no Txt child, which is why no Language text array is
            // filled below.
            for (int i = 0; i < int.Parse(s[3]); i++) UI(panel + "Btn_" + s[2] + "_" + i + (s[2] == "Language" ? "" : "/Txt"), o);
        }
        UI("Btn_Quit/Txt_Quit", o);
        UIOptions uo = C<UIOptions>(opt);
        uo.spr_Buttons = Sprs("OptionButtons", "On", "Off");
        // Each array reads the same numbered paths that the loop above created.
        uo.btn_BGM = Cs<Button>(o, Paths("Panel_Options/Panel_BGM/Btn_BGM_{0}", 2));
        uo.txt_BGM = Cs<Text>(o, Paths("Panel_Options/Panel_BGM/Btn_BGM_{0}/Txt", 2));
        uo.btn_Cam = Cs<Button>(o, Paths("Panel_Options/Panel_Camera/Btn_Cam_{0}", 3));
        uo.txt_Cam = Cs<Text>(o, Paths("Panel_Options/Panel_Camera/Btn_Cam_{0}/Txt", 3));
        uo.btn_FC = Cs<Button>(o, Paths("Panel_Options/Panel_FollowCam/Btn_FC_{0}", 2));
        uo.txt_FC = Cs<Text>(o, Paths("Panel_Options/Panel_FollowCam/Btn_FC_{0}/Txt", 2));
        uo.btn_Quality = Cs<Button>(o, Paths("Panel_Options/Panel_Quality/Btn_Quality_{0}", 3));
        uo.txt_Quality = Cs<Text>(o, Paths("Panel_Options/Panel_Quality/Btn_Quality_{0}/Txt", 3));
        uo.btn_Language = Cs<Button>(o, Paths("Panel_Options/Panel_Language/Btn_Language_{0}", 2));
    }
}

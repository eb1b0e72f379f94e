/*
 * Acts as the game's central controller, keeping shared state in static fields that other scripts
 * read. Awake resets the state and popup index, loads saved progress into savedGame and binds the
 * player's ready and game-over callbacks. Start caches and hides the UI pages and fills the static
 * lookup tables for animator hashes, prefab indexes and sound indexes. Finish_Loading scatters
 * items and a jewel, shows the start page and seeds five dinosaur slots, each cycling through
 * three species and refilled by Set_DinoInfo. Every frame Update handles the Cancel button, sets
 * m_fDeltaTime to zero while pausing popups are open, and runs the static dinoUpdater.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System;
using UnityEngine.SceneManagement;
using MEC;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Start adds an animator hash to m_AnimHashes for every entry from WALK to MOVEINDEX, so
    /// NUMBER never gets an entry.
    /// </summary>
    public enum ANIM_IDX : int
    {
        WALK = 0,
        RUN,
        DIE,
        BITE,
        HIT,
        RIGHT,
        LEFT,
        JUMP,
        TAKEOFF,
        FLY,
        GLIDE,
        STATIONARY,
        FALL,
        LAND,
        MOVE,
        ROAR,
        EAT,
        DODGE,
        HOLD,
        BITEINDEX,
        MOVEINDEX,
        NUMBER
    }

    public enum ACTION_IDX : int
    {
        IDLE = 0,
        WALK,
        RUN,
        ATTACK,
        HIT,
        DIE,
        JUMP,
        TAKEOFF,
        FLY,
        GLIDE,
        STATIONARY,
        FALL,
        LAND,
        MOVE,
        BITE,
        EAT,
        ROAR,
        DODGE,
        HOLD
    }

    /// <summary>
    /// Stored in the static m_iGameState; Update reads GAMEOVER and RESULT to decide what the
    /// Cancel button does.
    /// </summary>
    public enum GAME_STATE : int
    {
        OPENING = 0,
        WAITSTART,
        READY,
        START,
        PLAY,
        CONTINUE,
        COUNTWAIT,
        GAMEOVER,
        RESULT
    }

    /// <summary>
    /// Stored in the static m_iPopupIndex; while it is ASKQUIT, COUNTWAIT, QUESTCOMPLETE,
    /// ASKCONTINUE or OPTIONS, Update holds m_fDeltaTime at zero.
    /// </summary>
    public enum POPUP_IDX : int
    {
        NONE = 0,
        ASKQUIT,
        BUYCOIN,
        BUYJEWEL,
        ASKBUYCOIN,
        BUYINGJEWEL,
        ASKBUYJEWEL,
        CONFIRMLEVELUP,
        NOGOLD,
        NOJEWEL,
        COUNTWAIT,
        QUESTCOMPLETE,
        ASKCONTINUE,
        OPTIONS,
        ACHIEVEMENT,
        ASKSIGNINGPG,
        ADREWARD,
        LEVELUP,
        BABYINFO,
        FAILEDCONNECT,
        FAILEDAD,
        TIPS,
        FAILEDREWARD,
        ADREMAIN,
        EVENT
    }

    public enum ITEM_IDX : int
    {
        JEWEL = 0,
        EGGS,
        MUSHROOM
    }

    /// <summary>
    /// Values 0 to 14 serve directly as indexes into prefab_Dinosaurs through m_DinoTypes, so the
    /// prefab array must follow this enum's order; PLAYER is left out of that map.
    /// </summary>
    public enum DINO_IDX : int
    {
        ANKYLOSAURUS = 0,
        APATOSAURUS,
        CARNOTAURUS,
        EDMONTONIA,
        MAIASAURA,
        VELOCIRAPTOR,
        PARASAUROLOPHUS,
        SPINOSAURUS,
        STEGOSAURUS,
        TRICERATOPS,
        TYRANNOSAURUS,
        COMPSOGNATHUS,
        PTERANODON,
        ICHTHYOSTEGA,
        OVIRAPTOR,
        PLAYER
    }

    /// <summary>
    /// End only bounds the loop in Start that fills m_DinoSndIdx, so it has no entry of its own.
    /// </summary>
    public enum DinoSnd_Idx : int
    {
        Attack = 0,
        Impact,
        Die,
        Appear,
        Flap,
        End
    }

    /// <summary>
    /// Holds persistent progress; Awake sets a fresh instance, LoadGame replaces it when the file
    /// deserializes, and SaveGame writes it out whole.
    /// </summary>
    public static GameData savedGame;

    /// <summary>
    /// These static tables outlive a scene reload, which is why Start clears each one before
    /// adding; Add would throw on a key that is already there.
    /// </summary>
    public static Dictionary<ANIM_IDX, int> m_AnimHashes = new Dictionary<ANIM_IDX, int>();
    public static Dictionary<DINO_IDX, int> m_DinoTypes = new Dictionary<DINO_IDX, int>();
    public static Dictionary<DinoSnd_Idx, int> m_DinoSndIdx = new Dictionary<DinoSnd_Idx, int>();

    public GameObject[] prefab_Dinosaurs;
    public GameObject prefab_Pack;
    public GameObject[] prefab_Items;
    public GameObject prefab_Jewel;

    /// <summary>
    /// Start finds these by name and hides them; Finish_Loading, Game_Next, Set_Result and the
    /// popup methods show them again.
    /// </summary>
    private GameObject page_Start, page_Result, pop_AskQuit, pop_Event, btn_Options;
    /// <summary>
    /// Keyed by the running m_iItemLength counter, so each key is added once and is never reused.
    /// </summary>
    private Dictionary<int, GameObject> obj_Items;
    /// <summary>
    /// Per-run data, created in Awake and set to null in OnDestroy.
    /// </summary>
    public static GameManager.PlayData gData;
    public static POPUP_IDX m_iPopupIndex = POPUP_IDX.NONE;
    public static GAME_STATE m_iGameState = GAME_STATE.OPENING;
    /// <summary>
    /// Three rows by five slots: the column is the slot, and savedGame.DinoIndexes[slot] % 3 picks
    /// the row that spawns next.
    /// </summary>
    private DINO_IDX[,] m_iDinoSet;
    /// <summary>
    /// Live count for each of the five slots; Create_Dino adds one per dinosaur, a pair of packs
    /// adds two, and Set_DinoInfo subtracts one.
    /// </summary>
    private int[] m_iDinoCounts;
    private GameObject obj_Jewel;
    private int m_iItemLength;

    public static Shader dissolveShader;
    public static GameObject panel_PopBack;

    /// <summary>
    /// Frame time that other scripts can read instead of Time.deltaTime; it is zero while a pausing
    /// popup is open, which freezes anything that scales by it.
    /// </summary>
    public static float m_fDeltaTime;

    public Font[] m_Fonts;
    /// <summary>
    /// Indexed by the TAG enum below, so the two must stay in the same order.
    /// </summary>
    public static string[] tagStrings = { "TREX", "BABY", "DINO", "OBSTACLE" };
    public enum TAG : int { PLAYER = 0, BABY, DINO, OBSTACLE }
    public static Font[] myFonts;

    /// <summary>
    /// Counts finished runs that were not continued since the last interstitial ad.
    /// </summary>
    int m_iCountPlay;

    dlg_SetGameReady set_GameReady;
    dlg_SetGameOver set_GameOver;
    public static dlg_SetDinoInfo set_DinoInfo;
    public static dlg_DinoUpdater dinoUpdater;

    /// <summary>
    /// Compared with the "VersionString" preference in Finish_Loading; a mismatch shows the event
    /// popup and grants 100 jewels once, after which the preference is updated.
    /// </summary>
    string str_Version = "0.1.0";

    /// <summary>
    /// Serialized whole with BinaryFormatter into savedGame.gd; the constructor's values are what a
    /// new player starts with and what stays in place if loading fails.
    /// </summary>
    [Serializable]
    public class GameData
    {
        public int Level;
        public long Experience;
        public float Health;
        public float Attack;
        public float Speed;
        public float PlayTime;
        public int Kill;
        public long HighScore;
        public long Rank;
        public long Total;
        public long Coin;
        public long Jewel;
        public int TextureIndex;
        public int Level_Item_Meat;
        public int Level_Item_Bone;
        public int Level_Item_Baby;
        public int Level_Item_Multi;
        public int Level_Skill_Cry;
        public int Level_Skill_Combo;
        public int Level_Skill_Shock;
        public BabyInfo[] babyInfo;
        public QuestInfo questInfo;
        public int[] DinoIndexes;
        public bool isRewarded;        //已奖励  所有人都可以获得每天一次的奖励
        public string RewardedTime;    //最近一次获得奖励的时间
        public bool isSignedInGoogle;  //已签入googleplus
        public bool isWantToSignIn;    //想要Google plus签入
        public bool[] isAchieved;

        public GameData()
        {
            this.Level = 1;
            this.Experience = 0;
            this.Health = 200.0f;
            this.Attack = 20.0f;
            this.Speed = 20.0f;
            this.Kill = 0;
            this.PlayTime = 0.0f;
            this.HighScore = 0;
            this.Rank = 1L;
            this.Total = 0;
            this.Coin = 0;
            this.Jewel = 0;
            this.TextureIndex = 0;
            this.Level_Item_Meat = 0;
            this.Level_Item_Bone = 0;
            this.Level_Item_Baby = 0;
            this.Level_Item_Multi = 0;
            this.Level_Skill_Cry = 0;
            this.Level_Skill_Combo = 0;
            this.Level_Skill_Shock = 0;

            babyInfo = new BabyInfo[4];
            for (int i = 0; i < 4; i++)
            {
                babyInfo[i] = new BabyInfo();
            }

            questInfo = new QuestInfo();

            // One entry per slot, taken modulo 3 to pick a row of m_iDinoSet, so 13 acts as row 1
            // and 14 as row 2.
            DinoIndexes = new int[5] { 2, 0, 13, 14, 4 };

            isRewarded = false;
            RewardedTime = "1/1/2017 4:58:33 PM";

            isSignedInGoogle = false;
            isWantToSignIn = true;

            // Twenty flags, all false at the start.
            isAchieved = new bool[20];
            for (int i = 0; i < 20; i++)
            {
                isAchieved[i] = false;
            }
        }

    }

    /// <summary>
    /// Stored as a fixed array of four in GameData; a new entry is inactive with every value at
    /// zero.
    /// </summary>
    [Serializable]
    public class BabyInfo
    {
        public bool isActive;
        public int Level;
        public int Experience;
        public float Attack;
        public float Speed;


        public BabyInfo()
        {
            this.isActive = false;
            this.Level = 0;
            this.Experience = 0;
            this.Attack = 0.0f;
            this.Speed = 0.0f;


        }
    }

    /// <summary>
    /// Starts at index 0, progress 0, round 1.
    /// </summary>
    [Serializable]
    public class QuestInfo
    {
        public int Index;
        public int Progress;
        public int QuestRound;


        public QuestInfo()
        {
            this.Index = 0;
            this.Progress = 0;
            this.QuestRound = 1;


        }
    }

    /// <summary>
    /// Not marked Serializable and never saved; it lasts for the session only, and m_iCurrentCoin
    /// keeps the language default of 0.
    /// </summary>
    public class PlayData
    {
        public Vector2 m_vCameraAngle;
        public long m_iCurrentScore;
        public long m_iCurrentCoin;
        public bool isFollowCam;

        public PlayData()
        {
            m_vCameraAngle = new Vector2(0.0f, 0.0f);
            this.m_iCurrentScore = 0;
            this.isFollowCam = false;
        }
    }

    /// <summary>
    /// Installed by LoadGame so that deserialization can resolve only the four listed types.
    /// </summary>
    private sealed class SaveGameBinder : SerializationBinder
    {
        private static readonly Type[] allowedTypes =
        {
            typeof(GameData), typeof(BabyInfo), typeof(BabyInfo[]), typeof(QuestInfo)
        };

        /// <summary>
        /// Compares the requested type name with each allowed type's full name and ignores the
        /// assembly name; any other name throws SerializationException, which LoadGame catches,
        /// leaving the fresh GameData in place.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            foreach (Type allowed in allowedTypes)
            {
                if (allowed.FullName == typeName)
                {
                    return allowed;
                }
            }
            throw new SerializationException("Unexpected type in save file: " + typeName);
        }
    }

    #region Unity Standard Functions
    /// <summary>
    /// Order matters: gData and a fresh savedGame must exist before LoadGame, because its first-run
    /// branch writes gData.isFollowCam and a failed load falls back to the defaults. The scene must
    /// contain an object named "Player" with a PlayerManager.
    /// </summary>
    void Awake()
    {
        Set_GameState(GAME_STATE.OPENING);

        Set_Popup(POPUP_IDX.NONE);

        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 120;

        gData = new PlayData();
        savedGame = new GameData();
        LoadGame();

        PlayerManager player = GameObject.Find("Player").GetComponent<PlayerManager>();

        set_GameReady = player.Set_Ready;
        set_GameOver = player.Set_GameOver;
        set_DinoInfo = Set_DinoInfo;

        m_iDinoCounts = new int[5];
        m_iItemLength = 0;
        obj_Items = new Dictionary<int, GameObject>();

        //ffffffffffffffff  摄像机跟随球  into PlayData
        if (PlayerPrefs.GetInt("FollowCam").Equals(1))
        {
            gData.isFollowCam = true;
        }
        //ffffffffffffffff  Back panel

        panel_PopBack = GameObject.Find("Panel_PopBack");
        // GameObject.Find only returns active objects, so the panel is looked up before it is
        // hidden and kept in the static field for later use.
        panel_PopBack.SetActive(false);

        //ffffffffffffffff  字体

        myFonts = m_Fonts;

        m_iCountPlay = 0;

        //ffffffffffffffff   添加删减左上角按钮

        Debug.Log("====>左上角按钮关闭 更多精彩预留");
        // Hides the achievement and ranking buttons at this path when they exist; each is looked
        // up twice, once to test and once to hide.
        if (GameObject.Find("UI Canvas/Page_Start/Panel_Currency/Btn_Achieve"))
        {
            Debug.Log("====>找到");
            GameObject.Find("UI Canvas/Page_Start/Panel_Currency/Btn_Achieve").SetActive(false);
        }
        if (GameObject.Find("UI Canvas/Page_Start/Panel_Currency/Btn_Ranking"))
        {
            Debug.Log("====>找到2");
            GameObject.Find("UI Canvas/Page_Start/Panel_Currency/Btn_Ranking").SetActive(false);
        }
    }

    /// <summary>
    /// Each page is found while still active and hidden straight away, so from then on these cached
    /// references are the only way to reach them.
    /// </summary>
    void Start()
    {
        Set_DinoSet();

        dissolveShader = Shader.Find("3y3net/CustomDissolve");

        page_Start = GameObject.Find("Page_Start");
        page_Start.SetActive(false);

        page_Result = GameObject.Find("Page_Result");
        page_Result.SetActive(false);

        pop_AskQuit = GameObject.Find("Pop_AskQuit");
        pop_AskQuit.SetActive(false);

        btn_Options = GameObject.Find("Panel_Option");
        btn_Options.SetActive(false);

        pop_Event = GameObject.Find("Pop_Event");
        pop_Event.SetActive(false);


        m_AnimHashes.Clear();
        m_AnimHashes.Add(ANIM_IDX.WALK, Animator.StringToHash("isWalk"));
        m_AnimHashes.Add(ANIM_IDX.RUN, Animator.StringToHash("isRun"));
        m_AnimHashes.Add(ANIM_IDX.DIE, Animator.StringToHash("isDie"));
        m_AnimHashes.Add(ANIM_IDX.BITE, Animator.StringToHash("isBite"));
        m_AnimHashes.Add(ANIM_IDX.HIT, Animator.StringToHash("isHit"));
        m_AnimHashes.Add(ANIM_IDX.RIGHT, Animator.StringToHash("isRight"));
        m_AnimHashes.Add(ANIM_IDX.LEFT, Animator.StringToHash("isLeft"));
        m_AnimHashes.Add(ANIM_IDX.JUMP, Animator.StringToHash("isJump"));
        m_AnimHashes.Add(ANIM_IDX.TAKEOFF, Animator.StringToHash("isTakeOff"));
        m_AnimHashes.Add(ANIM_IDX.FLY, Animator.StringToHash("isFly"));
        m_AnimHashes.Add(ANIM_IDX.GLIDE, Animator.StringToHash("isGlide"));
        m_AnimHashes.Add(ANIM_IDX.STATIONARY, Animator.StringToHash("isStationary"));
        m_AnimHashes.Add(ANIM_IDX.FALL, Animator.StringToHash("isFall"));
        m_AnimHashes.Add(ANIM_IDX.LAND, Animator.StringToHash("isLand"));
        m_AnimHashes.Add(ANIM_IDX.MOVE, Animator.StringToHash("isMove"));
        m_AnimHashes.Add(ANIM_IDX.ROAR, Animator.StringToHash("isRoar"));
        m_AnimHashes.Add(ANIM_IDX.EAT, Animator.StringToHash("isEat"));
        m_AnimHashes.Add(ANIM_IDX.DODGE, Animator.StringToHash("isDodge"));
        m_AnimHashes.Add(ANIM_IDX.HOLD, Animator.StringToHash("isHold"));
        m_AnimHashes.Add(ANIM_IDX.BITEINDEX, Animator.StringToHash("iBiteIndex"));
        m_AnimHashes.Add(ANIM_IDX.MOVEINDEX, Animator.StringToHash("iMoveIndex"));

        m_DinoTypes.Clear();
        // Maps each species to its own number, 0 to 14, with PLAYER excluded.
        for (int i = 0; i < (int)DINO_IDX.PLAYER; i++)
        {
            m_DinoTypes.Add((DINO_IDX)i, i);
        }
        m_DinoSndIdx.Clear();
        for (int i = 0; i < (int)DinoSnd_Idx.End; i++)
        {
            m_DinoSndIdx.Add((DinoSnd_Idx)i, i);
        }
    }

    /// <summary>
    /// When Cancel is released, the ASKCONTINUE popup ends the game, the GAMEOVER state moves on to
    /// the result page, and otherwise, outside RESULT and with no popup open, the quit prompt
    /// opens.
    /// </summary>
    void Update()
    {
        if (Input.GetButtonUp("Cancel"))
        {
            if (m_iPopupIndex.Equals(POPUP_IDX.ASKCONTINUE))
            {
                set_GameOver();
            }
            else if (m_iGameState.Equals(GAME_STATE.GAMEOVER))
            {
                Set_Result();
                // GameObject.Find needs this panel to be active at that moment.
                GameObject.Find("Panel_GameOver").SetActive(false);
                UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.POP);
            }
            else if (!m_iGameState.Equals(GAME_STATE.RESULT) && m_iPopupIndex.Equals(POPUP_IDX.NONE))
            {
                Open_AskQuitPopup();
            }

        }

        if (m_iPopupIndex.Equals(POPUP_IDX.ASKQUIT)
            || m_iPopupIndex.Equals(POPUP_IDX.COUNTWAIT)
            || m_iPopupIndex.Equals(POPUP_IDX.QUESTCOMPLETE)
            || m_iPopupIndex.Equals(POPUP_IDX.ASKCONTINUE)
            || m_iPopupIndex.Equals(POPUP_IDX.OPTIONS))
        {
            m_fDeltaTime = 0.0f;
        }
        else
        {
            m_fDeltaTime = Time.deltaTime;
        }

        // Called after m_fDeltaTime is set, so attached updaters see this frame's value.
        if (dinoUpdater != null)
        {
            dinoUpdater();
        }
    }

    /// <summary>
    /// set_DinoInfo points to a method of this instance, so it is cleared along with dinoUpdater
    /// and gData; a disabled manager leaves them set.
    /// </summary>
    void OnDestroy()
    {
        if (enabled)
        {
            set_DinoInfo = null;
            dinoUpdater = null;
            gData = null;
        }
    }
    #endregion

    /// <summary>
    /// Each column holds the three species that Set_DinoInfo's switch maps to that column's number,
    /// for example column 2 holds ICHTHYOSTEGA, PTERANODON and APATOSAURUS, all mapped to 2.
    /// </summary>
    public void Set_DinoSet()
    {
        m_iDinoSet = new DINO_IDX[3, 5] {
            {DINO_IDX.CARNOTAURUS,DINO_IDX.ANKYLOSAURUS,DINO_IDX.ICHTHYOSTEGA,DINO_IDX.OVIRAPTOR,DINO_IDX.MAIASAURA},
            {DINO_IDX.SPINOSAURUS, DINO_IDX.TRICERATOPS, DINO_IDX.PTERANODON, DINO_IDX.COMPSOGNATHUS, DINO_IDX.PARASAUROLOPHUS},
            {DINO_IDX.TYRANNOSAURUS, DINO_IDX.STEGOSAURUS, DINO_IDX.APATOSAURUS, DINO_IDX.VELOCIRAPTOR, DINO_IDX.EDMONTONIA} };
    }

    public void Finish_Loading()
    {
        //ffffffffffffffff  生成地上散布物品

        Start_CreateItems();

        //ffffffffffffffff  Jewel randomly

        Create_Jewel();

        // Calls the PlayerManager's Set_Ready, bound in Awake.
        set_GameReady();
        page_Start.SetActive(true);
        btn_Options.SetActive(true);

        // The counts start at zero, so each call drops its slot to -1, which is below 1 and makes
        // the slot spawn.
        for (int i = 0; i < m_iDinoCounts.Length; i++)
        {
            // With the default DinoIndexes, slot 0 reads row 2 % 3 = 2, which is TYRANNOSAURUS;
            // Set_DinoInfo spawns two of it and moves the slot to row (2 + 1) % 3 = 0.
            Set_DinoInfo(this.m_iDinoSet[savedGame.DinoIndexes[i] % 3, i]);
        }

        //ffffffffffffffff  Games：更新告知

        if (!PlayerPrefs.GetString("VersionString").Equals(str_Version))
        {
            pop_Event.SetActive(true);
            Set_Popup(POPUP_IDX.EVENT);
            savedGame.Jewel = savedGame.Jewel + 100;
            UIManager.set_EffSparks(new Vector2(0.0f, 0.0f));
            PlayerPrefs.SetString("VersionString", str_Version);
            Debug.Log("I have version string now. " + PlayerPrefs.GetString("VersionString"));
            GameManager.SaveGame();
        }
        else
        {
            // On a matching version the popup object is destroyed rather than hidden.
            Destroy(pop_Event);
        }
    }

    public void Close_PopEvent()
    {
        // Refreshes the jewel display after the 100 jewels granted with this popup.
        UIItemManager.set_JewelText();
        Set_Popup(POPUP_IDX.NONE);
        pop_Event.SetActive(false);
    }


    /// <summary>
    /// Saves the player's choice not to sign in, so both flags persist as false.
    /// </summary>
    public void Button_DontWantToSignIn()
    {
        savedGame.isSignedInGoogle = false;
        savedGame.isWantToSignIn = false;
        GameManager.SaveGame();
    }


    #region Popup Managers

    public void Open_AskQuitPopup()
    {
        pop_AskQuit.SetActive(true);

        // The Language preference is 0 or 1 (LoadGame sets 1 for a Korean system language) and
        // picks both the string column and the font.
        int m_Language = PlayerPrefs.GetInt("Language");
        string[,] m_Str = new string[,] { { "你想退出吗?", "게임을 중단하시겠습니까?" },
                                       { "是","예" },
                                       { "否", "아니요" } };

        Text txt_AskQuit = pop_AskQuit.transform.Find("Panel_AskQuit/Txt_AskQuit").GetComponent<Text>();
        txt_AskQuit.font = myFonts[m_Language];
        // Language 0 gives size 30 and language 1 gives 25.
        txt_AskQuit.fontSize = 30 - (5 * m_Language);
        txt_AskQuit.text = m_Str[0, m_Language];


        Text txt_Yes = pop_AskQuit.transform.Find("Btn_Yes/Txt_Yes").GetComponent<Text>();
        txt_Yes.font = myFonts[m_Language];
        txt_Yes.text = m_Str[1, m_Language];

        Text txt_No = pop_AskQuit.transform.Find("Btn_No/Txt_No").GetComponent<Text>();
        txt_No.font = myFonts[m_Language];
        txt_No.text = m_Str[2, m_Language];
        Set_Popup(POPUP_IDX.ASKQUIT);
    }
    #endregion

    /// <summary>
    /// Hides the result page and readies the player for another run.
    /// </summary>
    public void Game_Next()
    {
        page_Result.SetActive(false);
        set_GameReady();
        page_Start.SetActive(true);
    }

    /// <summary>
    /// Maps the species to its slot, subtracts one from that slot's count and, once the count falls
    /// below 1, spawns the slot's next species. A value that no case matches, such as PLAYER,
    /// leaves idx at 0 and counts against slot 0.
    /// </summary>
    void Set_DinoInfo(DINO_IDX dinoIdx)
    {
        int idx = 0;
        switch (dinoIdx)
        {
            case DINO_IDX.CARNOTAURUS:
            case DINO_IDX.SPINOSAURUS:
            case DINO_IDX.TYRANNOSAURUS:
                idx = 0;
                break;
            case DINO_IDX.ANKYLOSAURUS:
            case DINO_IDX.STEGOSAURUS:
            case DINO_IDX.TRICERATOPS:
                idx = 1;
                break;
            case DINO_IDX.APATOSAURUS:
            case DINO_IDX.PTERANODON:
            case DINO_IDX.ICHTHYOSTEGA:
                idx = 2;
                break;
            case DINO_IDX.VELOCIRAPTOR:
            case DINO_IDX.COMPSOGNATHUS:
            case DINO_IDX.OVIRAPTOR:
                idx = 3;
                break;
            case DINO_IDX.EDMONTONIA:
            case DINO_IDX.MAIASAURA:
            case DINO_IDX.PARASAUROLOPHUS:
                idx = 4;
                break;
            default:
                break;
        }
        m_iDinoCounts[idx]--;
        if (m_iDinoCounts[idx] < 1)
        {
            // Clamps a negative count back to zero before the spawns add to it.
            m_iDinoCounts[idx] = 0;
            DINO_IDX dinoType = this.m_iDinoSet[savedGame.DinoIndexes[idx] % 3, idx];
            // Starts at 3 and gains one for each level threshold passed, so level 25 gives 5 and
            // level 31 gives 6.
            int creatingNumber = 3;

            if (savedGame.Level > 10)
            {
                creatingNumber++;
            }
            if (savedGame.Level > 20)
            {
                creatingNumber++;
            }
            if (savedGame.Level > 30)
            {
                creatingNumber++;
            }

            //ffffffffffffffff  小恐龙组队

            if (dinoType.Equals(DINO_IDX.MAIASAURA) || dinoType.Equals(DINO_IDX.VELOCIRAPTOR) || dinoType.Equals(DINO_IDX.PARASAUROLOPHUS))
            {
                // Random.Range with int arguments excludes the maximum, so with creatingNumber 5
                // each pack gets 5 to 7 members; the count goes up by 2 for the two packs, not by
                // their members.
                Create_Pack(dinoType, UnityEngine.Random.Range(creatingNumber, creatingNumber + 3));
                Create_Pack(dinoType, UnityEngine.Random.Range(creatingNumber, creatingNumber + 3));
                m_iDinoCounts[idx] += 2;
            }
            else if (dinoType.Equals(DINO_IDX.COMPSOGNATHUS) || dinoType.Equals(DINO_IDX.OVIRAPTOR))
            {
                // These species come in larger packs: with creatingNumber 3, each pack has 5 to 7
                // members.
                Create_Pack(dinoType, UnityEngine.Random.Range(creatingNumber + 2, creatingNumber + 5));
                Create_Pack(dinoType, UnityEngine.Random.Range(creatingNumber + 2, creatingNumber + 5));
                m_iDinoCounts[idx] += 2;
            }
            else
            {
                // Create_Dino raises the slot count by one itself, so the two calls leave it at 2.
                Create_Dino(dinoType, idx);

                Create_Dino(dinoType, idx);
            }

            // Moves the slot to the next of its three rows, wrapping 2 to 0, and the change
            // persists with the next save.
            savedGame.DinoIndexes[idx] = (savedGame.DinoIndexes[idx] + 1) % 3;
        }
    }

    /// <summary>
    /// ICHTHYOSTEGA is instantiated at its prefab's own position; every other species gets a
    /// sampled spot on the ground and a random yaw. The slot count goes up in both cases.
    /// </summary>
    void Create_Dino(DINO_IDX m_Index, int _idx)
    {
        Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);

        GameObject dino = null;

        if (m_Index.Equals(DINO_IDX.ICHTHYOSTEGA))
        {
            dino = Instantiate(prefab_Dinosaurs[m_DinoTypes[m_Index]]);
            // Unity names instances with a seven-character "(Clone)" suffix, which this cut
            // removes.
            dino.name = dino.name.Substring(0, dino.name.Length - 7);
        }
        else
        {
            float dist = 0.0f;
            // Samples x and z from 120 units behind to 250 units ahead of
            // TerrainManager.curPosition (its y is used as z) and retries until the squared
            // distance is at least 1024, that is, 32 units from the player.
            do
            {
                pos = new Vector3(UnityEngine.Random.Range(TerrainManager.curPosition.x - 120, TerrainManager.curPosition.x + 250),
                                  0.0f,
                                  UnityEngine.Random.Range(TerrainManager.curPosition.y - 120, TerrainManager.curPosition.y + 250));
                dist = (PlayerManager.pData.myPosition - pos).sqrMagnitude;
            } while (dist < 1024);
            pos.y = TerrainManager.get_MyHeight(pos);
            dino = Instantiate(prefab_Dinosaurs[m_DinoTypes[m_Index]], pos, Quaternion.Euler(0.0f, UnityEngine.Random.Range(0.0f, 360.0f), 0.0f));
            dino.name = dino.name.Substring(0, dino.name.Length - 7);
        }
        m_iDinoCounts[_idx]++;
    }


    /// <summary>
    /// Uses the same placement rule as Create_Dino, but y stays 0 here; PackManager.Set_Pack
    /// receives the species, its prefab and the member count.
    /// </summary>
    void Create_Pack(DINO_IDX dinoIndex, int _number)
    {
        Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);
        float dist = 0.0f;
        do
        {
            pos = new Vector3(UnityEngine.Random.Range(TerrainManager.curPosition.x - 120, TerrainManager.curPosition.x + 250),
                              0.0f,
                              UnityEngine.Random.Range(TerrainManager.curPosition.y - 120, TerrainManager.curPosition.y + 250));
            dist = (PlayerManager.pData.myPosition - pos).sqrMagnitude;
        } while (dist < 1024);

        GameObject _myPackObject = Instantiate(prefab_Pack, pos, Quaternion.identity);

        _myPackObject.GetComponent<PackManager>().Set_Pack(dinoIndex, prefab_Dinosaurs[m_DinoTypes[dinoIndex]], _number);
    }

    #region Settings
    public static void Set_GameState(GAME_STATE m_State)
    {
        m_iGameState = m_State;
    }
    public static void Set_Popup(POPUP_IDX m_Popup)
    {
        m_iPopupIndex = m_Popup;
    }
    #endregion

    #region Data Save & Load
    /// <summary>
    /// File.Create replaces any existing save, and every field of savedGame is written each time.
    /// </summary>
    public static void SaveGame()
    {
        BinaryFormatter Fmr = new BinaryFormatter();
        using (FileStream File = System.IO.File.Create(Application.persistentDataPath + "/savedGame.gd"))
        {
            Fmr.Serialize(File, savedGame);
        }
    }

    /// <summary>
    /// When a save exists it is deserialized through SaveGameBinder; otherwise default preferences
    /// are written along with a first save. Both paths then apply the quality preference plus 2, so
    /// the default Quality of 2 gives quality level 4.
    /// </summary>
    private void LoadGame()
    {
        if (System.IO.File.Exists(Application.persistentDataPath + "/savedGame.gd"))
        {
            Debug.Log("application path = " + Application.persistentDataPath);
            BinaryFormatter Fmr = new BinaryFormatter();
            Fmr.Binder = new SaveGameBinder();
            using (FileStream File = System.IO.File.Open(Application.persistentDataPath + "/savedGame.gd", FileMode.Open))
            {
                try
                {
                    savedGame = (GameData)Fmr.Deserialize(File);
                }
                catch (SerializationException e)
                {
                    // a corrupt or refused save is not loaded: the game goes on with a new one
                    Debug.LogException(e);
                }
            }
        }
        else
        {
            PlayerPrefs.SetInt("isPlayBGM", 1);
            PlayerPrefs.SetInt("CamDistance", 0);
            PlayerPrefs.SetInt("isRaining", 1);
            PlayerPrefs.SetInt("Quality", 2);
            PlayerPrefs.SetInt("FollowCam", 0);

            if (Application.systemLanguage.Equals(SystemLanguage.Korean))
            {
                PlayerPrefs.SetInt("Language", 1);
            }
            else
            {
                PlayerPrefs.SetInt("Language", 0);
            }

            // Safe to write because Awake creates gData before it calls LoadGame.
            gData.isFollowCam = false;

            // Storing the version on a first run means Finish_Loading does not show the event
            // popup to a new player.
            PlayerPrefs.SetString("VersionString", str_Version);
            SaveGame();
        }

        QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("Quality") + 2);
        Debug.Log("Quality Level = " + QualitySettings.GetQualityLevel());
    }
    #endregion

    /// <summary>
    /// Adds savedGame.PlayTime times 10, truncated to an int, to the score: 12.57 adds 125. A new
    /// high score is sent to the leaderboard when the player is signed in. Every third finished run
    /// without a continue shows an interstitial, and a continued run resets the counter.
    /// </summary>
    public void Set_Result()
    {
        gData.m_iCurrentScore += (int)(savedGame.PlayTime * 10);
        if (gData.m_iCurrentScore > savedGame.HighScore)
        {
            savedGame.HighScore = gData.m_iCurrentScore;
            if (savedGame.isSignedInGoogle)
            {
                GameObject.Find("GameManager").GetComponent<GPG>().ScoreToLeaderboard();
            }
        }
        page_Result.SetActive(true);
        Set_GameState(GAME_STATE.RESULT);
        if (!PlayerManager.pData.isContinued)
        {
            m_iCountPlay++;
            if (m_iCountPlay > 2)
            {
                m_iCountPlay = 0;
                AdManager.adInstance.ShowInterstitial(false);
            }
        }
        else
        {
            m_iCountPlay = 0;
        }
    }

    #region Item Creating
    public void Start_CreateItems()
    {
        // Runs through MEC's Timing, so the items appear over several frames instead of all at
        // once.
        Timing.RunCoroutine(Create_Items());
    }

    /// <summary>
    /// Spawns one item every 0.1 seconds, alternating prefab_Items[0] and [1] by the counter's
    /// parity, until the counter reaches PlayerManager.m_fItemValue. The counter is never reset, so
    /// a later call adds items only if that value has grown.
    /// </summary>
    IEnumerator<float> Create_Items()
    {
        while (m_iItemLength < PlayerManager.m_fItemValue)
        {
            Vector3 pos = new Vector3(UnityEngine.Random.Range(TerrainManager.curPosition.x - 120, TerrainManager.curPosition.x + 250),
                                      0.0f,
                                      UnityEngine.Random.Range(TerrainManager.curPosition.y - 120, TerrainManager.curPosition.y + 250));

            obj_Items.Add(m_iItemLength, Instantiate(prefab_Items[m_iItemLength % 2], pos, Quaternion.identity));
            // The terrain height is read from the new instance's transform before it is moved, and
            // even-indexed items sit one unit higher.
            pos.y = TerrainManager.get_MyHeightForOnce(obj_Items[m_iItemLength].transform, true);
            if ((m_iItemLength % 2).Equals(0))
            {
                pos.y = pos.y + 1;
            }
            obj_Items[m_iItemLength].transform.position = pos;

            m_iItemLength++;
            yield return Timing.WaitForSeconds(0.1f);
        }

    }

    /// <summary>
    /// Places one jewel 3 units above the terrain at a spot sampled from the same area as the
    /// items; the instance is not stored.
    /// </summary>
    void Create_Jewel()
    {
        Vector3 pos = new Vector3(UnityEngine.Random.Range(TerrainManager.curPosition.x - 120, TerrainManager.curPosition.x + 250),
                                  0.0f,
                                  UnityEngine.Random.Range(TerrainManager.curPosition.y - 120, TerrainManager.curPosition.y + 250));
        GameObject _jewel = Instantiate(prefab_Jewel, pos, Quaternion.identity);
        pos.y = TerrainManager.get_MyHeightForOnce(_jewel.transform, true) + 3.0f;
        _jewel.transform.position = pos;
    }
    #endregion

    private delegate void dlg_SetGameReady();
    private delegate void dlg_SetGameOver();
    public delegate void dlg_SetDinoInfo(DINO_IDX dinoIdx);
    public delegate void dlg_DinoUpdater();
}

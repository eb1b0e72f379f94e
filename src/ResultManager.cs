/*
 * Runs the end-of-round result page. When the panel is enabled it fills in kills, play time,
 * score, coins and character stats from GameManager.savedGame and the static game and player data,
 * and grows the panel in with a scale animation. It then moves the round's experience into saved
 * experience tick by tick, raising the level and showing a level-up popup when needed. After that,
 * or at once when there is no experience, it awards achievements from a fixed table, shows them
 * one by one in a popup, pays their rewards and saves. Button_Next shrinks the page away and hands
 * control back to GameManager through a cached delegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MEC;
using UnityEngine;
using UnityEngine.UI;

public class ResultManager : MonoBehaviour
{
    /// <summary>
    /// Delegates are bound once in Awake to methods on the scene's GameManager and Player objects,
    /// so later calls skip the name lookup.
    /// </summary>
    private delegate void dlg_GameNext();
    dlg_GameNext game_Next;
    private delegate void dlg_SetPlayerValues();
    dlg_SetPlayerValues set_PlayerValues;
    /// <summary>
    /// Rebuilt on each enable from the active baby objects, and null when there are none.
    /// </summary>
    private delegate void dlg_SetBabyResult();
    dlg_SetBabyResult set_BabyResult;

    /// <summary>
    /// Index 0 is level, 1 is experience as current/needed, 2 health, 3 attack and 4 speed, as
    /// filled in by OnEnable and Get_Experience.
    /// </summary>
    public Text[] txt_DinoInfo;
    /// <summary>
    /// Index 0 is kills, 1 play time, 2 score, 3 gained experience and 4 coins.
    /// </summary>
    public Text[] txt_Result;
    public Image img_ExpBar;

    public Text txt_Achievement;
    public Text txt_Amount;
    public Image img_Reward;
    /// <summary>
    /// Close_PopAchievement shows index 0 for coin rewards and index 1 for jewel rewards.
    /// </summary>
    public Sprite[] spr_Reward;

    /// <summary>
    /// One table entry: Quantity is the threshold tested in Check_Achievement, Amount is the reward
    /// paid in Close_PopAchievement, and Content is the text built by Set_Language.
    /// </summary>
    public class Achievement
    {
        public long Quantity;
        public bool isJewel; // [idx]<5 , 10 <= [idx] < 15
        public long Amount;
        public string Content;

        public Achievement(int _id)
        {
            Quantity = 1;
            isJewel = false;
            Amount = 0;
            Content = string.Empty;
        }
    }
    /// <summary>
    /// Awake fills entries 0-19 in four groups of five: kills (0-4), minutes played (5-9), player
    /// level (10-14) and baby level (15-19).
    /// </summary>
    private Achievement[] myAchievement;

    RectTransform m_RectTransform;
    GameObject pop_LevelUp;
    GameObject pop_Achievement;
    Text txt_Level;

    int m_iLanguage;
    /// <summary>
    /// True while the open or close scale animation runs; it blocks Button_Next, and clearing it
    /// ends the animation loops.
    /// </summary>
    bool isOpening;
    /// <summary>
    /// True while Get_Experience is still moving experience; Check_Achievement and saving wait
    /// until it clears.
    /// </summary>
    bool isResultOn;
    /// <summary>
    /// Used twice: as the next key while Check_Achievement collects unlocks, then reset to 0 and
    /// used as the read position while Close_PopAchievement walks the list.
    /// </summary>
    private int m_iAchievementCnt;
    /// <summary>
    /// Keys are 0, 1, 2… in unlock order, so the dictionary works as an ordered list of new
    /// unlocks; it is set to null once all of them have been shown.
    /// </summary>
    private Dictionary<int, GPG.ACHIEVEMENT> m_iAchievedList;

    void Awake()
    {
        // Resolved once by object name, so GameManager and Player must exist and be active when
        // this component wakes.
        game_Next = new dlg_GameNext(GameObject.Find("GameManager").GetComponent<GameManager>().Game_Next);
        set_PlayerValues = new dlg_SetPlayerValues(GameObject.Find("Player").GetComponent<PlayerManager>().Set_PlayerValues);
        m_RectTransform = transform.GetComponent<RectTransform>();

        set_BabyResult = null;

        // GameObject.Find only returns active objects, so both popups must start active in the
        // scene; they are looked up first and hidden right after.
        pop_Achievement = GameObject.Find("Pop_Achievement");
        pop_Achievement.SetActive(false);

        pop_LevelUp = GameObject.Find("Pop_LevelUp");
        txt_Level = pop_LevelUp.transform.Find("Panel_Title/Txt_Title").GetComponent<Text>();
        pop_LevelUp.SetActive(false);

        myAchievement = new Achievement[(int)GPG.ACHIEVEMENT.NUMBER];

        for (int i = 0; i < (int)GPG.ACHIEVEMENT.NUMBER; ++i)
        {
            myAchievement[i] = new Achievement(i);
            if (i < 5) myAchievement[i].isJewel = true;
            else if (i >= 10 && i < 15) myAchievement[i].isJewel = true;
        }

        // Kill group: thresholds run from 1 to 10000 kills, and each pays jewels equal to its
        // threshold, e.g. 100 kills pays 100 jewels.
        myAchievement[0].Quantity = myAchievement[0].Amount = 1; myAchievement[1].Quantity = myAchievement[1].Amount = 10; 
        myAchievement[2].Quantity = myAchievement[2].Amount = 100; myAchievement[3].Quantity = myAchievement[3].Amount = 1000; 
        myAchievement[4].Quantity = myAchievement[4].Amount = 10000;

        // Play-time group: thresholds are in minutes (1, 5, 10, 30, 60) and pay 10000 to 100000
        // coins.
        myAchievement[5].Quantity = 1; myAchievement[6].Quantity = 5; myAchievement[7].Quantity = 10; 
        myAchievement[8].Quantity = 30; myAchievement[9].Quantity = 60;
        myAchievement[5].Amount = 10000; myAchievement[6].Amount = 20000; myAchievement[7].Amount = 30000;
        myAchievement[8].Amount = 50000; myAchievement[9].Amount = 100000;

        // Chained assignment: entry 10 gets threshold and jewel reward 5, and baby entry 15 shares
        // the threshold 5; the same pattern runs up to entries 14 and 19 with 100.
        myAchievement[10].Quantity = myAchievement[10].Amount = myAchievement[15].Quantity = 5; 
        myAchievement[11].Quantity = myAchievement[11].Amount = myAchievement[16].Quantity = 10; 
        myAchievement[12].Quantity = myAchievement[12].Amount = myAchievement[17].Quantity = 20; 
        myAchievement[13].Quantity = myAchievement[13].Amount = myAchievement[18].Quantity = 50; 
        myAchievement[14].Quantity = myAchievement[14].Amount = myAchievement[19].Quantity = 100;
        // Baby-level rewards are coins, because entries 15-19 keep isJewel false.
        myAchievement[15].Amount = 50000; myAchievement[16].Amount = 100000; myAchievement[17].Amount = 200000;
        myAchievement[18].Amount = 500000; myAchievement[19].Amount = 1000000;

        // Stores the language index so OnEnable can detect a change and rebuild the texts.
        m_iLanguage = PlayerPrefs.GetInt("Language");
        Set_Language();
    }
    private void OnEnable()
    {
        // Starts the panel at one tenth of its size so Open_PageResult can grow it to full size.
        m_RectTransform.localScale = new Vector3(0.1f, 0.1f, 1);
        if (!m_iLanguage.Equals(PlayerPrefs.GetInt("Language"))) Set_Language();

        isOpening = false;
        // In the OPENING game state nothing is filled in and isOpening stays false, so the
        // animation flag does not block Button_Next.
        if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.OPENING)) { }
        else
        {
            isOpening = true;
            Timing.RunCoroutine(Open_PageResult());
            isResultOn = false;

            // Cleared before subscribing, so babies added on an earlier enable are not called
            // twice.
            set_BabyResult = null;

            if (GameManager.savedGame.Level_Item_Baby > 0)
            {
                if (set_BabyResult == null)
                {
                    // Checks baby slots 0 to Level_Item_Baby-1 and subscribes each active one,
                    // found by the name Baby_Tyranno_ plus its slot number.
                    for (int i = 0; i < GameManager.savedGame.Level_Item_Baby; ++i)
                    {
                        if (GameManager.savedGame.babyInfo[i].isActive)
                        {
                            set_BabyResult += new dlg_SetBabyResult(GameObject.Find("Baby_Tyranno_" + i.ToString()).GetComponent<BabyManager>().Set_BabyResult);
                        }
                    }
                }
                if (set_BabyResult != null)
                {
                    set_BabyResult();
                }
            }

            GameManager.Set_Popup(GameManager.POPUP_IDX.NONE);
            // The "#,#,#" format adds group separators (12345 becomes 12,345) but prints nothing
            // for zero, hence the explicit "0".
            txt_Result[3].text = PlayerManager.pData.m_iExpCurrent > 0 ? PlayerManager.pData.m_iExpCurrent.ToString("#,#,#") : "0";
            // When there is experience to hand out, isResultOn holds back Check_Achievement and
            // saving until Get_Experience finishes. Otherwise the game is saved here and
            // achievements are checked at the end of this method.
            if (PlayerManager.pData.m_iExpCurrent > 0)
            {
                isResultOn = true;
                Timing.RunCoroutine(Get_Experience());
            }
            else
            {
                GameManager.SaveGame();
            }

            txt_DinoInfo[0].text = GameManager.savedGame.Level.ToString();
            // Experience needed for the next level is Level * 1000, e.g. level 3 shows 2500/3000.
            txt_DinoInfo[1].text = GameManager.savedGame.Experience.ToString() + "/" + (GameManager.savedGame.Level * 1000).ToString();
            txt_DinoInfo[2].text = GameManager.savedGame.Health.ToString("#.00");
            txt_DinoInfo[3].text = GameManager.savedGame.Attack.ToString("#.00");
            txt_DinoInfo[4].text = GameManager.savedGame.Speed.ToString("#.00");

            txt_Result[0].text = GameManager.savedGame.Kill.ToString();
            // PlayTime is in seconds, so 125 shows as 02' 05".
            txt_Result[1].text = ((int)GameManager.savedGame.PlayTime / 60).ToString("00") + "' " + ((int)GameManager.savedGame.PlayTime % 60).ToString("00") + "\"";
            txt_Result[2].text = GameManager.gData.m_iCurrentScore > 0 ? GameManager.gData.m_iCurrentScore.ToString("#,#,#") : "0";
            txt_Result[4].text = GameManager.gData.m_iCurrentCoin > 0 ? GameManager.gData.m_iCurrentCoin.ToString("#,#,#") : "0";

            // Fraction of the current level that is filled, e.g. 2500 / 3000 gives 0.83.
            img_ExpBar.fillAmount = (float)GameManager.savedGame.Experience / (GameManager.savedGame.Level * 1000);
            if (!isResultOn) Check_Achievement();
        }
    }

    public void Button_Next()
    {
        // Ignored while the page is animating, while experience is still counting, or while any
        // popup is open.
        if (!isOpening && !isResultOn && GameManager.m_iPopupIndex.Equals(GameManager.POPUP_IDX.NONE))
        {
            UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.CLOSE);
            // Reuses isOpening as the busy flag for the closing animation, which keeps
            // Close_PageResult looping.
            isOpening = true;
            Timing.RunCoroutine(Close_PageResult());
        }
    }

    void Check_Achievement()
    {
        // Unlocks go through GPG, so without Google sign-in or any network reachability nothing is
        // checked and isAchieved stays unchanged.
        if (!GameManager.savedGame.isSignedInGoogle || Application.internetReachability == NetworkReachability.NotReachable) return;
        Debug.Log("Check Achievement");

        m_iAchievementCnt = 0;
        m_iAchievedList = new Dictionary<int, GPG.ACHIEVEMENT>();

        // Each pass i checks the i-th entry of all four groups; isAchieved stops an entry from
        // being awarded twice.
        for (int i = 0; i < 5; ++i)
        {
            if (!GameManager.savedGame.isAchieved[i] && GameManager.savedGame.Kill >= myAchievement[i].Quantity) Get_Achievement(i);
            // Play time is converted to minutes and must be strictly greater than the threshold,
            // e.g. exactly 300 seconds does not earn the 5-minute entry.
            if (!GameManager.savedGame.isAchieved[i + 5] && GameManager.savedGame.PlayTime / 60f > myAchievement[i + 5].Quantity) Get_Achievement(i + 5);
            if (!GameManager.savedGame.isAchieved[i + 10] && GameManager.savedGame.Level >= myAchievement[i + 10].Quantity) Get_Achievement(i + 10);
            if (GameManager.savedGame.Level_Item_Baby > 0)
            {
                // Any one baby reaching the level earns the entry; once it is awarded, isAchieved
                // makes the remaining babies in this loop skip it.
                for (int j = 0; j < GameManager.savedGame.Level_Item_Baby; ++j)
                {
                    if (!GameManager.savedGame.isAchieved[i + 15] && GameManager.savedGame.babyInfo[j].Level >= myAchievement[i + 15].Quantity) Get_Achievement(i + 15);
                }
            }
        }
        if (m_iAchievementCnt > 0)
        {
            pop_Achievement.SetActive(true);
            int languageIdx = PlayerPrefs.GetInt("Language");
            string[,] szTxt = { { "新成就", "새로운 업적" }, { "好", "확인" } };
            Text m_txt = pop_Achievement.transform.Find("Panel_Title/Txt_Title").GetComponent<Text>();
            m_txt.font = GameManager.myFonts[languageIdx];
            // Font size drops by 6 for language index 1, so 30 becomes 24.
            m_txt.fontSize = 30 - 6 * languageIdx;
            m_txt.text = szTxt[0, languageIdx];

            Text m_txtOK = pop_Achievement.transform.Find("Btn_OK/Txt_OK").GetComponent<Text>();
            m_txtOK.font = GameManager.myFonts[languageIdx];
            m_txtOK.fontSize = 32 - 6 * languageIdx;
            m_txtOK.text = szTxt[1, languageIdx];

            txt_Achievement.font = GameManager.myFonts[languageIdx];
            txt_Achievement.fontSize = 26 - 6 * languageIdx;
            GameManager.Set_Popup(GameManager.POPUP_IDX.ACHIEVEMENT);
            // Resets the counter so it now walks m_iAchievedList from the start; the call below
            // shows the first unlock.
            m_iAchievementCnt = 0;
            Close_PopAchievement();
        }
    }
    /// <summary>
    /// Shows the achievement at the current position, pays its reward at once and advances. Each
    /// later call shows the next one, and when the list is used up it clears the list, saves and
    /// closes the popup.
    /// </summary>
    public void Close_PopAchievement()
    {
        if (m_iAchievedList.Count > m_iAchievementCnt)
        {
            txt_Achievement.text = myAchievement[(int)m_iAchievedList[m_iAchievementCnt]].Content;
            txt_Amount.text = myAchievement[(int)m_iAchievedList[m_iAchievementCnt]].Amount.ToString("#,#,#");
            // Jewel entries add to savedGame.Jewel and show sprite 1; the others add to
            // savedGame.Coin and show sprite 0.
            if (myAchievement[(int)m_iAchievedList[m_iAchievementCnt]].isJewel)
            {
                img_Reward.sprite = spr_Reward[1];
                GameManager.savedGame.Jewel += myAchievement[(int)m_iAchievedList[m_iAchievementCnt]].Amount;
            }
            else
            {
                img_Reward.sprite = spr_Reward[0];
                GameManager.savedGame.Coin += myAchievement[(int)m_iAchievedList[m_iAchievementCnt]].Amount;
            }
            m_iAchievementCnt += 1;
            UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.LEVELUP);
        }
        else
        {
            m_iAchievedList = null;
            // Saving happens only after every shown reward has been added.
            GameManager.SaveGame();
            pop_Achievement.GetComponent<ClosePopup>().Pop_Disappear();
        }
    }
    void Get_Achievement(int _idx)
    {
        Debug.Log("Get Achievement");
        // Marked before the unlock call so later checks in the same pass skip this entry.
        GameManager.savedGame.isAchieved[_idx] = true;
        GameObject.Find("GameManager").GetComponent<GPG>().UnlockAchievement(_idx);
        // The key is the running count, which keeps unlocks in the order they were found.
        m_iAchievedList.Add(m_iAchievementCnt, (GPG.ACHIEVEMENT)_idx);
        m_iAchievementCnt += 1;
    }

    /// <summary>
    /// Moves the round's experience into saved experience in shrinking steps every 0.3 seconds, so
    /// the counter and bar animate.
    /// </summary>
    IEnumerator<float> Get_Experience()
    {
        while (PlayerManager.pData.m_iExpCurrent > 0)
        {
            int m_iCalcExp;
            // Takes a tenth of what remains by integer division, or 1 once 10 or less is left: 250
            // goes to 225, 203, 183 and so on, then counts down by one.
            if (PlayerManager.pData.m_iExpCurrent > 10) m_iCalcExp = PlayerManager.pData.m_iExpCurrent / 10;
            else m_iCalcExp = 1;

            PlayerManager.pData.m_iExpCurrent -= m_iCalcExp;
            GameManager.savedGame.Experience += m_iCalcExp;

            // A tick sound plays whenever the remaining amount is even.
            if ((PlayerManager.pData.m_iExpCurrent % 2).Equals(0)) UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.CLOSE);

            txt_DinoInfo[1].text = GameManager.savedGame.Experience.ToString() + "/" + (GameManager.savedGame.Level * 1000).ToString();
            img_ExpBar.fillAmount = (float)GameManager.savedGame.Experience / (GameManager.savedGame.Level * 1000);

            // A tick can raise the level at most once: the current threshold is subtracted and the
            // level goes up by one, e.g. 3050 at level 3 becomes 50 at level 4.
            if (GameManager.savedGame.Experience >= GameManager.savedGame.Level * 1000)
            {
                GameManager.savedGame.Experience -= GameManager.savedGame.Level * 1000;
                GameManager.savedGame.Level += 1;
                // Recomputes player stats for the new level before the health, attack and speed
                // texts are refreshed.
                set_PlayerValues();
                txt_DinoInfo[0].text = GameManager.savedGame.Level.ToString();
                txt_DinoInfo[2].text = GameManager.savedGame.Health.ToString("#.0");
                txt_DinoInfo[3].text = GameManager.savedGame.Attack.ToString("#.0");
                txt_DinoInfo[4].text = GameManager.savedGame.Speed.ToString("#.0");

                UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.LEVELUP);
                GameManager.Set_Popup(GameManager.POPUP_IDX.LEVELUP);
                pop_LevelUp.SetActive(true);
                int languageIdx = PlayerPrefs.GetInt("Language");
                txt_Level.font = GameManager.myFonts[languageIdx];
                // 45 for language index 0 and 36 for index 1.
                txt_Level.fontSize = 45 - 9 * languageIdx;
                if (languageIdx.Equals(0)) txt_Level.text = "等级 " + GameManager.savedGame.Level;
                else txt_Level.text = "레벨 " + GameManager.savedGame.Level;
                Text m_txtOK = pop_LevelUp.transform.Find("Btn_OK/Txt_OK").GetComponent<Text>();
                m_txtOK.font = GameManager.myFonts[languageIdx];
                m_txtOK.fontSize = 32 - 6 * languageIdx;
                if (languageIdx.Equals(0)) m_txtOK.text = "好";
                else m_txtOK.text = "확인";
                GameObject.Find("Player").GetComponent<PlayerManager>().Set_PlayerValues();
                GameManager.Set_Popup(GameManager.POPUP_IDX.LEVELUP);
            }
            // Once all experience is moved, this releases Button_Next, awards achievements and
            // saves; the level-up popup may still be open at this point.
            if (PlayerManager.pData.m_iExpCurrent <= 0)
            {
                isResultOn = false;
                Check_Achievement();
                GameManager.SaveGame();
                break;
            }
            yield return Timing.WaitForSeconds(0.3f);
        }
    }
    /// <summary>
    /// Grows the page by 0.1 per axis every 0.05 seconds. Lerp with t = 1 returns the target, so
    /// each step just adds 0.1. Starting from 0.1, the scale passes 0.95 after nine steps and is
    /// then snapped to exactly 1.
    /// </summary>
    IEnumerator<float> Open_PageResult()
    {
        while (isOpening)
        {
            Vector3 m_Target = new Vector3(m_RectTransform.localScale.x + 0.1f, m_RectTransform.localScale.y + 0.1f, 1);
            m_RectTransform.localScale = Vector3.Lerp(m_RectTransform.localScale, m_Target, 1);
            if (m_RectTransform.localScale.x > 0.95f)
            {
                m_RectTransform.localScale = new Vector3(1, 1, 1);
                isOpening = false;
                break;
            }
            yield return Timing.WaitForSeconds(0.05f);
        }
    }
    /// <summary>
    /// Shrinks by 0.1 every 0.05 seconds. Once the scale drops below 0.2 it clears isOpening and
    /// calls game_Next, leaving the panel at that small scale.
    /// </summary>
    IEnumerator<float> Close_PageResult()
    {
        while (isOpening)
        {
            Vector3 m_Target = new Vector3(m_RectTransform.localScale.x - 0.1f, m_RectTransform.localScale.y - 0.1f, 1);
            m_RectTransform.localScale = Vector3.Lerp(m_RectTransform.localScale, m_Target, 1);
            if (m_RectTransform.localScale.x < 0.2f)
            {
                isOpening = false;
                game_Next();
                break;
            }
            yield return Timing.WaitForSeconds(0.05f);
        }
    }
    /// <summary>
    /// Rebuilds achievement texts and page labels for the stored language. The language index picks
    /// column 0 or 1 of each string table and also selects the font from GameManager.myFonts.
    /// </summary>
    public void Set_Language()
    {
        m_iLanguage = PlayerPrefs.GetInt("Language");

        string[,] szAchieve = { { "被杀  ", "공룡 " }, { "住过 ", "한판에" }, { "达到等级 ", "레벨 " },
            { "需要等级 ", "레벨 " }, { " 狩猎玛丽。 ", "마리를 사냥함." }, { " 1分钟的比赛时间。 ", "분간 생존함." }, { "。", "에 도달함." },
            { " 宝宝。", "의 새끼를 보유함." } };
        for (int i = 0; i < 5; ++i)
        {
            // Content is prefix + Quantity + suffix, so it follows the thresholds; Awake sets
            // Quantity before it calls this method.
            myAchievement[i].Content = szAchieve[0, m_iLanguage] + myAchievement[i].Quantity + szAchieve[4, m_iLanguage];
            myAchievement[i + 5].Content = szAchieve[1, m_iLanguage] + myAchievement[i + 5].Quantity + szAchieve[5, m_iLanguage];
            myAchievement[i + 10].Content = szAchieve[2, m_iLanguage] + myAchievement[i + 10].Quantity + szAchieve[6, m_iLanguage];
            myAchievement[i + 15].Content = szAchieve[3, m_iLanguage] + myAchievement[i + 15].Quantity + szAchieve[7, m_iLanguage];
        }
        string[,] szTxt = { { "您的生存记录", "생존 기록" }, { "等级:", "레벨:" }, { "健康:", "체력:" },{ "攻击:", "공격력:" }, { "速度:", "속력:" },
            { "击败:", "사냥횟수:" }, {"经验 :", "획득경험치:" }, { "上场时间 :", "플레이시간:" }, { "分数:", "획득점수:" }, { "金币:", "골드:" },
            { "下一个", "다음" } };

        Text m_txt = transform.Find("Panel_Title/Txt_Title").GetComponent<Text>();
        m_txt.font = GameManager.myFonts[m_iLanguage];
        // 36 for index 0 and 30 for index 1; the field labels below use 24 and 20.
        m_txt.fontSize = 36 - 6 * m_iLanguage;
        m_txt.text = szTxt[0, m_iLanguage];

        Text m_level = transform.Find("Panel_Level/Panel_Exp/Txt_Level").GetComponent<Text>();
        m_level.font = GameManager.myFonts[m_iLanguage];
        m_level.fontSize = 24 - 4 * m_iLanguage;
        m_level.text = szTxt[1, m_iLanguage];

        Text m_attr0 = transform.Find("Panel_Level/Panel_Attribute/Txt_Health").GetComponent<Text>();
        m_attr0.font = GameManager.myFonts[m_iLanguage];
        m_attr0.fontSize = 24 - 4 * m_iLanguage;
        m_attr0.text = szTxt[2, m_iLanguage];

        Text m_attr1 = transform.Find("Panel_Level/Panel_Attribute/Txt_Damage").GetComponent<Text>();
        m_attr1.font = GameManager.myFonts[m_iLanguage];
        m_attr1.fontSize = 24 - 4 * m_iLanguage;
        m_attr1.text = szTxt[3, m_iLanguage];

        Text m_attr2 = transform.Find("Panel_Level/Panel_Attribute/Txt_Speed").GetComponent<Text>();
        m_attr2.font = GameManager.myFonts[m_iLanguage];
        m_attr2.fontSize = 24 - 4 * m_iLanguage;
        m_attr2.text = szTxt[4, m_iLanguage];

        Text m_result0 = transform.Find("Panel_Result/Panel_Kill/Txt_Kill").GetComponent<Text>();
        m_result0.font = GameManager.myFonts[m_iLanguage];
        m_result0.fontSize = 24 - 4 * m_iLanguage;
        m_result0.text = szTxt[5, m_iLanguage];

        Text m_result1 = transform.Find("Panel_Result/Panel_Exp/Txt_Exp").GetComponent<Text>();
        m_result1.font = GameManager.myFonts[m_iLanguage];
        m_result1.fontSize = 24 - 4 * m_iLanguage;
        m_result1.text = szTxt[6, m_iLanguage];

        Text m_result2 = transform.Find("Panel_Result/Panel_PlayTime/Txt_Time").GetComponent<Text>();
        m_result2.font = GameManager.myFonts[m_iLanguage];
        m_result2.fontSize = 24 - 4 * m_iLanguage;
        m_result2.text = szTxt[7, m_iLanguage];

        Text m_result3 = transform.Find("Panel_Result/Panel_Score/Txt_Score").GetComponent<Text>();
        m_result3.font = GameManager.myFonts[m_iLanguage];
        m_result3.fontSize = 24 - 4 * m_iLanguage;
        m_result3.text = szTxt[8, m_iLanguage];

        Text m_result4 = transform.Find("Panel_Result/Panel_Gold/Txt_Gold").GetComponent<Text>();
        m_result4.font = GameManager.myFonts[m_iLanguage];
        m_result4.fontSize = 24 - 4 * m_iLanguage;
        m_result4.text = szTxt[9, m_iLanguage];

        Text m_btnNext = transform.Find("Panel_Buttons/Btn_Next/Txt_Next").GetComponent<Text>();
        m_btnNext.font = GameManager.myFonts[m_iLanguage];
        // 36 for index 0 and 29 for index 1.
        m_btnNext.fontSize = 36 - 7 * m_iLanguage;
        m_btnNext.text = szTxt[10, m_iLanguage];
    }
}

/*
 * Runs a chain of hunting quests: fifteen targets in a fixed order, each with a required count and
 * a jewel or coin reward, with the position kept in GameManager.savedGame.questInfo. Awake builds
 * the tables, finds the child UI, binds the reward delegates to InGameManager, restores the saved
 * index and progress, and renders the quest text. Check_Quest counts each matching kill and shows
 * the completion popup at the target. Closing the window while that popup is up calls
 * Proceed_Quest, which pays out and moves on. Open_Quest and the coroutines slide the panel along
 * x, guarded by isOpened and isOpening.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MEC;

public class QuestManager : MonoBehaviour
{
    /// <summary>
    /// These hold InGameManager's Set_Jewel and Set_Coin, bound in Awake, so Proceed_Quest can
    /// update the in-game currency display.
    /// </summary>
    private delegate void dlg_SetCoin(int numCoin);
    private delegate void dlg_SetJewel(int numJewel);

    public Sprite[] spr_Buttons;
    public Sprite[] spr_Faces;

    GameObject pop_QuestComplete;
    GameObject eff_Blast;

    RectTransform m_RectTransform;

    Button btn_Quest;
    Text txt_Quest;
    Text num_Quest;
    Image img_Face;

    /// <summary>
    /// Parallel tables indexed by m_iQuestIndex: m_iQuestList, the rows of str_Dinos, m_iQuantity,
    /// m_iRewardType, m_iRewardQuantity and spr_Faces must all keep the same order and hold at
    /// least fifteen entries.
    /// </summary>
    GameManager.DINO_IDX[] m_iQuestList;
    string[,] str_Dinos;
    int[] m_iQuantity;
    int[] m_iRewardType;    //0:Jewel, 1:Coin
    int[] m_iRewardQuantity;
    /// <summary>
    /// Progress counts matching kills since the quest last advanced, and is reset to 0 by
    /// Proceed_Quest.
    /// </summary>
    int m_iQuestIndex;
    int m_iQuestProgress;

    /// <summary>
    /// Language value used by the last Set_Quest, so OnEnable can tell whether the text must be
    /// rebuilt.
    /// </summary>
    int m_iLanguage;

    bool isOpened;  //창이 열려 있으면 true
    bool isOpening; //창이 열리는 중이면 true

    dlg_SetJewel set_Jewel;
    dlg_SetCoin set_Coin;

    void Awake()
    {
        //퀘스트 목표 수
        m_iQuantity = new int[] { 10, 10, 3, 2, 2, 2, 3, 12, 10, 3, 3, 5, 3, 2, 2 };

        //보상 타입과 개수
        m_iRewardType = new int[] { 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0 };
        // Reward amounts pair with m_iRewardType by index; for example, index 1 pays 10000 coins
        // and index 2 pays 2 jewels.
        m_iRewardQuantity = new int[] { 1, 10000, 2, 20000, 3, 30000, 4, 40000, 5, 50000, 6, 60000, 7, 100000, 10 };

        //공룡 이름
        str_Dinos = new string[15, 2];
        //中文 원문, 한글 번역
        str_Dinos[0, 0] = " 慈母龙.";
        str_Dinos[0, 1] = "마이아사우라";
        str_Dinos[1, 0] = " 副栉龙.";
        str_Dinos[1, 1] = "파라사우롤로푸스";
        str_Dinos[2, 0] = " 鱼龙 .";
        str_Dinos[2, 1] = "이크티오스테가";
        str_Dinos[3, 0] = " 埃德蒙顿尼亚 .";
        str_Dinos[3, 1] = "에드몬토니아";
        str_Dinos[4, 0] = " 剑龙 .";
        str_Dinos[4, 1] = "스테고사우루스";
        str_Dinos[5, 0] = " 甲龙 .";
        str_Dinos[5, 1] = "안킬로사우루스";
        str_Dinos[6, 0] = " 三角龙 .";
        str_Dinos[6, 1] = "트리케라톱스";
        str_Dinos[7, 0] = " 美颌龙.";
        str_Dinos[7, 1] = "콤프소그나투스";
        str_Dinos[8, 0] = " 窃蛋龙.";
        str_Dinos[8, 1] = "오비랩터";
        str_Dinos[9, 0] = " 磷灰石龙.";
        str_Dinos[9, 1] = "아파토사우루스";
        str_Dinos[10, 0] = " 速龙.";
        str_Dinos[10, 1] = "스피노사우루스";
        str_Dinos[11, 0] = " 迅猛龙 .";
        str_Dinos[11, 1] = "벨로키랍토르";
        str_Dinos[12, 0] = " 翼龙 .";
        str_Dinos[12, 1] = "프테라노돈";
        str_Dinos[13, 0] = " 食肉牛龙 .";
        str_Dinos[13, 1] = "카르노타우루스";
        str_Dinos[14, 0] = " 霸王龙 .";
        str_Dinos[14, 1] = "티라노사우루스";

        //퀘스트 사냥목록 (복수 존재 시 추가하여 사용)
        m_iQuestList = new GameManager.DINO_IDX[]
        {
            GameManager.DINO_IDX.MAIASAURA,
            GameManager.DINO_IDX.PARASAUROLOPHUS,
            GameManager.DINO_IDX.ICHTHYOSTEGA,
            GameManager.DINO_IDX.EDMONTONIA,
            GameManager.DINO_IDX.STEGOSAURUS,
            GameManager.DINO_IDX.ANKYLOSAURUS,
            GameManager.DINO_IDX.TRICERATOPS,
            GameManager.DINO_IDX.COMPSOGNATHUS,
            GameManager.DINO_IDX.OVIRAPTOR,
            GameManager.DINO_IDX.APATOSAURUS,
            GameManager.DINO_IDX.SPINOSAURUS,
            GameManager.DINO_IDX.VELOCIRAPTOR,
            GameManager.DINO_IDX.PTERANODON,
            GameManager.DINO_IDX.CARNOTAURUS,
            GameManager.DINO_IDX.TYRANNOSAURUS
        };

        // GameObject.Find only finds active objects, so the popup must start active in the scene;
        // it is hidden here until a quest completes.
        pop_QuestComplete = GameObject.Find("Pop_QuestComplete");
        pop_QuestComplete.SetActive(false);

        eff_Blast = transform.Find("energyBlast").gameObject;
        eff_Blast.SetActive(false);

        m_RectTransform = GetComponent<RectTransform>();

        btn_Quest = transform.Find("Btn_Quest").GetComponent<Button>();
        txt_Quest = transform.Find("Txt_Quest").GetComponent<Text>();
        num_Quest = transform.Find("Num_Quest").GetComponent<Text>();
        img_Face = transform.Find("Img_Face").GetComponent<Image>();

        InGameManager inGame = GameObject.Find("Page_InGame").GetComponent<InGameManager>();

        // Method group conversions; the delegates call straight into the InGameManager found on
        // Page_InGame.
        set_Jewel = inGame.Set_Jewel;
        set_Coin = inGame.Set_Coin;
        
        //진행 상황 적용
        m_iQuestIndex = GameManager.savedGame.questInfo.Index;
        // Restored values are written back by Set_Quest, which reads them as the current quest.
        m_iQuestProgress = GameManager.savedGame.questInfo.Progress;

        Set_Quest();
    }

    void OnEnable()
    {        
        // Outside the opening state, each enable resets the panel to x 265 as closed, then slides
        // it to 230 during LateUpdate.
        if (!GameManager.m_iGameState.Equals(GameManager.GAME_STATE.OPENING))
        {
            //오픈 상태 초기화
            isOpened = false;
            isOpening = false;
            m_RectTransform.anchoredPosition = new Vector2(265.0f, m_RectTransform.anchoredPosition.y);
            Timing.RunCoroutine(Place_QuestWindow(), Segment.LateUpdate);
        }

        // Rebuilds fonts and text if the language changed while this object was disabled.
        if (!m_iLanguage.Equals(PlayerPrefs.GetInt("Language")))
        {
            Set_Quest();
        }
    }

    IEnumerator<float> Place_QuestWindow()
    {
        // Moves 10 units every 0.1 s: 265 goes to 255, 245, 235, then 225, which is clamped to 230
        // on the fourth step.
        while (m_RectTransform.anchoredPosition.x > 230.0f)
        {
            m_RectTransform.anchoredPosition += Vector2.left * 10.0f;

            if (m_RectTransform.anchoredPosition.x <= 230.0f)
            {
                m_RectTransform.anchoredPosition = new Vector2(230.0f, m_RectTransform.anchoredPosition.y);
                break;
            }

            yield return Timing.WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Setting isOpening false makes any running Move_QuestWindow leave its loop at its next check.
    /// </summary>
    public void Close_QuestWindow()
    {
        isOpened = false;
        isOpening = false;
        m_RectTransform.anchoredPosition = new Vector2(265.0f, m_RectTransform.anchoredPosition.y);

        //Pop이 켜진 상태라면 퀘스트 완료
        if (pop_QuestComplete.activeSelf)
        {
            // Paying out here runs before the popup's disappear call; because isOpened was just
            // cleared, Proceed_Quest also calls Open_Quest.
            Proceed_Quest();
            pop_QuestComplete.GetComponent<ClosePopup>().Pop_Disappear();
        }
    }

    public void Set_Quest()
    {
        // The language value indexes GameManager.myFonts and scales font sizes: 0 gives title 24
        // and quest text 18, while 1 gives 20 and 15. Any value other than 0 takes the Korean
        // branch.
        m_iLanguage = PlayerPrefs.GetInt("Language");

        Text txt_QuestTitle = transform.Find("Txt_Title").GetComponent<Text>();
        txt_QuestTitle.font = GameManager.myFonts[m_iLanguage];
        txt_QuestTitle.fontSize = 24 - (4 * m_iLanguage);

        txt_Quest.font = GameManager.myFonts[m_iLanguage];
        txt_Quest.fontSize = 18 - (3 * m_iLanguage);

        if(m_iLanguage.Equals(0))  //CN
        {
            txt_QuestTitle.text = "探索";
            // The target scales with the round; for example, index 7 needs 12 in round 1 and 24 in
            // round 2.
            txt_Quest.text = "狩猎 " + (m_iQuantity[m_iQuestIndex] * GameManager.savedGame.questInfo.QuestRound) + str_Dinos[m_iQuestIndex, 0];
        }                
        else    //KR
        {
            txt_QuestTitle.text = "목표";
            txt_Quest.text = str_Dinos[m_iQuestIndex, 1] + " " + (m_iQuantity[m_iQuestIndex] * GameManager.savedGame.questInfo.QuestRound) + "마리를 사냥하세요.";
        }

        img_Face.sprite = spr_Faces[m_iQuestIndex];

        num_Quest.text = "(" + m_iQuestProgress + "/" + (m_iQuantity[m_iQuestIndex] * GameManager.savedGame.questInfo.QuestRound) + ")";

        //업데이트된 정보 저장
        GameManager.savedGame.questInfo.Index = m_iQuestIndex;
        GameManager.savedGame.questInfo.Progress = m_iQuestProgress;
    }

    public bool Check_Quest(GameManager.DINO_IDX dinoIndex)
    {
        // Only the current target dino counts; any other kill returns false and changes nothing.
        if (dinoIndex.Equals(m_iQuestList[m_iQuestIndex]))
        {
            m_iQuestProgress++;
            Set_Quest();
            GameManager.SaveGame();

            // Because the test is >=, each further matching kill before Proceed_Quest runs also
            // passes it and shows the popup again.
            if (m_iQuestProgress >= m_iQuantity[m_iQuestIndex] * GameManager.savedGame.questInfo.QuestRound)
            {
                UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.LEVELUP);
                
                //퀘스트 클리어 Pop Up 출력
                GameManager.Set_Popup(GameManager.POPUP_IDX.QUESTCOMPLETE);
                pop_QuestComplete.SetActive(true);
                pop_QuestComplete.GetComponent<UIQuestComplete>().Set_QuestComplete(m_iQuestList[m_iQuestIndex], m_iRewardType[m_iQuestIndex], m_iRewardQuantity[m_iQuestIndex]);
                
                //퀘스트 클리어 이펙트 (폭죽)
                UIManager.set_EffSparks(Vector2.zero);

                // True only on kills that reach the target; progress kills play TADA and the blast
                // effect.
                return true;
            }
            else
            {
                UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.TADA);
                eff_Blast.SetActive(true);               
            }
        }
        
        return false;
    }

    public void Open_Quest()
    {
        // Ignores calls while a slide is running, so only one Move_QuestWindow is active at a
        // time.
        if (!isOpening)
        {
            isOpening = true;

            // Button sprites: 2 while closing, 3 while opening, 1 once closed, 0 once open.
            if (isOpened)
                btn_Quest.image.sprite = spr_Buttons[2];
            else
                btn_Quest.image.sprite = spr_Buttons[3];

            Timing.RunCoroutine(Move_QuestWindow());
        }
    }

    IEnumerator<float> Move_QuestWindow()
    {
        while (isOpening)
        {
            if (isOpened)
            {
                if (m_RectTransform.anchoredPosition.x < 230.0f)
                {
                    // With t equal to 1, Lerp returns the target exactly, so each step adds 46.
                    // From 0, the panel reaches 230 on the fifth step.
                    m_RectTransform.anchoredPosition = Vector2.Lerp(m_RectTransform.anchoredPosition, new Vector2(m_RectTransform.anchoredPosition.x + 46.0f, m_RectTransform.anchoredPosition.y), 1.0f);

                    if (m_RectTransform.anchoredPosition.x >= 230.0f)
                    {
                        isOpened = false;
                        isOpening = false;
                        m_RectTransform.anchoredPosition = new Vector2(230.0f, m_RectTransform.anchoredPosition.y);
                        btn_Quest.image.sprite = spr_Buttons[1];
                        break;
                    }
                }
            }
            else
            {
                if (m_RectTransform.anchoredPosition.x > 0.0f)
                {
                    // From 230, the panel goes 184, 138, 92, 46, 0 in five steps. From 265 after a
                    // close, it reaches 35 and then -11, which is clamped to 0 on the sixth step.
                    m_RectTransform.anchoredPosition = Vector2.Lerp(m_RectTransform.anchoredPosition, new Vector2(m_RectTransform.anchoredPosition.x - 46.0f, m_RectTransform.anchoredPosition.y), 1.0f);

                    if (m_RectTransform.anchoredPosition.x <= 0.0f)
                    {
                        isOpened = true;
                        isOpening = false;
                        m_RectTransform.anchoredPosition = new Vector2(0.0f, m_RectTransform.anchoredPosition.y);
                        btn_Quest.image.sprite = spr_Buttons[0];
                        break;
                    }
                }
            }

            // Each step waits 0.05 s, so a five-step slide takes about a quarter second.
            yield return Timing.WaitForSeconds(0.05f);
        }
    }

    //Quest complete
    public void Proceed_Quest()
    {
        //Gift reward
        if (m_iRewardType[m_iQuestIndex].Equals(0))
        {
            // Jewels are added to savedGame here and also passed to set_Jewel. The coin branch
            // only calls set_Coin. Reward types other than 0 and 1 pay nothing.
            GameManager.savedGame.Jewel += m_iRewardQuantity[m_iQuestIndex];
            set_Jewel(m_iRewardQuantity[m_iQuestIndex]);
        }
        else if(m_iRewardType[m_iQuestIndex].Equals(1))
        {
            set_Coin(m_iRewardQuantity[m_iQuestIndex]);
        }        

        //Next index
        m_iQuestIndex++;
        
        //Reset list + num Quantity
        if (m_iQuestIndex.Equals(m_iQuestList.Length))
        {
            // After the fifteenth quest, the chain wraps to index 0 and QuestRound rises, so every
            // target scales; in round 2, the first quest needs 20.
            m_iQuestIndex = 0;
            GameManager.savedGame.questInfo.QuestRound++;
        }

        // Resetting progress before Set_Quest makes the new quest show (0/target) and stores it in
        // savedGame.
        m_iQuestProgress = 0;
        Set_Quest();
        // Once saved, the panel is opened if it is closed, so the new quest is shown.
        GameManager.SaveGame();

        if (!isOpened)
            Open_Quest();
    }
}

/*
 * Runs the in-game HUD: panels slide in when the object is enabled and slide out at game end, coin
 * and score counters count up, and jewel count, health and experience bars are shown. It also
 * drives a red tint that pulses under low health, a magenta pulse while the player is invincible,
 * and the extinction popup. Set_Coin and Set_Score add to a pending amount and start one MEC
 * coroutine that moves a tenth of it per 0.1 s tick into GameManager.gData; the isAdding flags
 * stop a second coroutine from starting. Set_InGameResult flushes what is pending, adds the run's
 * coins to the saved game and starts the slide-out, which deactivates the object, so OnEnable
 * resets everything for the next run. Awake looks up children by path, so the hierarchy names must
 * match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InGameManager : MonoBehaviour {
    public Image img_HealthBar;         //HP바 Image
    public Image img_ExpCurrent;        //EXP바 Image
    public Text txt_Score;              //Score 텍스트
    public Text txt_CoinCurrent;        //코인 텍스트
    public Text txt_JewelCurrent;       //보석 텍스트
    public Text txt_Level;              //꼬슈 레벨 텍스트
    public Sprite[] spr_Faces;          //공룡들 얼굴 스프라이트 배열

    private GameObject eff_Extinction;  //멸종했을때 이펙트 오브젝트
    private Text txt_Bonus;             //멸종했을때 보너스 점수 텍스트
    private RectTransform rect_Buttons;       //하단 Buttons의 RectTransform
    private RectTransform rect_GameInfo;      //상단 GameInfo의 RectTransform
    private RectTransform rect_DinoSensor;    //공룡센서 RectTransform
    private RectTransform rect_Health;        //체력바 RectTransform
    private RectTransform rect_CoinCurrent;   //코인 텍스트 RectTransform
    private RectTransform rect_JewelCurrent;  //보석 텍스트 RectTransform
    private RectTransform rect_ScoreText;     //스코어 텍스트 RectTransform
    private RectTransform rect_ScoreNum;      //스코어 숫자 RectTransform
    private Transform trans_CoinObject;       //상단 코인 아이콘 Tramsform
    private Quaternion coinRotation;        //코인 아이콘의 회전값
    private Image img_Danger, img_Face;     //멸종했을때 빨간테두리 이미지, 달려오는 공룡얼굴 이미지

    /// <summary>
    /// While true, a counter coroutine is running; Set_Coin or Set_Score then only adds to the
    /// pending amount.
    /// </summary>
    private bool isAddingCoin, isAddingScore;   //코인이랑 스코어 올라가는 연출 관련 bool
    private bool isOpening, isClosing;          //열리고, 닫히고 관련 bool
    private bool isDangerUp, isDangerDown;      //Danger이펙트 연출 관련 bool
    private bool isCoinBigger, isScoreBigger;   //코인이랑 스코어 올라가는 연출에서 커졌다 작아졌다 연출 관련 bool
    private bool isPlayerInDanger = false;      //위험한 상태인지 체크하는 bool
    /// <summary>
    /// Coins still to be counted up on screen; Set_InGameResult applies whatever remains at once.
    /// </summary>
    private int m_iCoinToAdd = 0;         //코인 늘라가는 연출 전에 코인 보유 변수
    private int m_iScoreToAdd = 0;        //스코어 늘라가는 연출 전에 스코어 보유 변수
    private int m_iJewelCurrent;          //보유보석
    private float m_fTime_Danger;         //아직 사용안함

    void Awake()
    {
        rect_Buttons = transform.Find("Panel_Buttons").GetComponent<RectTransform>();

        GameObject infoObj = transform.Find("Panel_GameInfo").gameObject;
        rect_GameInfo = infoObj.GetComponent<RectTransform>();
        rect_CoinCurrent = infoObj.transform.Find("Panel_CoinCurrent/Txt_CoinCurrent").GetComponent<RectTransform>();
        trans_CoinObject = infoObj.transform.Find("Panel_CoinCurrent/Coin");
        rect_JewelCurrent = infoObj.transform.Find("Panel_JewelCurrent").GetComponent<RectTransform>();
        GameObject scoreObj = infoObj.transform.Find("Panel_Score").gameObject;
        rect_ScoreText = scoreObj.transform.Find("Txt_Score").GetComponent<RectTransform>();
        rect_ScoreNum = scoreObj.transform.Find("Num_Score").GetComponent<RectTransform>();

        rect_DinoSensor = transform.Find("Panel_DinoSensor").GetComponent<RectTransform>();
        rect_Health = transform.Find("Panel_Health").GetComponent<RectTransform>();

        eff_Extinction = transform.Find("Eff_Extinction").gameObject;
        txt_Bonus = eff_Extinction.transform.Find("Txt_Bonus").GetComponent<Text>();

        img_Danger = GetComponent<Image>();
        img_Face = eff_Extinction.transform.Find("Img_Extinction/Img_Face").GetComponent<Image>();

        eff_Extinction.SetActive(false);

        // Kept so the spin applied while coins count up can be undone exactly.
        coinRotation = trans_CoinObject.localRotation;
    }

    void OnEnable()
    {
        isOpening = false;
        isClosing = false;
        isDangerUp = false;
        isDangerDown = false;
        isCoinBigger = true;
        isScoreBigger = true;

        Set_RectIntact(rect_CoinCurrent);
        // The coin icon's resting scale is 130, not 1; every reset restores this value.
        trans_CoinObject.localScale = Vector3.one * 130.0f;
        Set_RectIntact(rect_JewelCurrent);
        Set_RectIntact(rect_ScoreText);
        Set_RectIntact(rect_ScoreNum);
        trans_CoinObject.localRotation = coinRotation;

        // Unless the game is in its OPENING state, panels are first snapped to their hidden
        // offsets so the slide-in always starts from the same place. That snap also closes the
        // quest window.
        if (GameManager.m_iGameState != GameManager.GAME_STATE.OPENING)
        {
            isOpening = true;
            Complete_CloseUI();
            img_Danger.color = new Color(1f, 0f, 0f, 0f);
            MEC.Timing.RunCoroutine(Open_UIInGame());
        }

        m_iCoinToAdd = 0;
        isAddingCoin = false;
        // Zero is the reset path of Set_Coin, not an addition, so the counter and its text restart
        // at 0.
        Set_Coin(0);

        m_iScoreToAdd = 0;
        isAddingScore = false;
        Set_Score(0);

        m_iJewelCurrent = 0;
        Set_Jewel(0);

        txt_Level.text = GameManager.savedGame.Level.ToString();

        // Passing the saved maximum makes the bar full and clears danger, since full health is
        // above 25.
        Set_HealthBar(GameManager.savedGame.Health);
        Set_ExpCurrent(0);

        isPlayerInDanger = false;
    }

	public void Close_InGameMenu()
	{
		gameObject.SetActive (false);
	}

    //플레이어의 현재 체력으로 체력바를 최신화시키는 함수
    public void Set_HealthBar(float _hp)
    {
        // Fill is the current health over the saved maximum. Below 25 danger starts and above 25
        // it ends; exactly 25 keeps whichever state is current. The pulse coroutine starts only on
        // entering danger and stops by itself once isPlayerInDanger is false.
        img_HealthBar.fillAmount = _hp / GameManager.savedGame.Health;

        if (isPlayerInDanger)
        {
            if (_hp > 25.0f)    //만약 체력이 25보다 크다면 위험 상황 종료
            {
                isPlayerInDanger = false;
                isDangerUp = false;
                isDangerDown = false;
                img_Danger.color = new Color(1f, 0f, 0f, 0f);
            }
        }
        else
        {
            if (_hp < 25.0f)    //위험 상황이 아니었는데 체력이 25보다 작아진다면 위험 상황을 시작
            {
                isPlayerInDanger = true;
                isDangerUp = true;
                isDangerDown = false;
                img_Danger.color = new Color(1f, 0f, 0f, 0f);

                MEC.Timing.RunCoroutine(Do_DangerColor());
            }
        }
    }


    public void Set_ExpCurrent(int _exp)
    {
        // _exp is added to the saved Experience and compared with Level times 1000. Example: Level
        // 2, Experience 500, _exp 700 gives 1200 / 2000 = 0.6. Any ratio above 1 shows a full bar.
        float tempExp = _exp + GameManager.savedGame.Experience;
        float tempExpMax = GameManager.savedGame.Level * 1000;

        float tempFill = tempExp / tempExpMax;

        if (tempFill > 1.0f)
            img_ExpCurrent.fillAmount = 1.0f;
        else
            img_ExpCurrent.fillAmount = tempFill;
    }

    public void Set_Coin(int _coin)
    {
        // Zero resets the count immediately; the pending amount is left alone, which is why
        // OnEnable clears it first.
        if (_coin.Equals(0))
        {
            GameManager.gData.m_iCurrentCoin = 0;
            txt_CoinCurrent.text = "0";
        }
        else
        {
            // Amounts arriving while the counter runs are added to the same pending total and
            // picked up by the coroutine already running.
            m_iCoinToAdd += _coin;
            if (!isAddingCoin)
            {
                isAddingCoin = true;
                MEC.Timing.RunCoroutine(Add_CoinCurrent());
            }
        }
    }

    //코인을 단계적으로 늘려서 보여주는 연출 코루틴
    IEnumerator<float> Add_CoinCurrent()
    {
        while (m_iCoinToAdd > 0)
        {
            // Each tick moves a tenth of the remainder, and at least 1 once it is under 10, so
            // large amounts ease out. Example: 125 pending adds 12, then 11 (of 113), and so on.
            // Between 10 and 19, integer division gives 1 anyway.
            int temp = m_iCoinToAdd / 10;
            if (m_iCoinToAdd < 10) temp = 1;

            GameManager.gData.m_iCurrentCoin += temp;
            m_iCoinToAdd -= temp;
            // The "#" placeholders print nothing for a zero value, which is why the reset branches
            // write the literal "0".
            txt_CoinCurrent.text = GameManager.gData.m_iCurrentCoin.ToString("#,#,#");
            // Spins the icon 20 degrees about the world up axis through its own position on every
            // tick.
            trans_CoinObject.RotateAround(trans_CoinObject.position, Vector3.up, 20.0f);

            // Pulse: scale is multiplied by 1.1 each tick until it passes 1.5 (1.1, 1.21, 1.33,
            // 1.46, 1.61), then by 0.9 until it drops below 1. The icon gets the same factors on
            // top of its 130 base.
            if (isCoinBigger)
            {
                Set_RectSize(rect_CoinCurrent, 1.1f);
                Set_TransSize(trans_CoinObject, 1.1f);
                if (rect_CoinCurrent.localScale.x > 1.5f)
                {
                    isCoinBigger = false;
                }
            }
            else
            {
                Set_RectSize(rect_CoinCurrent, 0.9f);
                Set_TransSize(trans_CoinObject, 0.9f);
                if (rect_CoinCurrent.localScale.x < 1.0f)
                {
                    isCoinBigger = true;
                }
            }

            // Once the pending amount is used up, scale, rotation and the pulse direction are
            // restored, and the flag is cleared so the next Set_Coin starts a new coroutine.
            if (m_iCoinToAdd <= 0)
            {
                isAddingCoin = false;
                Set_RectIntact(rect_CoinCurrent);
                trans_CoinObject.localScale = Vector3.one * 130.0f;
                isCoinBigger = true;
                trans_CoinObject.localRotation = coinRotation;
                break;
            }

            yield return MEC.Timing.WaitForSeconds(0.1f);
        }
    }

    public void Set_Score(int score)
    {
        if (score.Equals(0))
        {
            GameManager.gData.m_iCurrentScore = 0;
            txt_Score.text = "0";
        }
        else
        {
            m_iScoreToAdd += score;
            if (!isAddingScore)
            {
                isAddingScore = true;
                MEC.Timing.RunCoroutine(Add_Score());
            }
        }
    }

    //점수를 단계적으로 늘려서 보여주는 연출 코루틴
    IEnumerator<float> Add_Score()
    {
        while (m_iScoreToAdd > 0)
        {
            // Same tenth-per-tick stepping and size pulse as the coin counter, applied to both
            // score texts and driven by the score text's scale.
            int temp = m_iScoreToAdd / 10;
            if (m_iScoreToAdd < 10) temp = 1;

            GameManager.gData.m_iCurrentScore += temp;
            txt_Score.text = GameManager.gData.m_iCurrentScore.ToString("#,#,#");
            m_iScoreToAdd -= temp;

            if (isScoreBigger)
            {
                Set_RectSize(rect_ScoreText, 1.1f);
                Set_RectSize(rect_ScoreNum, 1.1f);
                if (rect_ScoreText.localScale.x > 1.5f)
                {
                    isScoreBigger = false;
                }
            }
            else
            {
                Set_RectSize(rect_ScoreText, 0.9f);
                Set_RectSize(rect_ScoreNum, 0.9f);
                if (rect_ScoreText.localScale.x < 1.0f)
                {
                    isScoreBigger = true;
                }
            }

            if (m_iScoreToAdd <= 0)
            {
                isAddingScore = false;
                Set_RectIntact(rect_ScoreText);
                Set_RectIntact(rect_ScoreNum);
                isScoreBigger = true;
                break;
            }

            yield return MEC.Timing.WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Jewels are shown at once with no count-up; zero resets the total.
    /// </summary>
    public void Set_Jewel(int jewel)
    {
        if (jewel.Equals(0))
        {
            m_iJewelCurrent = 0;
            txt_JewelCurrent.text = "0";
        }
        else
        {
            m_iJewelCurrent += jewel;
            txt_JewelCurrent.text = m_iJewelCurrent.ToString("#,#,#");
        }
    }


    public void Start_CloseUI()
    {
        isClosing = true;
        MEC.Timing.RunCoroutine(Close_UIInGame());
    }

    IEnumerator<float> Open_UIInGame()
    {
        while (isOpening)
        {
            // Each 0.05 s tick raises the buttons by 18 until y passes 0. From the hidden -180
            // that takes 11 ticks (the 10th lands on exactly 0). Lerp with t = 1 returns the
            // target, so every step is a plain move.
            float amt = rect_Buttons.anchoredPosition.y + 18f;
            rect_Buttons.anchoredPosition = Vector2.Lerp(rect_Buttons.anchoredPosition, new Vector2(rect_Buttons.anchoredPosition.x, amt), 1f);

            // The info panel moves only while it is switched on; otherwise it stays at the hidden
            // y of 60 set by Complete_CloseUI.
            if (UIInfoCtrl.isInfoOn)
            {
                amt = rect_GameInfo.anchoredPosition.y - 6.0f;
                rect_GameInfo.anchoredPosition = Vector2.Lerp(rect_GameInfo.anchoredPosition, new Vector2(rect_GameInfo.anchoredPosition.x, amt), 1f);
            }

            if (UIDinoSensor.isSensoring)
            {
                amt = rect_DinoSensor.anchoredPosition.x + 15f;
            }
            else
            {
                amt = rect_DinoSensor.anchoredPosition.x + 9f;
            }
            // Y is set to minus X, so the sensor moves along the diagonal from its hidden corner
            // (-150, 150).
            rect_DinoSensor.anchoredPosition = Vector2.Lerp(rect_DinoSensor.anchoredPosition, new Vector2(amt, -amt), 1f);

            amt = rect_Health.anchoredPosition.y - 8.0f;
            rect_Health.anchoredPosition = Vector2.Lerp(rect_Health.anchoredPosition, new Vector2(rect_Health.anchoredPosition.x, amt), 1f);

            if (rect_Buttons.anchoredPosition.y > 0f)
            {
                isOpening = false;
                // The steps overshoot (the health panel ends at -8 after 11 ticks), so final
                // positions are snapped exactly.
                Complete_OpenUI();
                break;
            }

            yield return MEC.Timing.WaitForSeconds(0.05f);
        }
    }

    IEnumerator<float> Close_UIInGame()
    {
        while (isClosing)
        {
            // The reverse slide: from 0 the buttons reach -180 in 10 ticks, and the other panels
            // move back by the same per-tick steps.
            float amt = rect_Buttons.anchoredPosition.y - 18f;
            rect_Buttons.anchoredPosition = Vector2.Lerp(rect_Buttons.anchoredPosition, new Vector2(rect_Buttons.anchoredPosition.x, amt), 1f);

            if (UIInfoCtrl.isInfoOn)
            {
                amt = rect_GameInfo.anchoredPosition.y + 6.0f;
                rect_GameInfo.anchoredPosition = Vector2.Lerp(rect_GameInfo.anchoredPosition, new Vector2(rect_GameInfo.anchoredPosition.x, amt), 1f);
            }

            if (UIDinoSensor.isSensoring)
            {
                amt = rect_DinoSensor.anchoredPosition.x - 15f;
            }
            else
            {
                amt = rect_DinoSensor.anchoredPosition.x - 9f;
            }
            rect_DinoSensor.anchoredPosition = Vector2.Lerp(rect_DinoSensor.anchoredPosition, new Vector2(amt, -amt), 1f);

            amt = rect_Health.anchoredPosition.y + 8.0f;
            rect_Health.anchoredPosition = Vector2.Lerp(rect_Health.anchoredPosition, new Vector2(rect_Health.anchoredPosition.x, amt), 1f);

            if (rect_Buttons.anchoredPosition.y <= -180f)
            {
                isClosing = false;
                Complete_CloseUI();
                // Deactivating means the next SetActive(true) runs OnEnable again, which resets
                // the HUD and slides it back in.
                this.gameObject.SetActive(false);
                break;
            }

            yield return MEC.Timing.WaitForSeconds(0.05f);
        }
    }

    void Complete_OpenUI()
    {
        rect_Buttons.anchoredPosition = new Vector2(rect_Buttons.anchoredPosition.x, 0f);
        if (UIInfoCtrl.isInfoOn)
            rect_GameInfo.anchoredPosition = new Vector2(rect_GameInfo.anchoredPosition.x, 0f);
        if (UIDinoSensor.isSensoring)
        {
            // The sensor rests in the corner while sensing, and 90 units further out when not.
            rect_DinoSensor.anchoredPosition = new Vector2(0f, 0f);
        }
        else
        {
            rect_DinoSensor.anchoredPosition = new Vector2(-90f, 90f);
        }
        rect_Health.anchoredPosition = new Vector2(rect_Health.anchoredPosition.x, 0f);
    }

    void Complete_CloseUI()
    {
        rect_Buttons.anchoredPosition = new Vector2(rect_Buttons.anchoredPosition.x, -180f);
        // Hidden positions; the opening slide counts its ticks from these values.
        rect_GameInfo.anchoredPosition = new Vector2(rect_GameInfo.anchoredPosition.x, 60f);
        rect_DinoSensor.anchoredPosition = new Vector2(-150f, 150f);
        rect_Health.anchoredPosition = new Vector2(rect_Health.anchoredPosition.x, 80f);

        // Runs on every close and from OnEnable, so the quest window never stays open across the
        // open and close slides.
        transform.Find("Panel_Quest").GetComponent<QuestManager>().Close_QuestWindow();
    }

    //Danger효과를 보여주는 코루틴
    IEnumerator<float> Do_DangerColor()
    {
        while (isPlayerInDanger)
        {
            if (isDangerUp)
            {
                // Alpha rises by 0.05 per 0.1 s up to 0.5, then falls to 0.1. When a limit is
                // crossed the flags flip and the second branch runs in the same tick, so there is
                // no pause at the turn.
                float tempA = img_Danger.color.a + 0.05f;
                if (tempA > 0.5f)
                {
                    isDangerUp = false;
                    isDangerDown = true;
                }
                else
                {
                    img_Danger.color = Color.Lerp(img_Danger.color, new Color(1.0f, 0f, 0f, tempA), 1f);
                }
            }

            if (isDangerDown)
            {
                float tempA = img_Danger.color.a - 0.05f;
                if (tempA < 0.1f)
                {
                    isDangerUp = true;
                    isDangerDown = false;
                }
                else
                {
                    img_Danger.color = Color.Lerp(img_Danger.color, new Color(1.0f, 0f, 0f, tempA), 1f);
                }
            }

            yield return MEC.Timing.WaitForSeconds(0.1f);
        }
    }

    public void Start_InvincibleColor()
    {
        // Magenta at zero alpha. It uses the same image and direction flags as the danger pulse.
        img_Danger.color = new Color(1f, 0f, 1f, 0f);
        isDangerUp = true;
        isDangerDown = false;

        MEC.Timing.RunCoroutine(Do_InvincibleColor());
    }

    IEnumerator<float> Do_InvincibleColor()
    {
        while (true)
        {
            // Runs until the player stops being invincible, pulsing between 0.2 and 0.7 alpha,
            // then clears the tint back to transparent red.
            if (!PlayerManager.pData.isInvincible) break;

            if (isDangerUp)
            {
                float tempA = img_Danger.color.a + 0.05f;
                if (tempA > 0.7f)
                {
                    isDangerUp = false;
                    isDangerDown = true;
                }
                else
                {
                    img_Danger.color = Color.Lerp(img_Danger.color, new Color(1.0f, 0f, 1.0f, tempA), 1f);
                }
            }

            if (isDangerDown)
            {
                float tempA = img_Danger.color.a - 0.05f;
                if (tempA < 0.2f)
                {
                    isDangerUp = true;
                    isDangerDown = false;
                }
                else
                {
                    img_Danger.color = Color.Lerp(img_Danger.color, new Color(1.0f, 0f, 1.0f, tempA), 1f);
                }
            }

            yield return MEC.Timing.WaitForSeconds(0.1f);
        }

        img_Danger.color = new Color(1f, 0f, 0f, 0f);
    }

    // 공룡을 멸종시켰을때 간단한 팝업효과를 보여주는 함수
    public void Start_ExtictionEffect(GameManager.DINO_IDX dinoIdx, int exp, int bonus, int coin)
    {
		UISoundManager.play_UISound.Invoke (UISoundManager.UISOUND_IDX.SHOO);
        eff_Extinction.SetActive(true);
        // The dino index is mapped through GameManager.m_DinoTypes to an index into spr_Faces.
        img_Face.sprite = spr_Faces[GameManager.m_DinoTypes[dinoIdx]];
        // The running total, not just exp, is passed on, because Set_ExpCurrent adds its argument
        // to the saved Experience.
        PlayerManager.pData.m_iExpCurrent += exp;
        Set_ExpCurrent(PlayerManager.pData.m_iExpCurrent);
        // Bonus and coins go through the counter animations; only the popup text shows the bonus
        // at once.
        Set_Score(bonus);
        Set_Coin(coin);
        txt_Bonus.text = bonus.ToString();
    }

    public Sprite Get_FaceSprite(int _idx)
    {
        return spr_Faces[_idx];
    }

    //게임을 종료했을때 UI에 나타낸 수치들을 실질저으로 플레이어에게 적용하는 함수
    public void Set_InGameResult()
    {
        // Pending amounts are applied at once so the totals are final before the coins are added
        // to the save.
        if(m_iCoinToAdd > 0)
        {
            GameManager.gData.m_iCurrentCoin += m_iCoinToAdd;

            isAddingCoin = false;
            isCoinBigger = true;

            txt_CoinCurrent.text = GameManager.gData.m_iCurrentCoin.ToString("#,#,#");

            m_iCoinToAdd = 0;
        }

        if(m_iScoreToAdd > 0)
        {
            GameManager.gData.m_iCurrentScore += m_iScoreToAdd;
            txt_Score.text = GameManager.gData.m_iCurrentScore.ToString("#,#,#");

            isAddingScore = false;
            isScoreBigger = true;

            m_iScoreToAdd = 0;
        }

        isPlayerInDanger = false;
        isDangerUp = false;
        isDangerDown = false;
        img_Danger.color = new Color(1f, 0f, 0f, 0f);



        // Only coins are added to the saved game here; the score stays in gData.
        GameManager.savedGame.Coin += GameManager.gData.m_iCurrentCoin;

        Start_CloseUI();
    }

    private void Set_RectSize(RectTransform _rect, float sizeFactor)
    {
        Vector3 temp = _rect.localScale * sizeFactor;
        // Lerp with t = 1 returns the target, so this simply multiplies the scale by sizeFactor.
        _rect.localScale = Vector3.Lerp(_rect.localScale, temp, 1.0f);
    }

    private void Set_TransSize(Transform _trans, float sizeFactor)
    {
        Vector3 temp = _trans.localScale * sizeFactor;
        _trans.localScale = Vector3.Lerp(_trans.localScale, temp, 1.0f);
    }

    private void Set_RectIntact(RectTransform rect)
    {
        rect.localScale = Vector3.one;
    }
}

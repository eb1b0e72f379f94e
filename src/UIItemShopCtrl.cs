/*
 * Slides the item shop panel sideways by changing its anchored x in steps 0.05 seconds apart,
 * using MEC coroutines. On enable it parks the panel at x 540 and, outside the opening state,
 * slides it in to 490. Pop_ItemShop toggles the panel between that resting spot and fully open at
 * 0, and Start_CloseItemShop slides it back out to 540. Three flags shared by Pop_ItemShop and the
 * coroutines keep an open and a close from running at once. The arrow button's sprite follows the
 * state and needs at least four entries in spr_Arrows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MEC;

public class UIItemShopCtrl : MonoBehaviour
{
    // Declaration
    public Button btn_Arrow;
    public Sprite[] spr_Arrows;
    private RectTransform m_RectTransform;
    private bool isShopOpened;
    private bool isShopClosing;
    private bool isShopOpening;



    // Functions

    // startup
    void Awake()
    {
        m_RectTransform = this.transform.GetComponent<RectTransform>();
    }



    // activated whenever it returns to the title
    void OnEnable()
    {
        isShopOpened = false;
        isShopOpening = false;
        isShopClosing = false;

        // Index 0 is the sprite used while closed, 1 when open, 2 while closing and 3 while
        // opening.
        btn_Arrow.image.sprite = spr_Arrows[0];
        m_RectTransform.anchoredPosition = new Vector2(540f, 0f);

        if (!GameManager.m_iGameState.Equals(GameManager.GAME_STATE.OPENING)) Timing.RunCoroutine(Start_ItemShop());
    }



    public void Start_CloseItemShop()
    {
        Timing.RunCoroutine(End_ItemShop());
    }
    IEnumerator<float> Start_ItemShop()
    {
        // Moves 15 left per tick and clamps: 540, 525, 510, 495, then 480 is clamped to 490, so
        // the slide takes four ticks.
        while(m_RectTransform.anchoredPosition.x > 490f)
        {
            m_RectTransform.anchoredPosition += Vector2.left * 15f;
            if(m_RectTransform.anchoredPosition.x <= 490f) m_RectTransform.anchoredPosition = new Vector2(490f, m_RectTransform.anchoredPosition.y);

            yield return Timing.WaitForSeconds(0.05f);
        }
    }
    IEnumerator<float> End_ItemShop()
    {
        while (m_RectTransform.anchoredPosition.x < 540f)
        {
            // From the open position the step is 50, so x 0 reaches 540 in eleven ticks (550
            // clamped). Otherwise it is 15, so 490 takes four ticks.
            if(isShopOpened) m_RectTransform.anchoredPosition += Vector2.right * 50f;
            else m_RectTransform.anchoredPosition += Vector2.right * 15f;
            if(m_RectTransform.anchoredPosition.x >= 540f) m_RectTransform.anchoredPosition = new Vector2(540f, m_RectTransform.anchoredPosition.y);

            yield return Timing.WaitForSeconds(0.05f);
        }
    }
    IEnumerator<float> Open_ItemShop()
    {
        while (isShopOpening)
        {
            // Lerp with t of 1 returns the target, so each tick moves exactly 100 left: 490, 390,
            // 290, 190, 90, -10. The check below snaps to 0 on the fifth tick.
            m_RectTransform.anchoredPosition = Vector2.Lerp(m_RectTransform.anchoredPosition, new Vector2(m_RectTransform.anchoredPosition.x - 100f, 0), 1f);

            if (m_RectTransform.anchoredPosition.x <= 1f)
            {
                // Once the shop is fully open, the tips on the Page_Start StartManager are closed.
                GameObject.Find("Page_Start").GetComponent<StartManager>().Close_Tips();

                m_RectTransform.anchoredPosition = Vector2.zero;
                isShopOpening = false;
                isShopOpened = true;
                btn_Arrow.image.sprite = spr_Arrows[1];
            }

            yield return Timing.WaitForSeconds(0.05f);
        }
    }
    IEnumerator<float> Close_ItemShop()
    {
        while(isShopClosing)
        {
            m_RectTransform.anchoredPosition = Vector2.Lerp(m_RectTransform.anchoredPosition, new Vector2(m_RectTransform.anchoredPosition.x + 100f, 0), 1f);

            // The same 100-unit step runs rightward: 0, 100 and so on up to 500. That passes 489
            // and snaps back to the resting spot 490, not the hidden 540.
            if (m_RectTransform.anchoredPosition.x > 489f)
            {
                m_RectTransform.anchoredPosition = new Vector2(490f, 0);
                isShopClosing = false;
                isShopOpened = false;
                btn_Arrow.image.sprite = spr_Arrows[0];
            }

            yield return Timing.WaitForSeconds(0.05f);
        }
    }



    public void Pop_ItemShop()
    {
        // In the AD build, calls the static showKds method on the edu.Ka Java class before
        // toggling. It passes "interstitial" for the VIVO or XIAOMI phone setting and "native"
        // otherwise.
        if (PlayerPrefs.GetString("GAMETYPE") == "AD")
        {
            string pos = "native";
            if (PlayerPrefs.GetString("PHONE") == "OPPO") pos = "native";
            if(PlayerPrefs.GetString("PHONE") == "VIVO" || PlayerPrefs.GetString("PHONE") == "XIAOMI") pos = "interstitial";     // interstitial
            using (AndroidJavaClass javaClass = new AndroidJavaClass("edu.Ka"))
            {
                javaClass.CallStatic("showKds", pos, 10);
            }
        }

        // Clicks while a slide is running are ignored. The flag is set before the coroutine starts
        // so that its while loop runs.
        if (!isShopOpening && !isShopClosing)
        {
            if (isShopOpened)
            {
                btn_Arrow.image.sprite = spr_Arrows[2];
                UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.CLOSE);
                isShopClosing = true;
                Timing.RunCoroutine(Close_ItemShop());
            }
            else
            {
                btn_Arrow.image.sprite = spr_Arrows[3];
                UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.POP);
                isShopOpening = true;
                Timing.RunCoroutine(Open_ItemShop());
            }
        }
    }

    public void Open_ItemShopByForce()
    {
        // This only opens the shop. It does nothing when the shop is already open, and
        // Pop_ItemShop ignores the call while a slide is running.
        if (!isShopOpened) Pop_ItemShop();
    }
}

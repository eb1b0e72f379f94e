/*
 * Finds the coin, jewel and connection-failure popups and the sparks effect by name at startup,
 * then hides them. The failure popup and the sparks placement are exposed through static
 * delegates, so other code can reach them without a reference to this object. Each popup opener
 * shows its popup and then records it with GameManager.Set_Popup. The delegates are assigned only
 * in Awake, so they stay null until this component has woken.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    // Declaration
    private GameObject eff_Sparks;
    private GameObject pop_BuyCoin;
    private GameObject pop_BuyJewel;
    private GameObject pop_FailedConnect;
    private RectTransform rect_Sparks;

    public delegate void dlg_OpenPopFailed();
    public static dlg_OpenPopFailed open_PopFailed;
    public delegate void dlg_SetEffSparks(Vector2 _pos);
    public static dlg_SetEffSparks set_EffSparks;



    // Functions

    // startup
    void Awake()
    {
        // GameObject.Find returns only active objects, so these must be active in the scene when
        // Awake runs. They are hidden right after.
        pop_BuyCoin = GameObject.Find("Pop_BuyCoin");
        pop_BuyJewel = GameObject.Find("Pop_BuyJewel");
        pop_FailedConnect = GameObject.Find("Pop_FailedConnect");
        pop_BuyCoin.SetActive(false);
        pop_BuyJewel.SetActive(false);
        pop_FailedConnect.SetActive(false);

        eff_Sparks = GameObject.Find("UI Canvas/Eff_Sparks");
        rect_Sparks = eff_Sparks.GetComponent<RectTransform>();
        eff_Sparks.SetActive(false);

        open_PopFailed = new dlg_OpenPopFailed(Open_PopFailed);
        set_EffSparks = new dlg_SetEffSparks(Set_EffSparks);
    }



    private void Set_EffSparks(Vector2 _pos)
    {
        // Turning an active effect off and on again makes Unity run its enable handling again,
        // even if it was still showing from a previous call.
        if (eff_Sparks.activeSelf) eff_Sparks.SetActive(false);
        eff_Sparks.SetActive(true);
        // This sets the world-space position, not the anchored position.
        rect_Sparks.position = _pos;
    }



    // when exit in game, or go back to the lobby when after dying
    public void Quit_Game()
    {
        // During play this ends the run through the player's game-over path and sets isContinued
        // on the shared player data. In any other state the application exits.
        if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY))
        {
            GameObject.Find("Player").GetComponent<PlayerManager>().Set_GameOver();
            PlayerManager.pData.isContinued = true;
        }
        else Application.Quit();
    }



    public void Open_PopBuyCoin()
    {
        if (PlayerPrefs.GetString("GAMETYPE") == "AD")
        {
            string pos = "native";
            if (PlayerPrefs.GetString("PHONE") == "OPPO") pos = "native";
            if(PlayerPrefs.GetString("PHONE") == "VIVO" || PlayerPrefs.GetString("PHONE") == "XIAOMI") pos = "interstitial";     // interstitial
            using (AndroidJavaClass javaClass = new AndroidJavaClass("edu.Ka"))
            {
                // Each caller passes its own number to showKds: 8 here, 9 for the jewel popup.
                javaClass.CallStatic("showKds", pos, 8);
            }
        }

        pop_BuyCoin.SetActive(true);
        GameManager.Set_Popup(GameManager.POPUP_IDX.BUYCOIN);
    }
    public void Open_PopBuyJewel()
    {
        if (PlayerPrefs.GetString("GAMETYPE") == "AD")
        {
            string pos = "native";
            if (PlayerPrefs.GetString("PHONE") == "OPPO") pos = "native";
            if (PlayerPrefs.GetString("PHONE") == "VIVO" || PlayerPrefs.GetString("PHONE") == "XIAOMI") pos = "interstitial";     // interstitial
            using (AndroidJavaClass javaClass = new AndroidJavaClass("edu.Ka"))
            {
                javaClass.CallStatic("showKds", pos, 9);
            }
        }

        pop_BuyJewel.SetActive(true);
        GameManager.Set_Popup(GameManager.POPUP_IDX.BUYJEWEL);
    }



    private void Open_PopFailed()
    {
        pop_FailedConnect.SetActive(true);
        int localization = PlayerPrefs.GetInt("Language");

        Text txt   = pop_FailedConnect.transform.Find("Panel_Failed/Txt_Failed").GetComponent<Text>();
        txt.font = GameManager.myFonts[localization];
        // Index 0 gives sizes 30 and 32, and index 1 gives 24 and 26. Any non-zero index takes the
        // second text, and myFonts needs an entry for each index.
        txt.fontSize = 30 - 6 * localization;
        if(localization.Equals(0)) txt.text = "无法连接到\n网络. 请重试.";
        else txt.text = "인터넷에 연결할 수 없습니다.\n다음에 다시 시도해주세요.";

        txt        = pop_FailedConnect.transform.Find("Btn_OK/Txt_OK").GetComponent<Text>();
        txt.font = GameManager.myFonts[localization];
        txt.fontSize = 32 - 6 * localization;
        if(localization.Equals(0)) txt.text = "好";
        else txt.text = "확인";

        GameManager.Set_Popup(GameManager.POPUP_IDX.FAILEDCONNECT);
    }
}

/*
 * Runs the item panel. Awake finds the coin and jewel labels in the sibling Panel_Currency and
 * publishes their refresh methods as static delegates. On enable outside OPENING it redraws both
 * amounts and the localized baby button. A purchase spends coins, fills the next babyInfo slot,
 * raises Level_Item_Baby and saves; with too few coins it opens the coin-purchase popup instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIItemManager : MonoBehaviour
{
    public delegate void dlg_SetText();
    /// <summary>
    /// Each Awake overwrites these delegates, so they point at the most recently awakened
    /// instance's labels.
    /// </summary>
    public static dlg_SetText set_CoinText;
    public static dlg_SetText set_JewelText;

    private Text txt_Coin, txt_Jewel;

    void Awake()
    {
        Transform currency = transform.parent.Find("Panel_Currency");
        txt_Coin = currency.Find("Txt_Coin").GetComponent<Text>();
        txt_Jewel = currency.Find("Txt_Jewel").GetComponent<Text>();

        set_CoinText = new dlg_SetText(Set_CoinText);
        set_JewelText = new dlg_SetText(Set_JewelText);
    }

    void OnEnable()
    {
        if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.OPENING)) return;

        Set_CoinText();
        Set_JewelText();
        Set_Language();
    }

    private void Set_CoinText()
    {
        // "#,#,#" groups thousands with the culture's separator, so 1234567 shows as 1,234,567. It
        // prints nothing for 0, which is why zero and negative amounts fall back to "0".
        txt_Coin.text = GameManager.savedGame.Coin > 0 ? GameManager.savedGame.Coin.ToString("#,#,#") : "0";
    }

    private void Set_JewelText()
    {
        txt_Jewel.text = GameManager.savedGame.Jewel > 0 ? GameManager.savedGame.Jewel.ToString("#,#,#") : "0";
    }

    private long Get_BabyPrice()
    {
        // The price grows by 10000 for each baby already owned: the first costs 10,000 and the
        // fourth, bought at count 3, costs 40,000.
        return 10000L * (GameManager.savedGame.Level_Item_Baby + 1);
    }

    public void Set_Language()
    {
        int _country = PlayerPrefs.GetInt("Language");
        string[,] str_Item = { { "宝宝", "새끼 공룡" }, { "最大", "최대" } };

        Text _text = transform.Find("Btn_BuyBaby/Txt_BuyBaby").GetComponent<Text>();
        _text.font = GameManager.myFonts[_country];
        // Index 0 gives size 26 and index 1 gives size 21.
        _text.fontSize = 26 - 5 * _country;
        _text.text = str_Item[0, _country];

        _text = transform.Find("Btn_BuyBaby/Txt_Price").GetComponent<Text>();
        _text.font = GameManager.myFonts[_country];
        if (GameManager.savedGame.Level_Item_Baby < 4) _text.text = "x" + Get_BabyPrice().ToString("#,#,#");
        else _text.text = str_Item[1, _country];
    }

    // 다음 새끼를 골드로 구입 (최대 4마리), 골드가 모자라면 골드 구입 팝업
    public void Button_BuyBaby()
    {
        if (!GameManager.m_iGameState.Equals(GameManager.GAME_STATE.READY) || !GameManager.m_iPopupIndex.Equals(GameManager.POPUP_IDX.NONE)) return;
        if (GameManager.savedGame.Level_Item_Baby >= 4) return;

        if (GameManager.savedGame.Coin < Get_BabyPrice())
        {
            GameObject.Find("UI Manager").GetComponent<UIManager>().Open_PopBuyCoin();
            return;
        }

        // The price is read before Level_Item_Baby increments, so this charges for the baby being
        // bought, not the next one.
        GameManager.savedGame.Coin -= Get_BabyPrice();

        // The owned count doubles as the slot index, so babyInfo needs entries 0 to 3.
        int _idx = GameManager.savedGame.Level_Item_Baby;
        GameManager.savedGame.babyInfo[_idx].isActive = true;
        GameManager.savedGame.babyInfo[_idx].Level = 1;
        GameManager.savedGame.babyInfo[_idx].Experience = 0;
        GameManager.savedGame.Level_Item_Baby++;
        GameManager.SaveGame();

        UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.TADA);
        UIManager.set_EffSparks(new Vector2(0f, 0f));
        Set_CoinText();
        Set_Language();
    }
}

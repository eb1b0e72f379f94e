/*
 * Runs the coin shop popup. Awake works out five coin bundles from jewel prices and bonus rates,
 * and OnEnable localizes the texts in the READY state. Open_BuyConfirm remembers the chosen bundle
 * and asks for confirmation. Confirm_BuyCoin then swaps jewels for coins and saves, or sends the
 * player to the jewel shop when jewels are short.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBuyCoin : MonoBehaviour
{
	public Text[] txt_Amounts;
	public Text[] txt_Price;

	public Text txt_BuyConfirm;

	long[] m_iAmounts;
	int[] m_iPrice;
	int[] m_iSaleRate;

	GameObject pop_BuyConfirm;
	int m_iBuyIndex;

	void Awake ()
	{
		m_iSaleRate = new int[]{ 0, 10, 15, 20, 30};
		m_iPrice = new int[]{ 1, 5, 10, 50, 100 };
		m_iAmounts = new long[5];

		for (int i = 0; i < 5; i++) {
			// Each bundle is price × 1000 coins plus its bonus percent; for example, 50 jewels at
			// 20% gives 50000 + 10000 = 60000. Integer division drops any fraction.
			m_iAmounts [i] = m_iPrice [i] * 1000;
			m_iAmounts [i] += m_iAmounts [i] * m_iSaleRate [i] / 100;
			// The "#,#,#" format groups thousands, so 60000 shows as x60,000.
			txt_Amounts [i].text = "x" + m_iAmounts [i].ToString ("#,#,#");
			txt_Price [i].text =  "x" +m_iPrice [i].ToString ("#,#,#");
		}



		pop_BuyConfirm = transform.Find ("Pop_BuyCoinConfirm").gameObject;
		pop_BuyConfirm.SetActive (false);

	}

	void OnEnable ()
	{
        if(!GameManager.m_iGameState.Equals(GameManager.GAME_STATE.READY))
        {
            return;
        }
        
        int _country = PlayerPrefs.GetInt("Language");
        // Rows are title, confirm and cancel; the column is the language index, 0 for Chinese and
        // 1 for Korean.
        string[,] str_Buy = new string[,] {{"获得一些宝石 !!","골드를 구매합니다."},{"确认","확인"},{"取消","취소"}};

        Text _text = transform.Find("Panel_Title/Txt_Title").GetComponent<Text>();
        _text.font = GameManager.myFonts[_country];
        _text.fontSize = 30 - 5 * _country;
        _text.text = str_Buy[0,_country];
        _text = pop_BuyConfirm.transform.Find("Btn_Confirm/Txt_Confirm").GetComponent<Text>();
        _text.font = GameManager.myFonts[_country];
        _text.fontSize = 32 - 6*_country;
        _text.text = str_Buy[1,_country];
        _text = pop_BuyConfirm.transform.Find("Btn_Cancel/Txt_Cancel").GetComponent<Text>();
        _text.font = GameManager.myFonts[_country];
        _text.fontSize = 32 - 6*_country;
        _text.text = str_Buy[2,_country];

        pop_BuyConfirm.SetActive(false);
        
	}

	public void Close_Popup()
	{
		UISoundManager.play_UISound (UISoundManager.UISOUND_IDX.CLOSE);
		GetComponent<ClosePopup> ().Pop_Disappear ();
	}

	public void Open_BuyConfirm(int thisIndex)
	{
		UISoundManager.play_UISound (UISoundManager.UISOUND_IDX.DING);

		// Confirm_BuyCoin reads m_iBuyIndex later, so this must run before it.
		m_iBuyIndex = thisIndex;
		pop_BuyConfirm.SetActive (true);
		int _country = PlayerPrefs.GetInt ("Language");
		Text _text = pop_BuyConfirm.transform.Find ("Panel_Ask/Txt_Ask").GetComponent<Text> ();
		_text.font = GameManager.myFonts [_country];
		_text.fontSize = 28 - 4 * _country;

        // Any non-zero language gets the Korean text and returns before the Chinese text below.
        if (_country != 0)
        {
            Debug.Log("====>韩语");
            if (GameManager.savedGame.Jewel >= m_iPrice[m_iBuyIndex]) txt_BuyConfirm.text = m_iPrice[m_iBuyIndex].ToString("#,#,#") + "개의 보석으로\n" + m_iAmounts[m_iBuyIndex].ToString("#,#,#") + " 골드를 구매할까요?";
            else txt_BuyConfirm.text = "보석이 부족합니다!\n동영상을 보고 받을 수 있어요!";
            return;
        }

		if(GameManager.savedGame.Jewel >= m_iPrice[m_iBuyIndex])
		{
			txt_BuyConfirm.text = "你想要花费\n" + m_iPrice[m_iBuyIndex].ToString("#,#,#") + "钻石购买" + m_iAmounts[m_iBuyIndex].ToString ("#,#,#") + "金币吗？";
		}
		else
		{
			txt_BuyConfirm.text = "成没有足够的宝石！\n可以通过视频获得哦！";
		}



	}

	public void Confirm_BuyCoin()
	{
		// The balance is checked again here because the confirmation is also shown when jewels are
		// short.
		if (GameManager.savedGame.Jewel >= m_iPrice [m_iBuyIndex]) {
			UISoundManager.play_UISound (UISoundManager.UISOUND_IDX.TADA);
			GameManager.savedGame.Coin += m_iAmounts [m_iBuyIndex];
			GameManager.savedGame.Jewel -= m_iPrice [m_iBuyIndex];			
			UIItemManager.set_CoinText ();
			UIItemManager.set_JewelText ();

			pop_BuyConfirm.GetComponent<ClosePopup> ().Pop_Disappear ();
			UIManager.set_EffSparks (new Vector2 (0f, 0f));
			GameManager.SaveGame ();
		
		} else {
			// Clears the popup state before opening the jewel shop, then closes this popup with
			// its close sound.
			GameManager.Set_Popup (GameManager.POPUP_IDX.NONE);
			GameObject.Find ("UI Manager").GetComponent<UIManager> ().Open_PopBuyJewel ();
			Close_Popup ();
		}
	}
}

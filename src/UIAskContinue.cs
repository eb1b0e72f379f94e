/*
 * Drives the continue prompt. Each enable outside the OPENING state reads the player's continue
 * count and sets the jewel price to that count plus one. It also localizes the texts, sets the
 * CONTINUE state and starts a five-second countdown. The player can continue with jewels through
 * Game_Continue, continue with an ad through Watching_Ad, or decline through Game_Stop, which the
 * countdown also calls at zero. Continuing calls PlayerManager.Continue_Yes and declining calls
 * Continue_No; the isContinue and isStop flags stop one choice from being followed by the other.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MEC;

public class UIAskContinue : MonoBehaviour
{
	delegate bool dlg_ContinueYes(bool isJewel);
	delegate void dlg_ContinueNo();

	public Text txt_TimeLeft;
	public Text txt_AmountContinue;
	public Text txt_AskContinue;

	GameObject pop_CountWait;
	GameObject pop_FailedAD;

	Button btn_WatchAD;
	Button btn_Continue;

	Image img_TimeLeft;

    Text txt_AD;

	float m_fTime_Continue;
	int m_iCount_Continue;

	bool isContinue;
	bool isStop;
	bool isWatchingAd;

	dlg_ContinueYes continue_Yes;
	dlg_ContinueNo continue_No;

	void Awake ()
	{
		pop_CountWait = GameObject.Find ("Pop_CountWait");
		pop_CountWait.SetActive (false);
		pop_FailedAD = GameObject.Find ("Pop_FailedAd");
		pop_FailedAD.SetActive (false);

		btn_WatchAD = transform.Find ("Btn_AD").GetComponent<Button>();
		btn_Continue = transform.Find ("Btn_Yes").GetComponent<Button>();
        txt_AD = btn_WatchAD.transform.Find("Txt_AD").GetComponent<Text>();

		img_TimeLeft = transform.Find ("Img_TimeLeft").GetComponent<Image>();
	}

	void OnEnable ()
	{
        if(GameManager.m_iGameState.Equals(GameManager.GAME_STATE.OPENING))
        {
            return;
        }
        
		isContinue = false;
		isStop = false;
		isWatchingAd = false;

		PlayerManager ctrl_player = GameObject.Find ("Player").GetComponent<PlayerManager>();
		continue_Yes = new dlg_ContinueYes (ctrl_player.Continue_Yes);
		continue_No = new dlg_ContinueNo (ctrl_player.Continue_No);

        m_iCount_Continue = ctrl_player.m_iCount_Continue;

        int _country = PlayerPrefs.GetInt("Language");

        txt_AD.font = GameManager.myFonts[_country];

        Debug.Log("====>m_iCount_Continue:" + m_iCount_Continue);

		// Ad continues are offered only below two uses, the same limit Watching_Ad checks.
		if (m_iCount_Continue < 2) {
			txt_AD.text =   "观看广告\n继续";
			btn_WatchAD.interactable = true;
		}

		// The price rises by one jewel per earlier continue; for example, after one continue it
		// costs 2.
		if (GameManager.savedGame.Jewel < m_iCount_Continue + 1) {
			btn_Continue.interactable = false;
		}
		else {
			btn_Continue.interactable = true;
		}

		txt_AmountContinue.text = (m_iCount_Continue + 1).ToString ();

		txt_AskContinue.font = GameManager.myFonts[_country];
		// Language 0 gets size 30 and language 1 gets size 24.
		txt_AskContinue.fontSize = 30 - 6 * _country;

        if (_country.Equals(0))
        {
            txt_AskContinue.text = "继续? (" + m_iCount_Continue + "/3)";
        }
		else {
			txt_AskContinue.text = "계속 하시겠습니까? (" + m_iCount_Continue + "/3)";
		}

		m_fTime_Continue = 5f;
		img_TimeLeft.fillAmount = 1f;
		// Adding 0.4 before truncating shows 5 for the full five seconds.
		txt_TimeLeft.text = ((int)(m_fTime_Continue + 0.4f)).ToString ("#");

		GameManager.Set_GameState (GameManager.GAME_STATE.CONTINUE);
		GameManager.Set_Popup (GameManager.POPUP_IDX.ASKCONTINUE);
		StartCoroutine (Check_TimeContinue ());
	}

	public void Set_WatchingAd(bool isWatching)
	{
		isWatchingAd = isWatching;
	}

	public void Watching_Ad()
	{
		if (m_iCount_Continue < 2) {
			Debug.Log ("====>广告复活");

            // In ONLINE mode it only shows a toast and returns, so nothing below runs and the
            // prompt stays open.
            if (PlayerPrefs.GetString("GAMETYPE") == "ONLINE")
            {
                AndroidJavaClass jc = new AndroidJavaClass("edu.Ka");
                jc.CallStatic("toast", "暂未开启广告");
                return;
            }
            else if (PlayerPrefs.GetString("GAMETYPE") == "AD")
            {
                //show Ad Video
                AndroidJavaClass jc = new AndroidJavaClass("edu.Ka");
                jc.CallStatic("showKds", "video", 3);
            }

			GetComponent<ClosePopup> ().Pop_Disappear ();
			PlayerManager.isAd = true;
			isWatchingAd = false;
			isContinue = true;
			PlayerManager.pData.isContinued = true;
			continue_Yes (true);

			pop_CountWait.SetActive (true);


		}
	}

	public void Game_Continue(bool isJewel)
	{		
		if(!isJewel)
			isWatchingAd = false;

		// Once Game_Stop has set isStop, a later continue request does nothing.
		if (!isStop) {
            Debug.Log("====>isJewel:" + isJewel.ToString());
			if(!isJewel)
				GetComponent<ClosePopup> ().Pop_Disappear ();
			isWatchingAd = false;
			isContinue = true;
			PlayerManager.pData.isContinued = true;
			continue_Yes (isJewel);


			pop_CountWait.SetActive (true);
		}
	}


	public void Game_Stop()
	{
		if (isWatchingAd) {
			isWatchingAd = false;
		}

		// Declining is ignored once a continue has been taken.
		if (!isContinue) {
			isStop = true;
			continue_No ();
		}
	}

	public void Failed_WatchingAd()
	{
		pop_FailedAD.SetActive (true);

		int _country = PlayerPrefs.GetInt ("Language");

		Text temp = pop_FailedAD.transform.Find ("Panel_Failed/Txt_Failed").GetComponent<Text> ();
		temp.font = GameManager.myFonts [_country];
		temp.fontSize = 30 - 6 * _country;

		if (_country.Equals (0)) {
			temp.text = "加载广告失败 .\n请重试.";
		} else {
			temp.text = "광고를 불러오지 못했습니다.\n다음에 다시 시도해주세요.";
		}

		temp = pop_FailedAD.transform.Find ("Btn_OK/Txt_OK").GetComponent<Text> ();
		temp.font = GameManager.myFonts [_country];
		temp.fontSize = 32 - 6 * _country;

		if (_country.Equals (0)) {
			temp.text = "好";
		} else {
			temp.text = "확인";
		}

		isWatchingAd = false;
		// After a failed ad the countdown restarts from five seconds.
		m_fTime_Continue = 5f;

		// Requests a rewarded video if the player has continued before, otherwise an interstitial.
		if (m_iCount_Continue > 0) {
			AdManager.adInstance.RequestRewardBasedVideo ();
		} else {
			AdManager.adInstance.RequestInterstitial ();
		}

		GameManager.Set_Popup(GameManager.POPUP_IDX.FAILEDAD);

	}

	IEnumerator Check_TimeContinue ()
	{
		while (GameManager.m_iGameState.Equals (GameManager.GAME_STATE.CONTINUE)) {

			// The countdown pauses while an ad is marked as playing. Otherwise each 0.1 s tick
			// removes 0.1 s and moves the fill to the time left divided by 5.
			if (!isWatchingAd) {
				m_fTime_Continue -= .1f;
				txt_TimeLeft.text = (m_fTime_Continue + 0.5f).ToString ("#");
				img_TimeLeft.fillAmount = Mathf.Lerp (img_TimeLeft.fillAmount, m_fTime_Continue / 5f, 1f);

				if (m_fTime_Continue <= 0f) {
					Game_Stop ();
				}
			}

			yield return new WaitForSeconds (0.1f);
		}
	}
}

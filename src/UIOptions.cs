/*
 * Runs the options popup: music, camera distance, follow camera, quality and language. Each
 * group's buttons are styled from the values stored in PlayerPrefs. A button press stores the new
 * value and applies it to the camera's FollowTarget, the player data, Unity quality settings or
 * the panel texts. The object hides itself in Awake, and Open_Popup shows it only when no popup is
 * recorded. Each opening runs OnEnable, which restyles every group and reapplies the stored
 * language. Selected buttons use spr_Buttons[0] and row 0 of color_OnOff; unselected ones use
 * spr_Buttons[1] and row 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOptions : MonoBehaviour
{
    // decleration
    public Sprite[] spr_Buttons;
    public Button[] btn_BGM;
    public Text[] txt_BGM;
    public Button[] btn_Cam;
    public Text[] txt_Cam;
    public Button[] btn_FC;
    public Text[] txt_FC;
    public Button[] btn_Quality;
    public Text[] txt_Quality;
    public Button[] btn_Language;
    private Color[,] color_OnOff;
    private FollowTarget followTarget;



    // Functions

    // startup
    void Awake()
    {
        // The rows are the selected and unselected styles. Column 0 is the text colour and column
        // 1 its Outline colour.
        color_OnOff = new Color[,] { { new Color(0.31f, 0.30f, 0.27f), new Color(0.82f, 0.79f, 0.75f) },
                                     { new Color(0.15f, 0.14f, 0.13f), new Color(0.41f, 0.40f, 0.38f) } };

        // Camera.main needs a camera tagged MainCamera at Awake, and the button handlers expect it
        // to carry FollowTarget.
        followTarget = Camera.main.GetComponent<FollowTarget>();

        this.gameObject.SetActive(false);
    }
    void OnEnable()
    {
        Set_MusicButtons();
        Set_CamButtons();
        Set_FCButtons();
        Set_QualityButtons();
        Button_Language(PlayerPrefs.GetInt("Language"));
        // The language sub-panel starts closed each time the popup opens.
        transform.Find("Panel_Options/Panel_Language").gameObject.SetActive(false);
    }



    private void Set_MusicButtons()
    {
        int index = PlayerPrefs.GetInt("isPlayBGM");

        // Stored value 0 gives button 1 the selected style and button 0 the unselected one, and
        // value 1 swaps them. Only 0 and 1 fit the two-row colour table.
        btn_BGM[0].image.overrideSprite = spr_Buttons[1 - index];
        txt_BGM[0].color            = color_OnOff[1 - index, 0];
        txt_BGM[0].GetComponent<Outline>().effectColor   = color_OnOff[1 - index, 1];
        btn_BGM[1].image.overrideSprite = spr_Buttons[index];
        txt_BGM[1].color            = color_OnOff[index, 0];
        txt_BGM[1].GetComponent<Outline>().effectColor   = color_OnOff[index, 1];
    }
    private void Set_CamButtons()
    {
        int index = PlayerPrefs.GetInt("CamDistance");
        // Only the button whose index equals the stored value gets the selected style. A stored
        // value outside 0 to 2 leaves all three unselected.
        for(int i = 0; i < 3; i++)
        {
            if(i.Equals(index))
            {
                btn_Cam[i].image.overrideSprite = spr_Buttons[0];
                txt_Cam[i].color            = color_OnOff[0, 0];
                txt_Cam[i].GetComponent<Outline>().effectColor   = color_OnOff[0, 1];
            }
            else
            {
                btn_Cam[i].image.overrideSprite = spr_Buttons[1];
                txt_Cam[i].color            = color_OnOff[1, 0];
                txt_Cam[i].GetComponent<Outline>().effectColor   = color_OnOff[1, 1];
            }
        }
    }
    private void Set_FCButtons()
    {
        int index = PlayerPrefs.GetInt("FollowCam");

        // Uses the same 0/1 mapping as the music buttons.
        btn_FC[0].image.overrideSprite = spr_Buttons[1 - index];
        txt_FC[0].color            = color_OnOff[1 - index, 0];
        txt_FC[0].GetComponent<Outline>().effectColor   = color_OnOff[1 - index, 1];
        btn_FC[1].image.overrideSprite = spr_Buttons[index];
        txt_FC[1].color            = color_OnOff[index, 0];
        txt_FC[1].GetComponent<Outline>().effectColor   = color_OnOff[index, 1];
    }
    private void Set_QualityButtons()
    {
        int index = PlayerPrefs.GetInt("Quality");
        for(int i = 0; i < 3; i++)
        {
            if(i.Equals(index))
            {
                btn_Quality[i].image.overrideSprite = spr_Buttons[0];
                txt_Quality[i].color            = color_OnOff[0, 0];
                txt_Quality[i].GetComponent<Outline>().effectColor   = color_OnOff[0, 1];
            }
            else
            {
                btn_Quality[i].image.overrideSprite = spr_Buttons[1];
                txt_Quality[i].color            = color_OnOff[1, 0];
                txt_Quality[i].GetComponent<Outline>().effectColor   = color_OnOff[1, 1];
            }
        }
    }

    public void Button_Music(int _idx)
    {
        int index = PlayerPrefs.GetInt("isPlayBGM");
        // Pressing the current choice again does nothing, so nothing is saved or played.
        if(_idx.Equals(index)) return;

        PlayerPrefs.SetInt("isPlayBGM", _idx);
        Set_MusicButtons();
        followTarget.Set_BGM(_idx);

        // 0 plays POP and any other value plays DING.
        if(_idx.Equals(0)) UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.POP);
        else UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.DING);
    }
    public void Button_Camera(int _idx)
    {
        if(!PlayerPrefs.GetInt("CamDistance").Equals(_idx))
        {
            PlayerPrefs.SetInt("CamDistance", _idx);
            Set_CamButtons();
            UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.POP);
            followTarget.Set_CamDistance(_idx);
        }
    }
    public void Button_FollowCam(int _idx)
    {
        int index = PlayerPrefs.GetInt("FollowCam");
        if(_idx.Equals(index)) return;

        PlayerPrefs.SetInt("FollowCam", _idx);
        Set_FCButtons();
        followTarget.Switch_FollowCam(_idx);

        if(_idx.Equals(0)) 
        {
            // Turn speed becomes 2 when follow camera is 0 and 1 otherwise, written to the shared
            // player data.
            PlayerManager.pData.m_fTurnSpeed = 2f;
            UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.POP);
        }
        else
        {
            PlayerManager.pData.m_fTurnSpeed = 1f;
            UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.DING);
        }
    }
    public void Button_Quality(int _idx)
    {
        if(!PlayerPrefs.GetInt("Quality").Equals(_idx))
        {
            PlayerPrefs.SetInt("Quality", _idx);
            Set_QualityButtons();
            UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.POP);
            // Index 0, 1 or 2 picks quality level 2, 3 or 4 from the project's list, with far clip
            // planes 80, 100 or 120.
            QualitySettings.SetQualityLevel(_idx + 2);
            Camera.main.farClipPlane = 80f + _idx*20f;
        }
    }



    public void Button_Language(int _idx)
    {
        // Both language buttons are dimmed first, so only the one brightened at the end stands
        // out.
        btn_Language[0].image.color = new Color(0.5f, 0.5f, 0.5f);
        btn_Language[1].image.color = new Color(0.5f, 0.5f, 0.5f);

        // Once saved, later reads of the Language key use the new index, including the failure and
        // quest-complete popups.
        PlayerPrefs.SetInt("Language", _idx);

        Text title = transform.Find("Panel_Title/Txt_Title").GetComponent<Text>();
        title.font = GameManager.myFonts[_idx];

        // text font size
        Text[] txt_info = new Text[]
        {
            transform.Find("Panel_Options/Panel_BGM/Txt_BGM").GetComponent<Text>(),
            transform.Find("Panel_Options/Panel_Camera/Txt_CamMode").GetComponent<Text>(),
            transform.Find("Panel_Options/Panel_FollowCam/Txt_FollowCam").GetComponent<Text>(),
            transform.Find("Panel_Options/Panel_Quality/Txt_Quality").GetComponent<Text>(),
            transform.Find("Panel_Options/Panel_Language/Txt_Language").GetComponent<Text>()
        };
        // Font sizes shrink with the index: labels 26 then 21, option texts 22 then 17, and the
        // quit text 32 then 26.
        for (int i = 0; i < 5; i++)
        {
            txt_info[i].font = GameManager.myFonts[_idx];
            txt_info[i].fontSize = 26 - 5*_idx;
        }
        for (int i = 0; i < 2; i++)
        {
            txt_BGM[i].font = GameManager.myFonts[_idx];
            txt_BGM[i].fontSize = 22 - 5*_idx;
            txt_FC[i].font = GameManager.myFonts[_idx];
            txt_FC[i].fontSize = 22 - 5*_idx;
        }
        for (int i = 0; i < 3; i++)
        {
            txt_Quality[i].font = GameManager.myFonts[_idx];
            txt_Quality[i].fontSize = 22 - 5*_idx;
        }

        // text updating by language
        string[,] txt_lang = { { "选项 ",    "설정" },
                               { "背景音乐:", "배경음:" },
                               { "视觉:",     "시점:" },
                               { "跟随相机:", "추적카메라:" },
                               { "质量:",     "그래픽품질:" },
                               { "语言:",     "사용언어:" },
                               { "开",        "켜기" },
                               { "关",        "끄기" },
                               { "低",        "하" },
                               { "中",        "중" },
                               { "高",        "상" },
                               { "退出",      "게임중단" } };
        
        // The row picks the text and the column the language, so _idx must be 0 or 1. Rows 6 and 7
        // serve both the music pair and the follow-camera pair.
        title.text = txt_lang[0,_idx];

        txt_info[0].text = txt_lang[1,_idx];
        txt_info[1].text = txt_lang[2,_idx];
        txt_info[2].text = txt_lang[3,_idx];
        txt_info[3].text = txt_lang[4,_idx];
        txt_info[4].text = txt_lang[5,_idx];
        txt_BGM[0].text = txt_lang[6,_idx];
        txt_BGM[1].text = txt_lang[7,_idx];
        txt_FC[0].text = txt_lang[6,_idx];
        txt_FC[1].text = txt_lang[7,_idx];
        txt_Quality[0].text = txt_lang[8,_idx];
        txt_Quality[1].text = txt_lang[9,_idx];
        txt_Quality[2].text = txt_lang[10,_idx];

        title = transform.Find("Btn_Quit/Txt_Quit").GetComponent<Text>();
        title.font = GameManager.myFonts[_idx];
        title.fontSize = 32 - 6*_idx;
        title.text = txt_lang[11,_idx];

        // Select Language
        if (_idx.Equals(0)) btn_Language[0].image.color = new Color(1f, 1f, 1f);
        else btn_Language[1].image.color = new Color(1f, 1f, 1f);

        // Sub Callis
        if(GameManager.m_iGameState.Equals(GameManager.GAME_STATE.READY)) // in lobby, need updates some info
        {
            // In the lobby the dino and item panels reload their texts, during play the quest text
            // is rebuilt, and on the result page it is relabelled. Other states update only this
            // panel.
            GameObject.Find("Page_Start/Panel_Dino").GetComponent<UIDinoManager>().Set_Language();
            GameObject.Find("Panel_Items").GetComponent<UIItemManager>().Set_Language();
        }
        else if(GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY)) // while in game
        {
            GameObject.Find("Page_InGame/Panel_Quest").GetComponent<QuestManager>().Set_Quest();
        }
        else if(GameManager.m_iGameState.Equals(GameManager.GAME_STATE.RESULT)) // in result panel
        {
            GameObject.Find("Page_Result").GetComponent<ResultManager>().Set_Language();
        }
    }



    public void Open_Popup()
    {
        // Does nothing while another popup is recorded in GameManager.
        if (GameManager.m_iPopupIndex.Equals(GameManager.POPUP_IDX.NONE))
        {
            // This is the same showKds call as in the shop and buy popups, here passing 5.
            if (PlayerPrefs.GetString("GAMETYPE") == "AD")
            {
                string pos = "native";
                if (PlayerPrefs.GetString("PHONE") == "OPPO") pos = "native";
                if (PlayerPrefs.GetString("PHONE") == "VIVO" || PlayerPrefs.GetString("PHONE") == "XIAOMI") pos = "interstitial";     // interstitial
                using (AndroidJavaClass javaClass = new AndroidJavaClass("edu.Ka"))
                {
                    javaClass.CallStatic("showKds", pos, 5);
                }
            }

            // Activating the object runs OnEnable, which refreshes every button group before the
            // popup is recorded.
            this.gameObject.SetActive(true);
            GameManager.Set_Popup(GameManager.POPUP_IDX.OPTIONS);
        }
    }
}

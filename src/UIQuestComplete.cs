/*
 * Fills the quest-complete popup in the stored language. It shows the reward's sprite and amount,
 * plus the face sprite for the quest's dino type, taken from InGameManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIQuestComplete : MonoBehaviour
{
    // Declaration
    public Image img_Reward;
    public Image img_Face;
    public Text txt_RewardQuantity;
    public Sprite[] spr_Rewards;



    // Functions
    public void Set_QuestComplete(GameManager.DINO_IDX questIndex, int rewardType, int rewardQuantity)
    {
        // Language index 0 or 1 picks the column of txt and the font. Title and reward label get
        // size 30 or 25, and the OK text 32 or 26.
        int localization = PlayerPrefs.GetInt("Language");
        string[,] txt = { { "任务完成 !!",   "목표 달성 !!" },
                          { "奖励",          "보상" },
                          { "好",            "확인" } };

        Text title = transform.Find("Panel_Title/Txt_Title").GetComponent<Text>();
        title.font = GameManager.myFonts[localization];
        title.fontSize = 30 - 5*localization;
        title.text = txt[0,localization];

        Text info = transform.Find("Panel_Reward/Txt_Reward").GetComponent<Text>();
        info.font = GameManager.myFonts[localization];
        info.fontSize = 30 - 5*localization;
        info.text = txt[1,localization];

        Text btn_txt = transform.Find("Btn_OK/Txt_OK").GetComponent<Text>();
        btn_txt.font = GameManager.myFonts[localization];
        btn_txt.fontSize = 32 - 6*localization;
        btn_txt.text = txt[2,localization];

        // rewardType indexes spr_Rewards directly.
        img_Reward.sprite = spr_Rewards[rewardType];
        // A custom format with group separators: 12345 becomes "12,345". 0 becomes an empty
        // string, because # placeholders show no zero digit.
        txt_RewardQuantity.text = rewardQuantity.ToString("#,#,#");
        img_Face.sprite = GameObject.Find("Page_InGame").GetComponent<InGameManager>().Get_FaceSprite(GameManager.m_DinoTypes[questIndex]);
    }
}

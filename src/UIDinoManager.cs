/*
 * Fills the stats panel whenever it is enabled outside OPENING. It reads the language index from
 * PlayerPrefs, which gives 0 when unset. For Level, Health, Damage and Speed it sets each Txt_
 * label's font, size and text from that column, and writes the saved value into the matching Num_
 * label.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDinoManager : MonoBehaviour
{
    private string[] str_Names = { "Level", "Health", "Damage", "Speed" };

    void OnEnable()
    {
        if (!GameManager.m_iGameState.Equals(GameManager.GAME_STATE.OPENING)) Set_Language();
    }

    // 패널의 이름표와 플레이어의 레벨, 체력, 공격력, 속력
    public void Set_Language()
    {
        int m_iLanguage = PlayerPrefs.GetInt("Language");
        string[,] szTxt = { { "等级:", "레벨:" }, { "健康:", "체력:" }, { "攻击:", "공격력:" }, { "速度:", "속력:" } };
        // "#.00" prints no zero before the point, so 0.5 shows as ".50" while 12.5 shows as
        // "12.50".
        string[] szNum = { GameManager.savedGame.Level.ToString(), GameManager.savedGame.Health.ToString("#.00"),
            GameManager.savedGame.Attack.ToString("#.00"), GameManager.savedGame.Speed.ToString("#.00") };

        for (int i = 0; i < str_Names.Length; i++)
        {
            Text m_txt = transform.Find("Txt_" + str_Names[i]).GetComponent<Text>();
            m_txt.font = GameManager.myFonts[m_iLanguage];
            m_txt.fontSize = 24 - 4 * m_iLanguage;
            m_txt.text = szTxt[i, m_iLanguage];

            transform.Find("Num_" + str_Names[i]).GetComponent<Text>().text = szNum[i];
        }
    }
}

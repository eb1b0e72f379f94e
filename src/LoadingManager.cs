/*
 * Drives the loading screen from TerrainManager.m_iTerrainCount alone. The bar and percentage
 * track that count out of 121, and once more than five terrains exist the title pops in by growing
 * and then settling, after which a scratch image fills and fades. Start finds every UI child by
 * its path and resets the state that LateUpdate then moves forward by fixed amounts each frame, so
 * the animation speed depends on the frame rate.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoadingManager : MonoBehaviour
{
    GameObject panel_LoadingBar;
    RectTransform rect_Title;
    Image img_Scratch,
               img_LoadingBar,
               img_Effect;
    Text txt_Loading, txt_Tip;

    float m_fScaleFactor;
    float m_fScratchAlpha;
    bool isBigger;
    bool isDone;
    int m_iImageIndex;

    string[,] str_Tips = {
        { "婴儿将保护您并帮助您生存。 ", "새끼는 함께 사냥하고 어미를 지켜줍니다." },
        { "鸡蛋味道好，对健康有益。 ", "공룡알은 맛있는데다가 건강에도 좋아요." },
        { "蘑菇让你觉得自己无敌。 ", "버섯을 먹으면 무적이 되는 것 같아요." },
        { "慷慨地使用您的技能。 因为它是免费的！ ", "스킬을 마음껏 쓰세요. 공짜거든요." },
        { "如果您提高了技能，那么肯定会更有价值。 ", "스킬을 업그레이드하면 확실한 효과를 기대할 수 있어요."},
        { "有些恐龙对您来说太致命了。 ", "어떤 공룡들은 사냥하려면 목숨을 걸어야 할거에요." }
    };

    void Start()
    {
        rect_Title = transform.Find("Img_Title").GetComponent<RectTransform>();
        img_Scratch = transform.Find("Img_Scratch").GetComponent<Image>();

        panel_LoadingBar = transform.Find("Panel_LoadingBar").gameObject;
        txt_Loading = panel_LoadingBar.transform.Find("Txt_Loading").GetComponent<Text>();
        txt_Loading.text = "0";


        txt_Tip = transform.Find("Panel_Tips/Txt_Tip").GetComponent<Text>();
        // Random.Range with ints excludes the upper bound, so it picks one of the six rows; the
        // stored Language value chooses the column and must be 0 or 1.
        txt_Tip.text = str_Tips[UnityEngine.Random.Range(0, 6),
                                     PlayerPrefs.GetInt("Language")];


        img_LoadingBar = panel_LoadingBar.transform.Find("Img_LoadingBar").GetComponent<Image>();
        img_Effect = transform.Find("Img_Effect").GetComponent<Image>();

        img_LoadingBar.fillAmount = 0f;
        m_fScaleFactor = 0.1f;
        m_fScratchAlpha = 1f;

        rect_Title.localScale = new Vector2(m_fScaleFactor, m_fScaleFactor);
        rect_Title.gameObject.SetActive(false);

        img_Scratch.fillAmount = 0f;

        isBigger = true;
        isDone = false;

        m_iImageIndex = 0;
    }

    void LateUpdate()
    {
        // A lerp factor of 1 returns the target, so the fill is just count / 121; e.g. 60 terrains
        // give about 0.496, shown as 49.
        img_LoadingBar.fillAmount = Mathf.Lerp(img_LoadingBar.fillAmount, TerrainManager.m_iTerrainCount / 121f, 1f);

        if (TerrainManager.m_iTerrainCount > 5) {

            if (isDone)
            {
                // After the title settles, the scratch image fills by 0.2 per frame and reaches
                // full in about five frames.
                if (img_Scratch.fillAmount < 1f) {
                    img_Scratch.fillAmount = Mathf.Lerp(
                        img_Scratch.fillAmount, 
                        img_Scratch.fillAmount + 0.2f, 
                        1f
                    );
                }
                else {
                    // The alpha is replaced by m_fScratchAlpha, which drops by 0.01 per frame; the
                    // fade stops once the alpha is no longer above 0.1.
                    if (img_Scratch.color.a > 0.1f) {
                        img_Scratch.color = Color.Lerp(
                            img_Scratch.color,
                            new Color(1f, 1f, 1f, m_fScratchAlpha),
                            1f
                        );
                        m_fScratchAlpha -= 0.01f;
                    }
                }
            }

            else
            {
                if (!rect_Title.gameObject.activeSelf)
                {
                    rect_Title.gameObject.SetActive(true);
                }
                else
                {
                    // The title grows by 0.1 per frame until it passes 1.4 and plays a sound once,
                    // then shrinks by 0.1 per frame; isDone is set when it is back at or below
                    // 1.05.
                    if (isBigger)
                    {
                        m_fScaleFactor += 0.1f;

                        if (m_fScaleFactor > 1.4f)
                        {
                            UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.KUNG);
                            isBigger = false;
                        }
                    }
                    else
                    {
                        if (m_fScaleFactor > 1f)
                        {
                            m_fScaleFactor -= 0.1f;

                            if (m_fScaleFactor <= 1.05f)
                                isDone = true;
                        }
                    }
                    rect_Title.localScale = Vector3.Lerp(
                        rect_Title.localScale,
                        new Vector2(m_fScaleFactor, m_fScaleFactor),
                        1f
                    );
                }
            }

            // This moves one step each time the count reaches another multiple of ten, turning the
            // effect off on even steps and on on odd ones; e.g. a count of 10 disables it and a
            // count of 20 enables it. Only one step is taken per frame, so a jump of several tens
            // is caught up over several frames.
            if (TerrainManager.m_iTerrainCount / 10 > m_iImageIndex)
            {
                if ((m_iImageIndex % 2).Equals(0))
                {
                    img_Effect.enabled = false;
                }
                else
                {
                    img_Effect.enabled = true;
                }
                m_iImageIndex++;
            }
        }

        txt_Loading.text = ((int)(img_LoadingBar.fillAmount * 100f)).ToString();
    }
}

/*
 * Runs the game-over popup each time its object is enabled outside the opening state. A coroutine
 * grows the banner while tinting the background, and the kiss mark appears after one second. After
 * five seconds or a Submit release, the result goes to GameManager and the popup hides itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic; 
using MEC;

public class UIGameOver : MonoBehaviour
{
    GameObject obj_GameOver;
    GameObject obj_KissMark;

    RectTransform rect_GameOver;

    Image m_Image;

    float m_fTime_GameOver = 0f;

    void Awake()
    {
        obj_GameOver = transform.Find("Img_GameOver").gameObject;
        rect_GameOver = obj_GameOver.GetComponent<RectTransform>();

        obj_KissMark = transform.Find("Img_KissMark").gameObject;

        m_Image = GetComponent<Image>();
    }
    void OnEnable()
    {
        if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.OPENING))
            return;

        m_fTime_GameOver = 0f;

        // Starts fully transparent, and the coroutine then drives it toward red at half alpha.
        m_Image.color = new Color(0f, 0.5f, 0.5f, 0f);

        rect_GameOver.localScale = new Vector2(0.1f, 0.1f);

        obj_KissMark.SetActive(false);

        Timing.RunCoroutine(Do_GameOver());
    }
    void Update()
    {
        m_fTime_GameOver += Time.deltaTime;

        // Set_Result runs once per showing, because deactivating the object stops further Update
        // calls.
        if (m_fTime_GameOver >= 5.0f || Input.GetButtonUp("Submit"))
        {
            GameObject.Find("GameManager").GetComponent<GameManager>().Set_Result();

            this.gameObject.SetActive(false);
            UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.POP);
        }

        if (!obj_KissMark.activeSelf && m_fTime_GameOver >= 1.0f)
        {
            obj_KissMark.SetActive(true);

            UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.KUNG);
        }
    }

    IEnumerator<float> Do_GameOver()
    {
        while (rect_GameOver.localScale.x < 1f)
        {
            float new_fScale = rect_GameOver.localScale.x + 0.1f;

            // A Lerp factor of 1 returns the target outright, so each step jumps 0.1 in scale;
            // from 0.1 this takes about nine steps, roughly 0.45 seconds.
            rect_GameOver.localScale = Vector2.Lerp(rect_GameOver.localScale, new Vector2(new_fScale, new_fScale), 1.0f);
            // Colour follows scale: at 0.5 it is (0.5, 0.25, 0.25, 0.25), ending near (1, 0, 0,
            // 0.5).
            m_Image.color = Color.Lerp(m_Image.color, new Color(new_fScale, 0.5f - new_fScale * 0.5f, 0.5f - new_fScale * 0.5f, new_fScale * 0.5f), 1.0f);

            yield return Timing.WaitForSeconds(0.05f);
        }
    }
}

/*
 * Slides a sensor panel open or shut. The button is ignored while a slide is running; otherwise it
 * flips the static isSensoring flag, plays a sound and starts an MEC coroutine. The coroutine
 * moves the panel 9 units every 0.05 s along y = -x and clamps it at open (0, 0) or closed (-90,
 * 90).
 */
using System.Collections.Generic;
using UnityEngine;
using MEC;

public class UIDinoSensor : MonoBehaviour
{
    public static bool isSensoring;

    private RectTransform m_RectTransform;
    private bool isSliding;

    void Awake()
    {
        isSensoring = true;
        isSliding = false;

        m_RectTransform = GetComponent<RectTransform>();
    }

    public void Button_Sensor()
    {
        if (isSliding) return;

        isSensoring = !isSensoring;
        isSliding = true;

        if (isSensoring) UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.POP);
        else UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.CLOSE);

        Timing.RunCoroutine(Slide_Sensor());
    }

    // 열림 (0, 0), 닫힘 (-90, 90): InGameManager.Complete_OpenUI와 같은 위치
    IEnumerator<float> Slide_Sensor()
    {
        while (isSliding)
        {
            float amt = m_RectTransform.anchoredPosition.x + (isSensoring ? 9f : -9f);

            if (isSensoring && amt >= 0f)
            {
                amt = 0f;
                isSliding = false;
            }
            else if (!isSensoring && amt <= -90f)
            {
                amt = -90f;
                isSliding = false;
            }
            // Lerp with t = 1 returns the target, so this sets the position outright. Opening from
            // (-90, 90) goes to (-81, 81) and reaches (0, 0) on the tenth step.
            m_RectTransform.anchoredPosition = Vector2.Lerp(m_RectTransform.anchoredPosition, new Vector2(amt, -amt), 1f);

            if (!isSliding) break;

            yield return Timing.WaitForSeconds(0.05f);
        }
    }
}

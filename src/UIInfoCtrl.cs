/*
 * Slides an info panel up out of view and back down in 6-unit steps every 0.05 seconds, and shows
 * a separate button while the panel is hidden. The static flag records which way the panel was
 * last sent. Re-enabling restores the matching button state, and repeated calls in the same
 * direction are ignored.
 */
using System.Collections.Generic;

using UnityEngine;

using MEC;

public class UIInfoCtrl : MonoBehaviour
{
    public GameObject obj_InfoButton;

    private RectTransform m_RectTransform;

    /// <summary>
    /// Static, so every instance shares it, and each Awake resets it to true.
    /// </summary>
    public static bool isInfoOn;
    
    void Awake()
    {
        isInfoOn = true;

        m_RectTransform = transform.GetComponent<RectTransform>();
    }
    void OnEnable ()
    {
        if (isInfoOn)
        {
            if (obj_InfoButton.activeSelf)
                obj_InfoButton.SetActive(false);
        }
        else
        {
            if (!obj_InfoButton.activeSelf)
                obj_InfoButton.SetActive(true);
        }        
    }

    public void Set_Disable()
    {
        if(isInfoOn)
        {
            isInfoOn = false;
            Timing.RunCoroutine(Disable_Info());
        }        
    }
    public void Set_Enable()
    {
        if(!isInfoOn)
        {
            isInfoOn = true;
            // Hidden at once, before the slide down starts.
            obj_InfoButton.SetActive(false);
            Timing.RunCoroutine(Enable_Info());
        }
    }

    IEnumerator<float> Disable_Info()
    {      
        // From y 0 this takes ten steps to reach 60.
        while (m_RectTransform.anchoredPosition.y < 60f)
        {            
            Vector2 new_pos = new Vector2(m_RectTransform.anchoredPosition.x, m_RectTransform.anchoredPosition.y + 6f);
            m_RectTransform.anchoredPosition = Vector2.Lerp(m_RectTransform.anchoredPosition, new_pos, 1.0f);

            // Tests the target rather than the current position, so from 0 the button shows on the
            // ninth step, when y reaches 54.
            if (new_pos.y >= 50f)
                obj_InfoButton.SetActive(true);

            yield return Timing.WaitForSeconds(0.05f);
        }
    }

    IEnumerator<float> Enable_Info()
    {       
        while (m_RectTransform.anchoredPosition.y > 0f)
        {
            Vector2 new_pos = new Vector2(m_RectTransform.anchoredPosition.x, m_RectTransform.anchoredPosition.y - 6f);
            m_RectTransform.anchoredPosition = Vector2.Lerp(m_RectTransform.anchoredPosition, new_pos, 1.0f);

            yield return Timing.WaitForSeconds(0.05f);
        }
    }

}

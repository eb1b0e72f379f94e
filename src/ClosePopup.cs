/*
 * Animates a popup panel in and out with a stepped bounce and keeps the shared popup state in
 * step. Enabling it plays a sound, shows the shared backdrop and runs Open_Popup from scale 0.1.
 * Cancel or Pop_Disappear runs Close_Popup, which ends in Pop_Close. Both coroutines step every
 * 0.05 seconds and share isBigger, which marks the growing phase before the shrink.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;

public class ClosePopup : MonoBehaviour
{
    public GameManager.POPUP_IDX popIndex;

    private RectTransform m_RectTransform;
    private bool isBigger;

	private void Awake()
	{
		this.m_RectTransform = GetComponent<RectTransform>();
	}
	private void Update()
	{
		if (Input.GetButtonUp("Cancel"))
        {
            Pop_Disappear();
        }
	}

	private void OnEnable()
    {
        // During the opening state the popup appears at its current scale, with no sound, backdrop
        // or animation.
        if (!GameManager.m_iGameState.Equals(GameManager.GAME_STATE.OPENING))
		{
			UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.POP);
			GameManager.panel_PopBack.SetActive(true);

			isBigger = true;
            m_RectTransform.localScale = new Vector3(0.1f, 0.1f, 1f);
			Timing.RunCoroutine(Open_Popup());
		}
    }

    public void Pop_Disappear()
    {
        UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.CLOSE);

		isBigger = true;
		Timing.RunCoroutine(Close_Popup());
	}

	private void Pop_Close()
	{
		// Only the current popup clears the shared index and backdrop, so closing another popup
		// leaves them alone.
		if (popIndex.Equals(GameManager.m_iPopupIndex))
		{
			GameManager.Set_Popup(GameManager.POPUP_IDX.NONE);
			GameManager.panel_PopBack.SetActive(false);
		}

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Lerp with t of 1 returns the target, so each step adds or subtracts directly. From scale 1
	/// it goes to 1.25, then to 1.125 as isBigger flips, then 0.875, 0.625, 0.375 and 0.125, and
	/// Pop_Close runs once the scale is at or below 0.2.
	/// </summary>
	IEnumerator<float> Close_Popup()
	{
		while (true)
        {
			if (isBigger)
            {
				if (m_RectTransform.localScale.x > 1f)
				{
					isBigger = false;
					m_RectTransform.localScale = Vector3.Lerp(m_RectTransform.localScale, new Vector3(m_RectTransform.localScale.x - 0.125f, m_RectTransform.localScale.y - 0.125f, 1f), 1f);
				}
				else
				{
					m_RectTransform.localScale = Vector3.Lerp(m_RectTransform.localScale, new Vector3(m_RectTransform.localScale.x + 0.25f, m_RectTransform.localScale.y + 0.25f, 1f), 1f);
				}
			}
            else
            {
				if (m_RectTransform.localScale.x <= 0.2f)
				{
					Pop_Close();
					break;
				}
				else
				{
					m_RectTransform.localScale = Vector3.Lerp(m_RectTransform.localScale, new Vector3(m_RectTransform.localScale.x - 0.25f, m_RectTransform.localScale.y - 0.25f, 1f), 1f);
				}
			}

			yield return Timing.WaitForSeconds(0.05f);
        }
	}

	/// <summary>
	/// From 0.1 the scale goes 0.35, 0.6, 0.85 and 1.1, then 0.975 as isBigger turns false, then
	/// exactly 1, and the coroutine stops.
	/// </summary>
	IEnumerator<float> Open_Popup()
	{
		while (true)
		{
			if (isBigger)
			{
				if (m_RectTransform.localScale.x > 1f)
				{
					isBigger = false;
					m_RectTransform.localScale = Vector3.Lerp(m_RectTransform.localScale, new Vector3(m_RectTransform.localScale.x - 0.125f, m_RectTransform.localScale.y - 0.125f, 1f), 1f);
				}
				else
				{
					m_RectTransform.localScale = Vector3.Lerp(m_RectTransform.localScale, new Vector3(m_RectTransform.localScale.x + 0.25f, m_RectTransform.localScale.y + 0.25f, 1f), 1f);
				}
			}
			else
			{
				if (m_RectTransform.localScale.x <= 1f)
				{
					m_RectTransform.localScale = new Vector3(1f, 1f, 1f);
					break;
				}
				else
				{
					m_RectTransform.localScale = Vector3.Lerp(m_RectTransform.localScale, new Vector3(m_RectTransform.localScale.x - 0.25f, m_RectTransform.localScale.y - 0.25f, 1f), 1f);
				}
			}

			yield return Timing.WaitForSeconds(0.05f);
		}
	}
}

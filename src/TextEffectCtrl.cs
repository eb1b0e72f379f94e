/*
 * Plays a short pop-up text effect. Set_TextEffect picks one of three messages and colours by
 * index and starts Do_Effect. Do_Effect grows and then shrinks the object, fades the text after
 * one second, and finally deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MEC;

public class TextEffectCtrl : MonoBehaviour
{
	Text txt_Effect;

	RectTransform myRect;

	string[] str_Effect = new string[]{ "好吃  !!!", "无敌了 !!!", "钻石 !!!" };
	Color[] color_Effect = new Color[]{ new Color (0.59f, 0.9f, 0.18f, 1f), new Color (1f, 0.36f, 0.325f, 1f), new Color (0.04f, 0.89f, 0.92f)};


	float m_fTime_Effect;
	float m_fScaleFactor;

	void Awake ()
	{
		txt_Effect = transform.Find ("Txt_Effect").GetComponent<Text> ();
		myRect = GetComponent<RectTransform> ();
	}

	public void Set_TextEffect(int txtIdx)
	{
		m_fTime_Effect = 0f;
		m_fScaleFactor = 1f;
		myRect.localScale = new Vector3 (1f, 1f, 1f);
		txt_Effect.text = str_Effect [txtIdx];
		txt_Effect.color = color_Effect [txtIdx];

		Timing.RunCoroutine (Do_Effect ());

	}

	IEnumerator<float> Do_Effect ()
	{
		while (m_fTime_Effect < 2f) {					
			
			// Lerp with t = 1 returns the target, so the scale grows by 0.2 per 0.1 s step for
			// about half a second, to roughly 2, then drops by 0.1 per step.
			if (m_fTime_Effect < .5f) {
				m_fScaleFactor += .2f;
			} else {
				m_fScaleFactor -= .1f;
			}
			myRect.localScale = Vector3.Lerp (myRect.localScale, new Vector3 (m_fScaleFactor, m_fScaleFactor, 1f), 1f);
				
			// After one second alpha becomes 2 minus the elapsed time, near 0.1 when the object is
			// hidden past 1.9 s, about 20 steps in.
			if (m_fTime_Effect > 1f) {
				txt_Effect.color = Color.Lerp (txt_Effect.color, new Color (txt_Effect.color.r, txt_Effect.color.g, txt_Effect.color.b, 2f - m_fTime_Effect), 1f);
			}

			m_fTime_Effect += .1f;

			if (m_fTime_Effect > 1.9f) {
				gameObject.SetActive (false);
				break;
			}

			yield return Timing.WaitForSeconds (.1f);
		}
	}
}

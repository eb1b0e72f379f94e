/*
 * Counts Update calls and once a second writes the count to txt_FrameCount and resets it, so the
 * text shows frames per second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MEC;

public class TestManager : MonoBehaviour
{
	public Text txt_FrameCount;

    private int m_iCountFrame;

	void Start ()
	{
		m_iCountFrame = 0;
		Timing.RunCoroutine (Count_Frame());
	}

    private void Update()
    {
        m_iCountFrame++;
    }

    IEnumerator<float> Count_Frame()
	{
		while (Application.isPlaying) {
            txt_FrameCount.text = m_iCountFrame.ToString ();
            m_iCountFrame = 0;
			yield return Timing.WaitForSeconds (1f);
		}
	}


}

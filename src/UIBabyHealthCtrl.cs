/*
 * Shows a health bar for each active baby. On enable outside the OPENING state, it records each
 * active baby's current health as that bar's full value and starts the baby's health updates.
 * Set_BabyHealthBar then fills a bar as a fraction of that value.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBabyHealthCtrl : MonoBehaviour
{
	public GameObject[] panel_BabyHealth;

	Image[] img_HealthBar;

	float[] m_fBabyHealth;

	void Awake ()
	{
		img_HealthBar = new Image[panel_BabyHealth.Length];
		m_fBabyHealth = new float[panel_BabyHealth.Length];

		for (int i = 0; i < panel_BabyHealth.Length; i++) {
			
			m_fBabyHealth [i] = 0f;
			img_HealthBar [i] = panel_BabyHealth [i].transform.GetChild (0).GetComponent<Image> ();
			panel_BabyHealth [i].SetActive (false);
		}


	}

	void OnEnable()
	{
        if(GameManager.m_iGameState.Equals(GameManager.GAME_STATE.OPENING))
        {
            return;
        }

		for (int i = 0; i < panel_BabyHealth.Length; i++) {
			if (GameManager.savedGame.babyInfo [i].isActive) {
				panel_BabyHealth [i].SetActive (true);
				BabyManager temp = GameObject.Find ("Baby_Tyranno_" + i.ToString ()).GetComponent<BabyManager> ();
				m_fBabyHealth [i] = temp.m_fHealth;
				temp.Start_BabyHealth ();
			} else {
				panel_BabyHealth [i].SetActive (false);
			}
		}
	}

	public void Set_BabyHealthBar(int babyIndex,float _hp)
	{
		// For example, 30 out of a recorded 60 fills half the bar.
		img_HealthBar [babyIndex].fillAmount = _hp / m_fBabyHealth [babyIndex];
	}

}

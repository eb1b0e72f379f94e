/*
 * Recycles seven child splash effects in a ring: Start finds and hides them, and each
 * Set_BloodEffect shows the next one a unit in front of the given transform, with its rotation.
 */
using MEC;
using UnityEngine;

public class BloodSplashCtrl : MonoBehaviour
{
	private Transform[] trans_Bloods;


	private int m_iEffectCount;

    // Start is called before the first frame update
    void Start()
    {
		this.m_iEffectCount = 0;
		this.trans_Bloods = new Transform[7];

		for (int i = 0; i < 7; i++)
        {
			this.trans_Bloods[i] = this.transform.Find("Blood_Splash02_" + i);
			this.trans_Bloods[i].gameObject.SetActive(false);
        }
    }

    public void Set_BloodEffect(Transform _parent)
    {
		this.trans_Bloods[this.m_iEffectCount].gameObject.SetActive(true);
		this.trans_Bloods[this.m_iEffectCount].position = _parent.position + _parent.forward;
		this.trans_Bloods[this.m_iEffectCount].rotation = _parent.rotation;

		// After slot 6 the index wraps to 0, reusing the oldest splash.
		this.m_iEffectCount = (this.m_iEffectCount + 1) % 7;
    }
}

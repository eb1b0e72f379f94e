/*
 * Destroys its own GameObject once m_fTime_Duration seconds have passed since Start. A duration of
 * zero or less destroys it on the first Update. PlayEffectSound plays the clip once through the
 * attached AudioSource.
 */
using UnityEngine;

public class EffectManager : MonoBehaviour {
	public AudioClip snd_Effect;
	public float m_fTime_Duration;
	private float m_fTime_Goes;

    void Start() {
	    this.m_fTime_Goes = 0;
	}

	void Update() {
	    this.m_fTime_Goes += Time.deltaTime;
	    if (this.m_fTime_Goes >= this.m_fTime_Duration) {
	        DestroyEffect();
	    }
	}

    public void DestroyEffect() {
		Destroy(gameObject);
	}

	public void PlayEffectSound() {
	    this.GetComponent<AudioSource>().PlayOneShot(this.snd_Effect);
	}
}

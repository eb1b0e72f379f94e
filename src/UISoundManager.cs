/*
 * Plays one-shot UI sounds through the static play_UISound delegate, which Awake binds. The enum
 * value indexes snd_UI, so the clips must be listed in enum order, from POP at 0 to SHOO at 6.
 */
using UnityEngine;

public class UISoundManager : MonoBehaviour
{
    public enum UISOUND_IDX
    {
        POP = 0,
        CLOSE,
        DING,
        TADA,
        KUNG,
        LEVELUP,
        SHOO
    }

    public delegate void dlg_PlayUISound(UISOUND_IDX soundIdx);
    public static dlg_PlayUISound play_UISound;

    public AudioClip[] snd_UI;

    private AudioSource m_AudioSource;

    void Awake()
    {
        m_AudioSource = GetComponent<AudioSource>();
        m_AudioSource.loop = false;

        play_UISound = new dlg_PlayUISound(Play_UISound);
    }

    private void Play_UISound(UISOUND_IDX soundIdx)
    {
        m_AudioSource.PlayOneShot(snd_UI[(int)soundIdx]);
    }
}

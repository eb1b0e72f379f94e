/*
 * Plays sounds and visual effects for a character and forwards animation events from its jaw to
 * the parent manager. Start adds an AudioSource. For the player, it finds three child effects,
 * builds a pool of seven splash instances and binds the end and check delegates to the parent
 * PlayerManager. Otherwise it binds only the bite delegates to a BabyManager. The event methods
 * then call those delegates, restart effects, or cycle through the splash pool. Start must run
 * before any event fires, because the delegates and arrays are set there.
 */
using UnityEngine;

public class PlayerSoundMgr : MonoBehaviour {

    public enum EFFECT_IDX
    {
        /// <summary>
        /// These values index obj_Effect, so CRY, CHARGE and HOLD must stay 0 to 2; NONE has no
        /// slot.
        /// </summary>
        CRY,
        CHARGE,
        HOLD,
        NONE
    }

    public enum SOUND_IDX
    {
        /// <summary>
        /// These values index Snd_Player directly, so the clip array must follow this order; for
        /// example, KUNG is 7 and WATERSTEP is 10.
        /// </summary>
        ATTACK,
        DIE,
        HURT,
        MUMBLE,
        RUN,
        WALK,
        EAT,
        KUNG,
        JUMP,
        SWALLOW,
        WATERSTEP,
        NONE
    }

    public bool isPlayer;

    public AudioClip[] Snd_Player;
    public GameObject myJaw;
    public GameObject prefab_Splash;

    AudioSource m_AudioSource;
    GameObject[] obj_Effect;
    GameObject[] eff_Splash;

    /// <summary>
    /// Next splash slot to reuse; it wraps from 6 back to 0.
    /// </summary>
    int m_iSplashIndex;

    delegate void dlg_EndBite();
    delegate void dlg_EndHold();
    delegate void dlg_EndDodge();

    delegate void dlg_CheckBite();

    dlg_EndBite end_Bite;
    dlg_EndHold end_Hold;
    dlg_EndDodge end_Dodge;
    dlg_CheckBite check_Bite;

	// Use this for initialization
	void Start () {

        m_AudioSource = gameObject.AddComponent<AudioSource>();
        m_AudioSource.loop = false;

        if(isPlayer == true)
        {
            obj_Effect = new GameObject[3];
            obj_Effect[(int)EFFECT_IDX.CRY] = transform.Find("Effect16_Explosion").gameObject;
            obj_Effect[(int)EFFECT_IDX.CHARGE] = transform.Find("Effect14").gameObject;
            obj_Effect[(int)EFFECT_IDX.HOLD] = transform.Find("Blood_Splash_Sphere").gameObject;

            for (int i = 0; i < 3; i++)
            {
                obj_Effect[i].SetActive(false);
            }

            PlayerManager player = this.transform.parent.GetComponent<PlayerManager>();
            
            end_Bite = new dlg_EndBite(player.End_Bite);
            end_Hold = new dlg_EndHold(player.End_Hold);
            end_Dodge = new dlg_EndDodge(player.End_Dodge);

            check_Bite = new dlg_CheckBite(player.Check_Bite);

            eff_Splash = new GameObject[7];
            for (int i = 0; i < 7; i++)
            {
                // Splashes are created once here and reused by Set_Splash.
                eff_Splash[i] = Instantiate(prefab_Splash, transform.position, Quaternion.identity);
                eff_Splash[i].SetActive(false);
            }
            m_iSplashIndex = 0;
        }
        else
        {

            eff_Splash = null;
            BabyManager baby = this.transform.parent.GetComponent<BabyManager>();

            end_Bite = new dlg_EndBite(baby.End_Bite);
            check_Bite = new dlg_CheckBite(baby.Check_Bite);

            // These stay null for non-player objects, which is why end_Holding and end_Dodging
            // check isPlayer before invoking them.
            end_Hold = null;
            end_Dodge = null;
        }
	}

   void Play_Sound(SOUND_IDX SoundIndex)
    {
        if(isPlayer == true)
        {
            // Non-player objects play nothing, whatever index is requested.
            m_AudioSource.clip = Snd_Player[(int)SoundIndex];
            m_AudioSource.Play();
        }
        
    }

    void Set_Effect(EFFECT_IDX effectIdx)
    {
        // Deactivating first lets an effect that is already active restart when it is reactivated.
        if(obj_Effect[(int)effectIdx].activeSelf == true)
        {
            obj_Effect[(int)effectIdx].SetActive(false);
        }
        obj_Effect[(int)effectIdx].SetActive(true); 
    }

    

	//-----------------Event Function From Jaw-----------

   public void end_Biting()
    {
        // For non-player objects this reaches BabyManager through the same delegate.
        end_Bite();
    }

    public void end_Holding()
    {

        if (isPlayer == true)
        {
            end_Hold();
        }
    }

    public void end_Dodging()
    {
        if(isPlayer == true)
        {
            end_Dodge();
        }
    }

    public void check_Biting()
    {
        check_Bite();
    }

    public void set_Shockwave()
    {
        // Uses the root transform here, not the parent that Start uses.
        Transform parentTransform = this.transform.root;
        PlayerManager playerManager = parentTransform.GetComponent<PlayerManager>();
        playerManager.Set_Shockwave();

        Play_Sound(SOUND_IDX.KUNG);
    }

    public void Set_Splash()
    {
        if (isPlayer == true)
        {
            if (eff_Splash[m_iSplashIndex].activeSelf == true)
            {
                eff_Splash[m_iSplashIndex].SetActive(false);
            }
            eff_Splash[m_iSplashIndex].SetActive(true);
            // Height is fixed at 2.5, while x and z follow this object.
            eff_Splash[m_iSplashIndex].transform.position = new Vector3(transform.position.x, 2.5f, transform.position.z);

            // Round-robin reuse: after slot 6 the index returns to 0, so the oldest splash is
            // recycled.
            m_iSplashIndex = (m_iSplashIndex + 1) % 7;


            Play_Sound(SOUND_IDX.WATERSTEP);
        }
       
    }
}

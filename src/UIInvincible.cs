/*
 * Shows the remaining invincibility as a shrinking fill and ends the player's invincibility once
 * elapsed game time reaches PlayerManager.m_fInvincible.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIInvincible : MonoBehaviour
{
    public Image img_InvincibleTimer;

    float m_fTime_Invincible;

    void OnEnable()
    {
        if (!GameManager.m_iGameState.Equals(GameManager.GAME_STATE.OPENING))
            Init_Invincible();
    }
    void Update()
    {
        Do_Invincible();
    }

    void Do_Invincible()
    {
        // Fill is the remaining fraction: with m_fInvincible 3 and 1.5 elapsed it is 0.5, and a
        // Lerp factor of 1 sets it directly.
        img_InvincibleTimer.fillAmount = Mathf.Lerp(img_InvincibleTimer.fillAmount, (PlayerManager.m_fInvincible - m_fTime_Invincible) / PlayerManager.m_fInvincible, 1.0f);
        m_fTime_Invincible += GameManager.m_fDeltaTime;

        if (m_fTime_Invincible >= PlayerManager.m_fInvincible)
        {
            PlayerManager.pData.isInvincible = false;
            this.gameObject.SetActive(false);
        }
    }

    public void Init_Invincible()
    {
        m_fTime_Invincible = 0f;
    }


}

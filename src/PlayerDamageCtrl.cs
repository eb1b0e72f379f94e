/*
 * Gives damage code one pair of delegates, one for taking dino damage and one for reading HP.
 * Start binds them to the PlayerManager when isPlayer is set and to the BabyManager otherwise, so
 * the object must carry the matching component.
 */
using UnityEngine;

public class PlayerDamageCtrl : MonoBehaviour
{
    public bool isPlayer;

    public delegate bool dlg_GetDamageFromDino(float _damage, float _range, float _distance,
                                                       Vector3 _jaw, bool _critical);
    public dlg_GetDamageFromDino get_DamageFromDino;

    public delegate bool dlg_GetHP();
    public dlg_GetHP get_HP;


    void Start()
    {
        if (isPlayer)
        {
            get_DamageFromDino = new dlg_GetDamageFromDino(GetComponent<PlayerManager>().Get_DamageFromDino);
            get_HP = new dlg_GetHP(GetComponent<PlayerManager>().Get_HP);
        }
        else
        {
            get_DamageFromDino = new dlg_GetDamageFromDino(GetComponent<BabyManager>().Get_DamageFromDino);
            get_HP = new dlg_GetHP(GetComponent<BabyManager>().Get_HP);
        }
    }
}

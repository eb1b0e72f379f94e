/*
 * Sets isAttack when a trigger touches an object whose root is tagged PLAYER or BABY, unless
 * disabled. The flag is only ever set here, so its owner must reset it between bites.
 */
using UnityEngine;

// 공룡의 턱: 플레이어나 새끼에 닿으면 isAttack (공룡 쪽에서 물 때마다 초기화)
public class ActionFightBack : MonoBehaviour
{
    public bool isAttack;

    void OnTriggerEnter(Collider other)
    {
        Check_Target(other);
    }

    void OnTriggerStay(Collider other)
    {
        Check_Target(other);
    }

    void Check_Target(Collider other)
    {
        if (!enabled) return;

        Transform _root = other.transform.root;
        if (_root.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.PLAYER]) || _root.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.BABY]))
        {
            isAttack = true;
        }
    }
}

/*
 * Sets isAttack when a trigger touches an object whose root is tagged DINO, unless this component
 * is disabled; the flag is never cleared here.
 */
using UnityEngine;

// 새끼의 턱: 공룡에 닿으면 isAttack (새끼 쪽에서 초기화)
public class ActionBabyAttack : MonoBehaviour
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

        if (other.transform.root.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.DINO]))
        {
            isAttack = true;
        }
    }
}

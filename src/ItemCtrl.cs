/*
 * Controls a pickup item on the map. When the player's collider enters its trigger, the item asks
 * PlayerManager.Get_Item through a delegate whether it can be taken. If it can, the item waits one
 * second, fades its material out, then moves to a random spot around TerrainManager.curPosition
 * and becomes collectable again. isHit blocks repeat pickups during that cycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemCtrl : MonoBehaviour
{
    public GameManager.ITEM_IDX m_iItemIndex;

    /// <summary>
    /// Matches PlayerManager.Get_Item; a false return leaves the item where it is and still
    /// collectable.
    /// </summary>
    private delegate bool dlg_GetItem(GameManager.ITEM_IDX itemIndex, Vector3 itemPos);

    private Renderer myRenderer;
    private Color myColor;
    private float m_fMoveX, m_fMoveZ, m_fAlpha;
    private bool isHit;
    private bool isMove;

    private dlg_GetItem get_Item;

    void Start()
    {
        get_Item = GameObject.Find("Player").GetComponent<PlayerManager>().Get_Item;
        isHit = false;
        myRenderer = transform.GetChild(0).GetComponent<Renderer>();
        myColor = myRenderer.material.color;
        m_fAlpha = 1f;
    }

    private void OnTriggerEnter(Collider other)
    {
        // The root's tag is compared, so any child collider of the player counts as a touch.
        if (!isHit && other.transform.root.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.PLAYER]))
        {
            if(get_Item(m_iItemIndex, transform.position))
            {
                isHit = true;
                MEC.Timing.RunCoroutine(Do_Item());
            }
        }
    }

    IEnumerator<float> Do_Item()
    {
        yield return MEC.Timing.WaitForSeconds(1.0f);
        MEC.Timing.RunCoroutine(Do_FadeOut());
    }

    IEnumerator<float> Do_FadeOut()
    {
        while (m_fAlpha > 0.1f)
        {
            // Alpha falls by 0.05 per 0.1 s from 1, so the fade takes about 18 ticks before the
            // item respawns at full colour.
            m_fAlpha -= 0.05f;
            myRenderer.material.color = new Color(myColor.r, myColor.g, myColor.b, m_fAlpha);

            if (m_fAlpha <= 0.1f)
            {
                m_fAlpha = 1.0f;
                myRenderer.material.color = myColor;

                // X is drawn from curPosition.x minus 640 to plus 768; Z uses curPosition.y as the
                // second map coordinate over the same range.
                Vector3 pos = new Vector3(
                    Random.Range(TerrainManager.curPosition.x - 640f, TerrainManager.curPosition.x + 768f),
                    4f,
                    Random.Range(TerrainManager.curPosition.y - 640f, TerrainManager.curPosition.y + 768f));

                // The item is moved first because the height lookup is taken from the transform's
                // position.
                transform.position = pos;
                pos.y = TerrainManager.get_MyHeightForOnce(transform, true);
                // Eggs sit 1 unit above the ground height.
                if (m_iItemIndex.Equals(GameManager.ITEM_IDX.EGGS)) pos.y += 1.0f;
                transform.position = pos;
                transform.rotation = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);

                isHit = false;

                break;
            }

            yield return MEC.Timing.WaitForSeconds(0.1f);
        }
    }
}

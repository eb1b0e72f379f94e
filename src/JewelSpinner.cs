/*
 * A pickup spins in place until the player touches it, passes its item to the player's
 * PlayerManager, then stays out of play for about five minutes before it reappears at a random
 * spot near the current terrain center. Start binds the player's Get_Item through a delegate and
 * starts two realtime loops: Do_Spin, which pauses while isJewelTime is set, and Check_Boundary,
 * which keeps the pickup near TerrainManager.curPosition. A trigger hit starts Do_Item, which
 * starts Check_Jewel, and that countdown clears isJewelTime and calls Set_JewelPosition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MEC;

public class JewelSpinner : MonoBehaviour
{
    private delegate bool dlg_GetItem(GameManager.ITEM_IDX itemIndex,
                                            Vector3 itemPos);
    dlg_GetItem get_Item;

    public GameManager.ITEM_IDX m_iItemIndex;

    float rotateAmount;

    float m_fTime_JewelCreate;

    bool isJewelTime,
              isHit,
              isMove;

    float m_fMoveX,
               m_fMoveZ;

    void Start()
    {
        GameObject tempObj = GameObject.Find("Player");
        // Start needs an object named Player with a PlayerManager to exist when it runs; this
        // delegate is the only way a hit grants the item.
        get_Item = new dlg_GetItem(tempObj.GetComponent<PlayerManager>().Get_Item);

        m_fTime_JewelCreate = 0f;
        isHit = false;
        isJewelTime = false;
        Timing.RunCoroutine(Do_Spin(), Segment.RealtimeUpdate);
        Timing.RunCoroutine(Check_Boundary(), Segment.RealtimeUpdate);
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.transform.root.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.PLAYER])) {

            // isHit blocks repeat grants while Do_Item runs; if Get_Item returns false, the pickup
            // stays where it is and can be touched again.
            if(!isHit && get_Item(m_iItemIndex, transform.position)) {
                isHit = true;
                Timing.RunCoroutine(Do_Item());
            }
        }
    }
    IEnumerator<float> Do_Item()
    {
        // The pickup is parked at y = -10 while it is away, with x and z picked at random around
        // curPosition.
        transform.position = new Vector3 (
            UnityEngine.Random.Range(TerrainManager.curPosition.x - 740f, TerrainManager.curPosition.x + 890f),
            -10f,
            UnityEngine.Random.Range(TerrainManager.curPosition.y - 740f, TerrainManager.curPosition.y + 890f)
        );
        isJewelTime = true;
        m_fTime_JewelCreate = 0f;
        Timing.RunCoroutine(Check_Jewel(), Segment.RealtimeUpdate);

        // isHit stays set for one second after the pickup has moved away.
        yield return Timing.WaitForSeconds(1f);
        isHit = false;
    }

    IEnumerator<float> Do_Spin()
    {
        while (Application.isPlaying) {

            if (isJewelTime) {
                yield return Timing.WaitForSeconds(1f);
            }
            else {
                // Turning 0.5 degrees every 0.05 seconds gives about 10 degrees per second about
                // the vertical axis through its own position.
                transform.RotateAround(
                    this.transform.position, Vector3.up, 0.5f
                );
                yield return Timing.WaitForSeconds(0.05f);
            }
        }
    }
    IEnumerator<float> Check_Jewel()
    {
        while (isJewelTime)
        {
            // The counter rises by 3 before each 3-second wait, so it reaches 300 on the 100th
            // pass, about 297 seconds after the hit.
            m_fTime_JewelCreate += 3f;
            if (m_fTime_JewelCreate >= 300f) {

                isJewelTime = false;
                Set_JewelPosition();
                break;
            }
            yield return Timing.WaitForSeconds(3f);
        }
    }
    void Set_JewelPosition()
    {
        Vector3 tempVec = new Vector3(
            UnityEngine.Random.Range(TerrainManager.curPosition.x - 640f, TerrainManager.curPosition.x + 768f),
            0f,
            UnityEngine.Random.Range(TerrainManager.curPosition.y - 640f, TerrainManager.curPosition.y + 768f)
        );
        transform.position = tempVec;
        // The transform is moved to the new x and z first because the height lookup is given the
        // transform, not the vector; the second assignment then lifts it 3 units above that
        // height.
        tempVec.y = TerrainManager.get_MyHeightForOnce(transform, true) + 3f;
        transform.position = tempVec;
    }

    IEnumerator<float> Check_Boundary()
    {
        while (Application.isPlaying) {

            isMove = false;
            m_fMoveX = transform.position.x;
            m_fMoveZ = transform.position.z;
            // 512 * 2.75 = 1408, and curPosition.y serves as the z reference. Each axis moves by
            // one such step per 3-second check, e.g. with curPosition.x = 0 an x of 1500 becomes
            // 92.
            if (transform.position.x - TerrainManager.curPosition.x > 512f * 2.75f) {
                isMove = true;
                m_fMoveX = transform.position.x - 512f * 2.75f;
            }
            else if (transform.position.x - TerrainManager.curPosition.x < -512f * 2.75f) {
                isMove = true;
                m_fMoveX = transform.position.x + 512f * 2.75f;
            }
            if (transform.position.z - TerrainManager.curPosition.y > 512f * 2.75f) {
                isMove = true;
                m_fMoveZ = transform.position.z - 512f * 2.75f;
            }
            else if (transform.position.z - TerrainManager.curPosition.y < -512f * 2.75f) {
                isMove = true;
                m_fMoveZ = transform.position.z + 512f * 2.75f;
            }

            if (isMove)
            {
                Vector3 tempVec = new Vector3(m_fMoveX, 0f, m_fMoveZ);
                transform.position = tempVec;
                tempVec.y = TerrainManager.get_MyHeightForOnce(transform, true) + 3f;
                transform.position = tempVec;
            }


            yield return Timing.WaitForSeconds(3f);
        }
    }
}

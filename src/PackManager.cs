/*
 * Spawns and runs a pack of dinosaurs of one species. Members are placed in a wedge behind a
 * leader, the leader wanders or heads toward the player, followers stay near the leader or copy
 * its action, and the whole pack joins a fight once one member fights at close range. Awake builds
 * the formation table, Set_Pack must then be called to set species, size and rewards, and
 * Create_Pack spawns members one at a time before Stop_Creating starts three periodic loops. These
 * loops share m_Members, m_iLeaderIndex, isPackFight and isON; clearing isON ends them, and
 * Remove_Pack then reports the extinction with the rewards gathered so far and destroys the pack
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MEC;

public class PackManager : MonoBehaviour
{
    /// <summary>
    /// Each member record holds the spawned DinoHandler, whether the member still counts as part of
    /// the pack, and the squared distance it may drift from the pack position before it runs back.
    /// </summary>
    public class clsMembers {

        public bool isAlive;
        public int m_iDistLimit;
        public DinoHandler dinoHandler;

        public clsMembers(GameObject _obj, Vector3 _pos, int _idx) {

            isAlive = true;
            GameObject tempObj = Instantiate(_obj, _pos, Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f));
            // Instantiate appends "(Clone)", which is seven characters, to the name; that suffix
            // is cut off and replaced by the member index, e.g. a clone of Raptor becomes
            // Raptor_2.
            tempObj.name = tempObj.name.Substring(0, tempObj.name.Length - 7) + "_" + _idx.ToString();
            dinoHandler = tempObj.GetComponent<DinoHandler>();
            m_iDistLimit = 0;
        }
    }
    private Transform myTransform;

    GameManager.DINO_IDX m_iPackType;
    clsMembers[] m_Members;
    Vector3 m_vMoveDirection;
    Vector2[] m_vPosition;
    Vector2 m_vDistance,
                 m_vToMove;

    float m_fDistance;
    int m_iNumber,
         m_iNum_Members,
         m_iLeaderIndex;
    int m_iBonusExp,
         m_iBonusPoint,
         m_iBonusCoin;

    bool isON;
    bool isPackFight,
               isMove;
    
    void Awake ()
    {
        // Formation offsets for up to 15 members, in rows of 1 to 5, with each row 5 units further
        // along y; slot 0 is the leader's own spot. Create_Pack subtracts these offsets from the
        // pack position, while Check_Boundary adds them.
        m_vPosition = new Vector2[] {

            new Vector2(0f, 0f),
            new Vector2(-7.5f, 5f), new Vector2(7.5f, 5f),
            new Vector2(-15f, 10f), new Vector2(0f, 10f), new Vector2(15f, 10f),
            new Vector2(-22.5f, 15f), new Vector2(-7.5f, 15f), new Vector2(7.5f, 15f), new Vector2(22.5f, 15f),
            new Vector2(-30.5f, 20f), new Vector2(-15f, 20f), new Vector2(0f, 20f), new Vector2(15f, 20f),new Vector2(30f, 20f)
        };

        isON = true;

        m_iBonusExp = 0;
        m_iBonusPoint = 0;
        m_iBonusCoin = 0;

        myTransform = GetComponent<Transform>();
    }

    public void Set_Pack(GameManager.DINO_IDX dinoIndex, GameObject dinoPrefab, int _number)
    {
        m_iPackType = dinoIndex;

        // Species not listed here keep all three rewards at 0.
        switch(dinoIndex)
        {
                case GameManager.DINO_IDX.MAIASAURA :
                    m_iBonusExp = 1;
                    m_iBonusPoint = 30;
                    m_iBonusCoin = 1;
                    break;
                case GameManager.DINO_IDX.VELOCIRAPTOR :
                    m_iBonusExp = 7;
                    m_iBonusPoint = 200;
                    m_iBonusCoin = 10;
                    break;
                case GameManager.DINO_IDX.PARASAUROLOPHUS :
                    m_iBonusExp = 1;
                    m_iBonusPoint = 35;
                    m_iBonusCoin = 2;
                    break;
                case GameManager.DINO_IDX.COMPSOGNATHUS :
                    m_iBonusExp = 4;
                    m_iBonusPoint = 80;
                    m_iBonusCoin = 5;
                    break;
                case GameManager.DINO_IDX.OVIRAPTOR :
                    m_iBonusExp = 5;
                    m_iBonusPoint = 100;
                    m_iBonusCoin = 7;
                    break;
        }

        m_iNumber = _number;
        // Rewards scale with pack size, e.g. 3 velociraptors start at 21 exp, 600 points and 30
        // coins.
        m_iBonusExp *= m_iNumber;
        m_iBonusPoint *= m_iNumber;
        m_iBonusCoin *= m_iNumber;

        m_iLeaderIndex = 0;
        m_iNum_Members = 0;
        m_Members = new clsMembers[m_iNumber];
        // The member count starts at 0 and Create_Pack raises it; later, Check_Pack lowers it as
        // members are lost.
        Timing.RunCoroutine(Create_Pack(dinoPrefab));
    }

    void Stop_Creating ()
    {
        Timing.RunCoroutine(Main_Update(), Segment.RealtimeUpdate);

        Timing.RunCoroutine(Check_Pack(), Segment.RealtimeUpdate);
        Timing.RunCoroutine(Check_Boundary(), Segment.RealtimeUpdate);
    }

    IEnumerator<float> Main_Update()
    {
        while(isON)
        {
            // The leader is steered only while the pack is not fighting and the leader is alive,
            // has HP and is not panicking; otherwise this tick does nothing.
            if(!isPackFight)
            {
                if(m_Members[m_iLeaderIndex].isAlive && m_Members[m_iLeaderIndex].dinoHandler.m_fHP > 0f && !m_Members[m_iLeaderIndex].dinoHandler.isPanic)
                {
                    // There is a 40% chance per 5-second tick to steer. myDistance is compared
                    // with squared values, so the bands are beyond 120, below 96, and in between.
                    if(UnityEngine.Random.Range(0, 100) < 40)
                    {
                        if (m_Members[m_iLeaderIndex].dinoHandler.myDistance > 120f * 120f)
                        {
                            // Beyond the band, the leader heads from the pack position toward the
                            // player; closer in, it takes a random direction; in between, it
                            // idles.
                            m_vMoveDirection = PlayerManager.pData.myPosition - myTransform.position;
                            m_Members[m_iLeaderIndex].dinoHandler.Set_MoveDirection(new Vector2(m_vMoveDirection.x, m_vMoveDirection.z), false);
                        }
                        else if (m_Members[m_iLeaderIndex].dinoHandler.myDistance < 96f * 96f) {

                            Get_RandomDirection();
                            m_Members[m_iLeaderIndex].dinoHandler.Set_MoveDirection(new Vector2(m_vMoveDirection.x, m_vMoveDirection.z), false);
                        }
                        else if (!m_Members[m_iLeaderIndex].dinoHandler.m_iActionIdx.Equals((int)GameManager.ACTION_IDX.IDLE))
                            m_Members[m_iLeaderIndex].dinoHandler.Set_ThisAction((int)GameManager.ACTION_IDX.IDLE, false);                        
                    }
                    else
                    {
                        if (!m_Members[m_iLeaderIndex].dinoHandler.m_iActionIdx.Equals((int)GameManager.ACTION_IDX.IDLE))
                            m_Members[m_iLeaderIndex].dinoHandler.Set_ThisAction((int)GameManager.ACTION_IDX.IDLE, false);
                    }
                }
            }

            yield return Timing.WaitForSeconds(5f);
        }
    }
    /// <summary>
    /// Right, left, back and forward each have a 25% chance; rolls of 75 to 99 keep the starting
    /// forward direction.
    /// </summary>
    void Get_RandomDirection()
    {
        m_vMoveDirection = myTransform.forward;

        int rand = UnityEngine.Random.Range(0, 100);

        if(rand < 25)
            m_vMoveDirection = myTransform.right;
        else if(rand < 50)
            m_vMoveDirection = -myTransform.right;
        else if(rand < 75)
            m_vMoveDirection = -myTransform.forward;

        m_vMoveDirection.Normalize();
    }

    IEnumerator<float> Create_Pack(GameObject dinoPrefab)
    {
        while(m_iNum_Members < m_iNumber)
        {
            // The first member appears 0.2 seconds after Set_Pack, and each further member 0.2
            // seconds after the one before.
            yield return Timing.WaitForSeconds(0.2f);

            try
            {
                Vector3 tempVec = new Vector3(
                    myTransform.position.x - m_vPosition[m_iNum_Members].x,
                    0f,
                    myTransform.position.z - m_vPosition[m_iNum_Members].y
                );

                // The spot is lifted onto the terrain before the member is spawned there.
                tempVec.y = TerrainManager.get_MyHeight(tempVec);
                m_Members[m_iNum_Members] = new clsMembers(dinoPrefab, tempVec, m_iNum_Members);
                // Each member adds its level times a tenth of the current total divided by the
                // pack size, with integer division first; e.g. 3 velociraptors at 21 exp and a
                // level 5 member add (21 / 3) * 5 * 0.1 = 3.5, cut to 3, so later members build on
                // a total that has already grown.
                m_iBonusExp += (int)((m_iBonusExp / m_iNumber) * m_Members[m_iNum_Members].dinoHandler.m_iLevel * 0.1f);
                m_iBonusPoint += (int)((m_iBonusPoint / m_iNumber) * m_Members[m_iNum_Members].dinoHandler.m_iLevel * 0.1f);
                m_iBonusCoin += (int)((m_iBonusCoin / m_iNumber) * m_Members[m_iNum_Members].dinoHandler.m_iLevel * 0.1f);
                // E.g. slot 1 at (-7.5, 5) has a squared length of 81.25, so its limit is 97,
                // about 9.9 units.
                m_Members[m_iNum_Members].m_iDistLimit = (int)(m_vPosition[m_iNum_Members].sqrMagnitude * 1.2f);

                m_iNum_Members++;

                // The pack is named after its first member once the last member exists.
                if (m_iNum_Members.Equals(m_iNumber))
                    gameObject.name = "Pack_" + m_Members[0].dinoHandler.name;
            }
            catch (Exception e) {
                Debug.Log("Error occurred during creating pack: " + m_iPackType + ", " + m_iNum_Members + ", " + e);
            }

            // Reaching the full count starts the run-time loops, and the next while test then ends
            // spawning.
            if (m_iNum_Members.Equals(m_iNumber)) {
                Stop_Creating();
            }
        }
    }
    /// <summary>
    /// Every 0.2 seconds this loop retires members that died or were caught, moves the pack to its
    /// leader, and decides whether the pack is fighting.
    /// </summary>
    IEnumerator<float> Check_Pack()
    {
        while(isON)
        {
            for (int i = 0; i < m_iNumber; i++)
            {
                if (m_Members[i].isAlive)
                {
                    if (m_Members[i].dinoHandler.m_fHP <= 0f || m_Members[i].dinoHandler.isCaught)
                    {
                        m_Members[i].isAlive = false;
                        // m_iNum_Members, which counted spawns during creation, now counts living
                        // members.
                        m_iNum_Members--;

                        if (i.Equals(m_iLeaderIndex))
                        {
                            if(m_iLeaderIndex < m_iNumber)
                            {
                                // The first living member with HP becomes the leader; if none is
                                // found, the index stays on the lost member.
                                for(int j = 0 ; j < m_iNumber ; j++)
                                {
                                    if(m_Members[j].isAlive && m_Members[j].dinoHandler.m_fHP > 0f)
                                    {
                                        m_iLeaderIndex = j;
                                        break;
                                    }
                                }
                            }
                        }

                        // With no member left, clearing isON ends Main_Update and Check_Boundary
                        // at their next test, and the break skips the remaining members.
                        if (m_iNum_Members < 1)
                        {
                            isON = false;
                            Timing.RunCoroutine(Remove_Pack(true));
                            break;
                        }
                        else
                        {
                            // Retired members keep their entry in m_Members but lose their handler
                            // reference.
                            m_Members[i].dinoHandler = null;
                        }
                    }
                }
            }

            if (isON)
            {
                // The pack position follows the leader, so follower distances and boundary checks
                // are measured from the leader.
                myTransform.position = m_Members[m_iLeaderIndex].dinoHandler.transform.position;

                if (isPackFight)
                {
                    // Leaving the PLAY state ends a pack fight at once and returns living members
                    // to idle.
                    if (!GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY))
                    {
                        for (int i = 0; i < m_iNumber; i++)
                        {
                            if (m_Members[i].isAlive)
                            {
                                m_Members[i].dinoHandler.isFight = false;
                                m_Members[i].dinoHandler.Set_ThisAction((int)GameManager.ACTION_IDX.IDLE, false);
                            }
                        }

                        isPackFight = false;
                    }
                    else
                    {
                        isPackFight = false;
                        // During play, the fight lasts only while some fighting member has a
                        // myDistance below 30 * 30; otherwise every living member's fight flag is
                        // cleared.
                        for (int i = 0; i < m_iNumber; i++)
                        {
                            if (m_Members[i].isAlive)
                            {
                                if (m_Members[i].dinoHandler.isFight)
                                {
                                    if (m_Members[i].dinoHandler.myDistance < 30f * 30f)
                                    {
                                        isPackFight = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if (!isPackFight)
                        {
                            for (int i = 0; i < m_iNumber; i++)
                            {
                                if (m_Members[i].isAlive)
                                    m_Members[i].dinoHandler.isFight = false;
                            }
                        }
                    }
                }

                else
                {
                    // A new fight starts only while the leader is alive and the player is not
                    // invincible; one fighting member close enough flags all living members and
                    // ends the scan.
                    if(m_Members[m_iLeaderIndex].isAlive && !PlayerManager.pData.isInvincible) {

                        for (int i = 0; i < m_iNumber; i++) {

                            if (m_Members[i].isAlive && !m_Members[i].dinoHandler.isPanic) {

                                if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY) && m_Members[i].dinoHandler.isFight && m_Members[i].dinoHandler.myDistance < 30f * 30f) {

                                    for(int j = 0 ; j < m_iNumber ; j++) {

                                        if (m_Members[j].isAlive)
                                            m_Members[j].dinoHandler.isFight = true;
                                    }
                                    isPackFight = true;
                                    break;
                                }

                                else {

                                    isPackFight = false;

                                    if (!i.Equals(m_iLeaderIndex)) {

                                        // This is the offset from the member to the pack position.
                                        // The member runs along it when its squared length exceeds
                                        // m_iDistLimit; otherwise it only turns and copies the
                                        // leader's action when the two actions differ.
                                        m_vDistance.x = myTransform.position.x - m_Members[i].dinoHandler.transform.position.x;
                                        m_vDistance.y = myTransform.position.z - m_Members[i].dinoHandler.transform.position.z;
                                        m_fDistance = m_vDistance.sqrMagnitude;

                                        if (m_fDistance > m_Members[i].m_iDistLimit) {

                                            m_Members[i].dinoHandler.Set_MoveDirection(m_vDistance, true);
                                            m_Members[i].dinoHandler.Set_ThisAction((int)GameManager.ACTION_IDX.RUN, false);
                                        }
                                        else {

                                            if (!m_Members[m_iLeaderIndex].dinoHandler.m_iActionIdx.Equals(m_Members[i].dinoHandler.m_iActionIdx)) {

                                                m_Members[i].dinoHandler.Set_MoveDirection(m_vDistance, true);
                                                m_Members[i].dinoHandler.Set_ThisAction(m_Members[m_iLeaderIndex].dinoHandler.m_iActionIdx, false);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }
            else
            {
                break;
            }
            
            yield return Timing.WaitForSeconds(0.2f);
        }
    }

    IEnumerator<float> Remove_Pack(bool isElimination)
    {
        // After a one-second wait, the species info is updated and, for an elimination, the
        // in-game page plays the extinction effect with the pack's rewards before the pack object
        // is destroyed.
        yield return Timing.WaitForSeconds(1f);
        GameManager.set_DinoInfo(m_iPackType);

        if (isElimination)
            GameObject.Find("Page_InGame").GetComponent<InGameManager>().Start_ExtictionEffect(m_iPackType, m_iBonusExp, m_iBonusPoint, m_iBonusCoin);

        Destroy(gameObject);
    }
    /// <summary>
    /// Every 0.5 seconds, the pack moves 370 units back toward TerrainManager.curPosition once it
    /// is more than 256 ahead or 128 behind on x or z; e.g. with curPosition.x = 1000, a pack at x
    /// = 1300 moves to 930. No move happens during a pack fight.
    /// </summary>
    IEnumerator<float> Check_Boundary()
    {
        while(isON)
        {
            isMove = false;
            m_vToMove = new Vector2(0f, 0f);

            if(myTransform.position.x > TerrainManager.curPosition.x + 512f / 2) {

                isMove = true;
                m_vToMove.x = -370f;
            }
            
            if(myTransform.position.x <TerrainManager.curPosition.x - 512f / 4) {

                isMove = true;
                m_vToMove.x = 370f;
            }

            if(myTransform.position.z > TerrainManager.curPosition.y + 512f / 2) {

                isMove = true;
                m_vToMove.y = -370f;
            }

            if(myTransform.position.z < TerrainManager.curPosition.y - 512f / 4) {

                isMove = true;
                m_vToMove.y = 370f;
            }

            if(!isPackFight && isMove)
            {
                myTransform.position = new Vector3(
                    myTransform.position.x + m_vToMove.x,
                    myTransform.position.y,
                    myTransform.position.z + m_vToMove.y
                );

                for (int i = 0; i < m_iNumber; i++) {

                    if(m_Members[i].isAlive)
                        m_Members[i].dinoHandler.transform.position = new Vector3(myTransform.position.x + m_vPosition[i].x, 0f, myTransform.position.z + m_vPosition[i].y);
                }
            }


            yield return Timing.WaitForSeconds(0.5f);
        }
    }
}

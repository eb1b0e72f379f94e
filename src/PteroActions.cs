/*
 * Runs one flying dinosaur enemy as a state machine keyed on m_iActionIndex, where Set_Action
 * switches state, resets the action timer and sets Animator flags. Awake rolls level, size and
 * stats from the saved game level, and Start grounds the body, creates its sensor icon, subscribes
 * myUpdate to GameManager.dinoUpdater and starts two MEC coroutines. Each tick, myUpdate advances
 * the timer, moves the body through Do_PteroActions and handles death, capture, panic and fighting
 * through Do_Fight. Check_Enemy polls the player every 0.3 s and Check_Behavior rolls idle or
 * flight actions every second, while collision callbacks push the body away from contacts.
 */
using System.Collections.Generic;
using UnityEngine;
using MEC;

public class PteroActions : MonoBehaviour {

	[HideInInspector] public GameManager.DINO_IDX m_iDinoType;
    [HideInInspector] public bool isAlive;
	/// <summary>
	/// After Start, m_fAttackRange holds the squared reach, because it is scaled by body size in
	/// Awake and squared in Start; it is compared with the squared distance m_fDistance, not with
	/// plain units.
	/// </summary>
	[HideInInspector] public float m_fHP, m_fRunSpeed, m_fWalkSpeed, m_fDamage, m_fAttackRange, m_fAttackTime, m_fOffsetY, m_fBiteTime;
	[HideInInspector] public Transform myJaw;
    /// <summary>
    /// Index 0 is the sprite shown while fighting and index 1 the one shown while panicking, so the
    /// array needs at least two entries.
    /// </summary>
    [HideInInspector] public Sprite[] spr_Alarm; //!,?
    [HideInInspector] public AudioClip[] audioClips;
    [HideInInspector] public AudioClip Snd_Attack, Snd_Impact, Snd_Die, Snd_Appear;

    /// <summary>
    /// In this class it is assigned only inside Set_Action, which also resets m_fTime_Action, so a
    /// timed transition always counts from the last call there.
    /// </summary>
    [HideInInspector] public GameManager.ACTION_IDX m_iActionIndex;
    [HideInInspector] public Vector3 m_vMoveDirection;
    [HideInInspector] public RectTransform rect_OnTheSensor;
    /// <summary>
    /// m_fHealth is the scaled maximum that m_fHP regenerates toward. m_fDistance is the squared
    /// distance between the player's jaw and this jaw, refreshed every 0.3 s by Check_Enemy, so a
    /// 40 unit limit appears as 40 * 40 = 1600.
    /// </summary>
    [HideInInspector] public float m_fHealth, m_fDistance;
    [HideInInspector] public int m_iLevel;
    [HideInInspector] public bool isFight, isCaught, isPanic;

	private Transform myTransform, obj_HoldedOne;
    private GameObject obj_Collided;
	private Animator m_Animator;
    private AudioSource m_AudioSource;
    private SpriteRenderer sr_Alarm;
    private ActionFightBack action_FightBack;

    private Vector3 m_vTargetPosition;
    /// <summary>
    /// m_fTime_Action counts seconds since the last Set_Action and drives the timed steps: takeoff
    /// ends at 0.6 s, landing at 0.9 s, and bites wait for m_fBiteTime.
    /// </summary>
    private float m_fTargetAngle, m_fTime_Action;
    /// <summary>
    /// isBitten allows one bite per ATTACK and is cleared when ATTACK starts. isEndofActions ends
    /// per-tick actions and both coroutines once the dino is dead or caught. isTookoff marks that
    /// Do_Fight has begun its climb for the current fight. OnCollisionStay clears isMovable so that
    /// Do_Fight skips one chase step.
    /// </summary>
    private bool isMovable, isBitten, isEndofActions, isTookoff;
    /// <summary>
    /// m_fMoveUp is the vertical offset added to each Do_Move step target. m_fHeadAngle is the
    /// pitch used while chasing, limited to plus or minus 30 degrees.
    /// </summary>
    private float m_fMoveUp, m_fHeadAngle;

    //Initial Setting
    void Awake () {
        isAlive = true;
        isCaught = false;
        isMovable = true;
        
        myTransform = this.transform;
        m_Animator = this.GetComponentInChildren<Animator>();
        m_AudioSource = this.gameObject.AddComponent<AudioSource>();

        //레벨 설정
        float max_dif = 0.2f * GameManager.savedGame.Level;
        // The level is rolled within 20% of the saved level, truncated. For saved level 12,
        // max_dif is 2.4, which truncates to 2, and the int Random.Range(10, 14) excludes its
        // upper bound, giving 10 to 13. Below level 5 the spread truncates to 0 and the saved
        // level is kept.
        m_iLevel = Random.Range(GameManager.savedGame.Level - (int)max_dif, GameManager.savedGame.Level + (int)max_dif);
        if (m_iLevel < 1)
            m_iLevel = 1;
        if (m_iLevel > 100)
            m_iLevel = 100;

        //디노 크기 설정
        float scale = 1.0f + m_iLevel * 0.05f;
        if (scale > 2.0f)
            scale = 2.0f;
        myTransform.localScale *= scale;
        m_fAttackRange *= scale;

        //디노 attribute 설정
        m_fHP *= 1.0f + 0.05f * GameManager.savedGame.Level;
        m_fDamage *= 1.0f + 0.05f * GameManager.savedGame.Level;        
        m_fWalkSpeed *= 1.0f + 0.005f * GameManager.savedGame.Level;
        m_fRunSpeed *= 1.0f + 0.005f * GameManager.savedGame.Level;
        // m_fHealth keeps the scaled maximum for regeneration in Check_Enemy and for the full
        // refill on game over.
        m_fHealth = m_fHP;

        //경고 이미지
        sr_Alarm = myTransform.Find("Mark_Alarm").GetComponent<SpriteRenderer>();
        sr_Alarm.sprite = spr_Alarm[0];
        sr_Alarm.enabled = false;

        //소리
        GetComponent<DinoHandler>().Get_DinoScript(1);
    }

	//Initial Setting 
	void Start () {
        m_fTime_Action = 0.0f;

        //바닥높이
        myTransform.position = new Vector3(myTransform.position.x, TerrainManager.get_MyHeight(myTransform.position) + m_fOffsetY, myTransform.position.z);

        //싸울 준비
        action_FightBack = myJaw.GetComponent<ActionFightBack>();
        isFight = false;
        isPanic = false;
        isTookoff = false;
        m_fMoveUp = 0;
        m_fHeadAngle = 0;

        //enemy 추적
        rect_OnTheSensor = DinoSensorCtrl.create_DinoImage(m_iDinoType, myTransform.position.x - PlayerManager.pData.myPosition.x, myTransform.position.z - PlayerManager.pData.myPosition.z);
        rect_OnTheSensor.gameObject.SetActive(false);

        // The reach is squared only after this call, and Start runs only once, so the squaring is
        // never applied twice.
        Set_Action(GameManager.ACTION_IDX.IDLE, false);
		// For a reach of 4, the stored value becomes 16. Check_Enemy then starts a fight below 48
		// squared units, which is about 6.9 units.
		m_fAttackRange *= m_fAttackRange;
        // The body is updated through the shared GameManager delegate instead of Unity's Update;
        // the death branch in myUpdate removes this handler again.
        GameManager.dinoUpdater += myUpdate;
        // obj_HoldedOne refers to the player's transform. It is the target of the damage call and
        // the reference height for the ATTACK head pitch.
        obj_HoldedOne = PlayerManager.pData.myTransform;

        //체크 시 공격
        Timing.RunCoroutine(Check_Enemy());
        // Check_Enemy and Check_Behavior run in parallel with myUpdate and share its flags and
        // timer; both stop once isEndofActions is set or isAlive is cleared.
        Timing.RunCoroutine(Check_Behavior());
    }

    //액션 지속 전체 체크
    void myUpdate () {

        // The timer advances before any action runs, so timed transitions in Do_PteroActions and
        // Do_Fight see the time including this frame.
        m_fTime_Action += GameManager.m_fDeltaTime;

        //액션
        if(!isEndofActions)
            Do_PteroActions();

        // Once the death branch below has run, isAlive is false and this handler is unsubscribed,
        // so this return covers only the remainder of the frame in which death happened.
        if (!isAlive)
            return;

        // 죽고 났을 때
        if (m_fHP <= 0) {

            if(sr_Alarm.enabled)
                sr_Alarm.enabled = false;

            //공격관련 비활성화
            action_FightBack.enabled = false;
            // Turning off the jaw object and its ActionFightBack keeps a corpse from reporting
            // bite contacts.
            myJaw.gameObject.SetActive(false);

            isAlive = false;
            isFight = false;
            // Setting isEndofActions stops Do_PteroActions, and it also makes both coroutine loops
            // exit on their next pass.
            isEndofActions = true;
            // Set_Action(DIE) resets m_fTime_Action to zero; Do_Die times its fall, sink and
            // removal from that point.
            Set_Action(GameManager.ACTION_IDX.DIE, false);

            //효과음
            GetComponentInChildren<SkinChanger>().Dissolve();
            Play_DinoSnd(GameManager.DinoSnd_Idx.Die);

            //코르틴 실행
            Timing.RunCoroutine(Do_Die());

            //DinoInfo 업데이트
            GameManager.set_DinoInfo(m_iDinoType);
            // After this call myUpdate no longer runs, so Do_Die advances m_fTime_Action by
            // itself.
            GameManager.dinoUpdater -= myUpdate;
            Destroy(rect_OnTheSensor.gameObject);
            // A kinematic body is not moved by physics, so Do_Die alone sets the corpse's position
            // while it sinks.
            this.GetComponent<Rigidbody>().isKinematic = true;
        }
        //창 밖으로 숨기
        else if (isCaught) {    

            // The caught branch of Do_PteroActions calls Set_Action(FLY), which restarts the
            // timer. After 2.4 s the dino is detached and its HP is set to zero, so the next tick
            // takes the death branch.
            if (m_fTime_Action > 2.4f) {
                Debug.Log("I am caught but still alive: " + this.name + ", action = " + m_iActionIndex + ", hp = " + m_fHP);
                myTransform.SetParent(null);
                m_fHP = 0;
            }
        }
        //도망치는 중
        else if (isPanic) {

            // Panic ends once the time since the last Set_Action exceeds
            // PlayerManager.m_fRoarLast. The alarm is hidden at the same moment.
            if(m_fTime_Action > PlayerManager.m_fRoarLast){
                isPanic = false;
                sr_Alarm.enabled = false;
            }

        }
        else {

            if (isFight) {

                // While the player is invincible, the dino aims directly away from the player and
                // leaves the fight; isFight is cleared on every tick that this holds.
                if(PlayerManager.pData.isInvincible){

                    //도망가게 만들기
                    m_vMoveDirection = (myTransform.position - PlayerManager.pData.myPosition);
                    m_vMoveDirection.Normalize();

                    // && binds tighter than ||, so the action is changed unless the dino is
                    // already in FLY or TAKEOFF, or whenever the current action has lasted more
                    // than 3 s. Airborne or attacking states switch to FLY, ground states switch
                    // to TAKEOFF, and HIT, DIE, TAKEOFF and LAND are left to finish.
                    if(!m_iActionIndex.Equals(GameManager.ACTION_IDX.FLY) && !m_iActionIndex.Equals(GameManager.ACTION_IDX.TAKEOFF) || m_fTime_Action > 3.0f){
                        switch(m_iActionIndex){
                        case GameManager.ACTION_IDX.ATTACK:
                        case GameManager.ACTION_IDX.FLY:
                        case GameManager.ACTION_IDX.GLIDE:
                        case GameManager.ACTION_IDX.STATIONARY:
                        case GameManager.ACTION_IDX.FALL:
                            Set_Action(GameManager.ACTION_IDX.FLY, false);
                            break;
                        case GameManager.ACTION_IDX.HIT:
                        case GameManager.ACTION_IDX.DIE:
                        case GameManager.ACTION_IDX.TAKEOFF:
                        case GameManager.ACTION_IDX.LAND:
                            break;
                        default:
                            Set_Action(GameManager.ACTION_IDX.TAKEOFF, false);
                            break;
                        }
                    }

                    isFight = false;
                }
                else{
                    Do_Fight();
                }
            }
        }

        return;
    }

    //기본 액션
    IEnumerator<float> Check_Behavior() {

        // Polls once per second, but only picks a new action after 5 s in the current one and only
        // while the dino is not fighting, panicking or caught.
        while (isAlive) {

            if(isEndofActions)
                break;

            if (m_fTime_Action >= 5.0f && !isFight && !isPanic && !isCaught) {

                int rand = Random.Range(0, 100);
                // Random.Range(0, 100) yields 0 to 99. From IDLE or WALK, 81 to 99 (19%) picks
                // WALK, 41 to 80 (40%) picks TAKEOFF and 0 to 40 (41%) picks IDLE.
                if (m_iActionIndex.Equals(GameManager.ACTION_IDX.IDLE) || m_iActionIndex.Equals(GameManager.ACTION_IDX.WALK)) {

                    if (rand > 80)
                        Set_Action(GameManager.ACTION_IDX.WALK, true);
                    else if (rand > 40)
                        Set_Action(GameManager.ACTION_IDX.TAKEOFF, true);
                    else
                        Set_Action(GameManager.ACTION_IDX.IDLE, false);
                }
                else if (m_iActionIndex.Equals(GameManager.ACTION_IDX.FLY) || m_iActionIndex.Equals(GameManager.ACTION_IDX.GLIDE)) {

                    // From FLY or GLIDE, 71 to 99 picks FLY and 0 to 30 picks FALL. In the middle
                    // band, a dino more than 10 units above the terrain glides; lower down, 51 to
                    // 70 picks FLY and 31 to 50 picks FALL.
                    if (rand > 70)
                        Set_Action(GameManager.ACTION_IDX.FLY, true);
                    else if (rand > 30) {
                        if (myTransform.position.y > TerrainManager.get_MyHeight(myTransform.position) + 10.0f)
                            Set_Action(GameManager.ACTION_IDX.GLIDE, true);
                        else if(rand > 50)
                            Set_Action(GameManager.ACTION_IDX.FLY, true);
                        else
                            Set_Action(GameManager.ACTION_IDX.FALL, true);
                    }
                    else
                        Set_Action(GameManager.ACTION_IDX.FALL, true);
                }

                // Beyond 120 units (14400 squared), the dino is steered back toward the player.
                // Do_Move takes only the heading of this unnormalized vector.
                if (m_fDistance > 120.0f * 120.0f)
                    m_vMoveDirection = PlayerManager.pData.myPosition - myTransform.position;
            }

            yield return Timing.WaitForSeconds(1.0f);
        }
    }

    //사망 후 제거
    IEnumerator<float> Do_Die(){

        // Waiting m_fDeltaTime makes this coroutine step about once per frame. During the first 5
        // s the corpse drops at 10 units per second to ground height plus m_fOffsetY. From 5 to 10
        // s it sinks at 0.5 units per second, and after 10 s it is destroyed.
        while (Application.isPlaying) {

        m_fTime_Action += GameManager.m_fDeltaTime;
        if(m_fTime_Action > 10.0f){
            Destroy(this.gameObject);
            break;
        //살살 들어가게
        }else if(m_fTime_Action > 5.0f){
            myTransform.position -= Vector3.up * GameManager.m_fDeltaTime * 0.5f;
        }else if(myTransform.position.y > TerrainManager.get_MyHeight(myTransform.position) + m_fOffsetY){
            myTransform.position -= Vector3.up * GameManager.m_fDeltaTime * 10.0f;
        }

        yield return Timing.WaitForSeconds(GameManager.m_fDeltaTime);
        }
    }

    void Do_PteroActions() {

        // Because isEndofActions is set here, this branch runs only once. It zeroes the height
        // offset, switches to FLY, which restarts the timer for myUpdate's 2.4 s check, and plays
        // the death sound.
        if (isCaught) {

            if(!m_fOffsetY.Equals(0))
                m_fOffsetY = 0;

            Set_Action(GameManager.ACTION_IDX.FLY, false);
            Play_DinoSnd(GameManager.DinoSnd_Idx.Die);
            isEndofActions = true;

            if(sr_Alarm.enabled)
                sr_Alarm.enabled = false;
        }
        else {

            // IDLE eases the body to ground height plus m_fOffsetY. It also slerps toward its own
            // yaw with zero pitch and roll, which levels any tilt left from flight.
            if (m_iActionIndex.Equals(GameManager.ACTION_IDX.IDLE)) {

                //제자리에!
                m_vTargetPosition = new Vector3(myTransform.position.x, TerrainManager.get_MyHeight(myTransform.position) + m_fOffsetY, myTransform.position.z);
                myTransform.position = Vector3.Lerp(myTransform.position, m_vTargetPosition, m_fWalkSpeed * GameManager.m_fDeltaTime);

                m_fTargetAngle = myTransform.eulerAngles.y;
                myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.Euler(0, m_fTargetAngle, 0), m_fWalkSpeed * GameManager.m_fDeltaTime);

            }
            else if (m_iActionIndex.Equals(GameManager.ACTION_IDX.WALK)) {

                Do_Move(m_fWalkSpeed);
            }
            else if (m_iActionIndex.Equals(GameManager.ACTION_IDX.FLY) ||
                     m_iActionIndex.Equals(GameManager.ACTION_IDX.GLIDE) ||
                     m_iActionIndex.Equals(GameManager.ACTION_IDX.FALL) ) {

                // While fighting, Do_Fight does the moving instead, so the two do not both move
                // the body in one tick.
                if (!isFight)
                    Do_Move(m_fRunSpeed);

            }else if(m_iActionIndex.Equals(GameManager.ACTION_IDX.TAKEOFF)){

                // Takeoff lasts 0.6 s. After that the dino hovers if it is fighting, or flies off
                // in a random direction if not.
                if(m_fTime_Action >= 0.6f){
                    isTookoff = false;
                    if(isFight)
                        Set_Action(GameManager.ACTION_IDX.STATIONARY, false);
                    else
                        Set_Action(GameManager.ACTION_IDX.FLY, true);
                }

            }else if(m_iActionIndex.Equals(GameManager.ACTION_IDX.LAND)){

                //제자리에!
                m_vTargetPosition = new Vector3(myTransform.position.x, TerrainManager.get_MyHeight(myTransform.position) + m_fOffsetY, myTransform.position.z);
                myTransform.position = Vector3.Lerp(myTransform.position, m_vTargetPosition, m_fWalkSpeed * GameManager.m_fDeltaTime);

                // Landing eases down for 0.9 s and then goes to IDLE. LAND does not count as
                // flying, so Set_Action leaves this IDLE request as IDLE.
                if(m_fTime_Action >= 0.9f)
                    Set_Action(GameManager.ACTION_IDX.IDLE, false);
                
            }
        }
    }

    //EnemyPlayer 발견했을 때
    void Do_Fight() {

        //1. EnemyPlayer쪽으로 이동            
            if(m_fHP <= 0){

                if(!m_iActionIndex.Equals(GameManager.ACTION_IDX.GLIDE) || !m_iActionIndex.Equals(GameManager.ACTION_IDX.DIE)){
                    Set_Action(GameManager.ACTION_IDX.GLIDE, false);
                    isFight = false;
                }

                return;
            }

            // The first call of a fight only starts the climb: airborne states switch to
            // STATIONARY and ground states to TAKEOFF. isTookoff is then set, and the rest waits
            // for the next tick.
            if(!isTookoff){

                if(m_iActionIndex.Equals(GameManager.ACTION_IDX.GLIDE) || m_iActionIndex.Equals(GameManager.ACTION_IDX.FALL) || m_iActionIndex.Equals(GameManager.ACTION_IDX.FLY))
                    Set_Action(GameManager.ACTION_IDX.STATIONARY, false);
                else if(!m_iActionIndex.Equals(GameManager.ACTION_IDX.FLY) && 
                        !m_iActionIndex.Equals(GameManager.ACTION_IDX.STATIONARY) && 
                        !m_iActionIndex.Equals(GameManager.ACTION_IDX.TAKEOFF) && 
                        !m_iActionIndex.Equals(GameManager.ACTION_IDX.ATTACK))
                        Set_Action(GameManager.ACTION_IDX.TAKEOFF, false);

                    isTookoff = true;
                    return;
            }else{

                // During TAKEOFF, chasing waits until 0.6 s have passed and the dino is switched
                // to STATIONARY.
                if(m_iActionIndex.Equals(GameManager.ACTION_IDX.TAKEOFF)){
                        if(m_fTime_Action >= 0.6f)
                            Set_Action(GameManager.ACTION_IDX.STATIONARY, false);
                        else
                            return;
                    }
            }   

        //움직일 수 있을 때
        if(isMovable){

            if(m_iActionIndex.Equals(GameManager.ACTION_IDX.STATIONARY) || 
                m_iActionIndex.Equals(GameManager.ACTION_IDX.ATTACK) ||
                m_iActionIndex.Equals(GameManager.ACTION_IDX.FLY)){

                // The chase vector runs from this jaw to the player's jaw. Its y is the player's
                // height minus the dino's height.
                m_vMoveDirection = PlayerManager.pData.myTransJaw.position - myJaw.position;
                // The bias keeps the jaw 3 to 5 units above the player's jaw. With the player's
                // jaw at y 0 and this one at y 1, y is -1, which is above -3, so 2 is added and
                // the dino climbs.
                if(m_vMoveDirection.y > -3)
                    m_vMoveDirection += Vector3.up * 2;
                else if(m_vMoveDirection.y < -5)
                    m_vMoveDirection -= Vector3.up * 2;

                m_vMoveDirection.Normalize();

                m_fTargetAngle = myTransform.eulerAngles.y;

                // Turns toward the player only when more than 4 units away (16 squared) and more
                // than 5 units above; otherwise it keeps its current yaw.
                if(m_fDistance > 16.0f && myJaw.position.y - PlayerManager.pData.myTransJaw.position.y > 5.0f)
                    m_fTargetAngle = Mathf.Atan2(m_vMoveDirection.x , m_vMoveDirection.z) * Mathf.Rad2Deg;

                if(m_fTargetAngle < 0) 
                    m_fTargetAngle += 360;

                // The pitch is m_fHeadAngle, which ATTACK sets and the other states reset to zero.
                myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.Euler(m_fHeadAngle, m_fTargetAngle, 0), 2 * GameManager.m_fDeltaTime);
                // Lerping toward one unit along the normalized direction advances the body by
                // m_fWalkSpeed * deltaTime units on each tick.
                myTransform.position = Vector3.Lerp(myTransform.position, (myTransform.position + m_vMoveDirection), m_fWalkSpeed * GameManager.m_fDeltaTime);

            }
        }else
            isMovable = true;

        //2. 물 때
        if (!isBitten) {
            // A bite lands once per ATTACK after m_fBiteTime, and only if the jaw's
            // ActionFightBack reports contact while the player is not jumping. The contact flag is
            // cleared whether or not the bite lands.
            if(m_fTime_Action >= m_fBiteTime) {
                if (action_FightBack.isAttack && !PlayerManager.pData.isJumping) {

                    isBitten = true;
                    action_FightBack.isAttack = false;
                    Play_DinoSnd(GameManager.DinoSnd_Idx.Attack);
                    
                    // The damage call gets the squared reach and the squared distance. When it
                    // returns false, the dino hovers in a random direction, leaves the fight and
                    // shows a blood effect at its jaw.
                    if(!obj_HoldedOne.GetComponent<PlayerDamageCtrl>().get_DamageFromDino(m_fDamage, m_fAttackRange, m_fDistance, myJaw.position, true)){

                        Set_Action(GameManager.ACTION_IDX.STATIONARY, true);
                        isFight = false;

                        PlayerManager.set_BloodEffect(myJaw);
                        return;
                    }
                }else
                    action_FightBack.isAttack = false;
            }
        }
        //3. 액션 완료
        if(m_fTime_Action >= (m_fAttackTime + 0.3f)) {
            //거리 측정
            if (!isPanic && !m_iActionIndex.Equals(GameManager.ACTION_IDX.ATTACK) && m_fDistance <= m_fAttackRange) {
                // When an attack cycle plus 0.3 s has passed and the player is within squared
                // reach, another ATTACK starts. STATIONARY during a fight presets the timer to
                // m_fAttackTime, so this check runs again 0.3 s later.
                Set_Action(GameManager.ACTION_IDX.ATTACK, false);
            }
            else{
                //높이 재확인
                if(myJaw.position.y < PlayerManager.pData.myTransJaw.position.y + 3){
                    // Otherwise the dino hovers if its jaw is less than 3 units above the player's
                    // jaw, and flies if it is higher.
                    Set_Action(GameManager.ACTION_IDX.STATIONARY, false);
                }else{
                    Set_Action(GameManager.ACTION_IDX.FLY, false);
                }
            }
        }
    }

    //디노 방향 설정
    void Do_Move(float m_Speed) {

        //방향 세팅
        m_fTargetAngle = Mathf.Atan2(m_vMoveDirection.x , m_vMoveDirection.z) * Mathf.Rad2Deg;
        // Atan2(x, z) measures the heading from +Z. For a direction of (1, 0, 0) this gives 90,
        // and negative results are moved into the range 0 to 360.
        if(m_fTargetAngle < 0) 
            m_fTargetAngle += 360;
        myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.Euler(0, m_fTargetAngle, 0), 2 * GameManager.m_fDeltaTime);

        //좌표 설정
        m_vTargetPosition = myTransform.position + myTransform.forward;
        // The step target is one unit along the current facing, not along m_vMoveDirection, so the
        // body curves toward the new heading as it turns.
        m_vTargetPosition.y += m_fMoveUp;

        //높이 설정
        if(m_iActionIndex.Equals(GameManager.ACTION_IDX.WALK)){
            // A walking dino has its target pinned to terrain height plus m_fOffsetY.
            m_vTargetPosition.y = TerrainManager.get_MyHeight(m_vTargetPosition) + m_fOffsetY;
        }
        else if(m_iActionIndex.Equals(GameManager.ACTION_IDX.FALL) || (Is_Flying() && m_fTime_Action > 0.5f)){
            // When the dino is in FALL, or has flown for more than 0.5 s, it switches to LAND once
            // its height is within 0.5 above the terrain ahead.
            if(myTransform.position.y < TerrainManager.get_MyHeight(m_vTargetPosition) + 0.5f){
                Set_Action(GameManager.ACTION_IDX.LAND, false);
            }
        }

        // The lerp factor is speed * deltaTime, so each frame covers that fraction of the gap to a
        // target one unit ahead.
        myTransform.position = Vector3.Lerp(myTransform.position, m_vTargetPosition, m_Speed * GameManager.m_fDeltaTime);
    }

    //하늘을 나는 경우 확인
    bool Is_Flying(){
        // FLY, GLIDE and STATIONARY count as airborne. FALL, TAKEOFF and LAND do not.
        if(m_iActionIndex.Equals(GameManager.ACTION_IDX.FLY))
            return true;
        else if(m_iActionIndex.Equals(GameManager.ACTION_IDX.GLIDE))
            return true;
        else if(m_iActionIndex.Equals(GameManager.ACTION_IDX.STATIONARY))
            return true;

        return false;
    }

    //m_iActionIndex 설정, true면 새로운 방향으로 감
    public void Set_Action(GameManager.ACTION_IDX _action, bool isRandomDir) {

        // The timer resets on every call, even when the same action is set again.
        m_fTime_Action = 0.0f;

        // This checks the current action before it is replaced. An airborne dino asked to IDLE or
        // WALK gets FALL instead, and Do_Move switches it to LAND near the ground.
        if (Is_Flying()) {

            if(_action.Equals(GameManager.ACTION_IDX.IDLE) || _action.Equals(GameManager.ACTION_IDX.WALK))
                _action = GameManager.ACTION_IDX.FALL;
            
        }

        m_iActionIndex = _action;
        switch (m_iActionIndex) {

            case GameManager.ACTION_IDX.IDLE:

                m_fHeadAngle = 0;

                // IDLE clears every listed flag. The other cases clear only some flags, so the
                // rest keep their previous values.
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.WALK], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.FLY], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.TAKEOFF], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.GLIDE], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.FALL], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.LAND], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.STATIONARY], false);

                // During a fight, the timer is preset to m_fAttackTime, so Do_Fight's
                // end-of-action check fires 0.3 s later.
                if(isFight)
                    m_fTime_Action = m_fAttackTime;

                break;

            case GameManager.ACTION_IDX.WALK:

                //방향설정랜덤하게
                if (isRandomDir)
                    Get_RandomDirection();

                m_fHeadAngle = 0;

                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.LAND], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.TAKEOFF], false);

                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.WALK], true);

                break;

            case GameManager.ACTION_IDX.FLY:

                //방향설정랜덤하게
                m_fHeadAngle = 0;

                // Get_RandomDirection reads m_iActionIndex, which was already set to the new
                // action above, so its climb choice follows the new state.
                if (isRandomDir)
                    Get_RandomDirection();
                
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.WALK], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.FALL], false);                        
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.TAKEOFF], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.GLIDE], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.STATIONARY], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.LAND], false);

                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.FLY], true);

                break;

            case GameManager.ACTION_IDX.ATTACK:

                // Rearms the single bite allowed per attack.
                isBitten = false;

                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.FLY], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.STATIONARY], true);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], true);
                
                // Head Angle Compensation : 머리 각도 보정
                m_fHeadAngle = (myJaw.position.y - obj_HoldedOne.position.y - 2.0f) * 10.0f;
                if(m_fHeadAngle > 30)
                    m_fHeadAngle = 30;
                else if(m_fHeadAngle < -30)
                    m_fHeadAngle = -30;

                Play_DinoSnd(GameManager.DinoSnd_Idx.Attack);

                break;

            case GameManager.ACTION_IDX.DIE:

                m_fHeadAngle = 0;

                // DIE only raises its own flag and leaves the others as they were.
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.DIE], true);
                break;
                
            case GameManager.ACTION_IDX.GLIDE:

                m_fHeadAngle = 0;

                //방향설정랜덤하게
                if (isRandomDir)
                    Get_RandomDirection();

                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.FLY], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.GLIDE], true);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.LAND], false);

                break;

            case GameManager.ACTION_IDX.TAKEOFF:

                //방향설정랜덤하게
                m_fHeadAngle = 0;
                // As with FLY, the random direction is drawn after the state is set, so a takeoff
                // gets a climb offset.
                if (isRandomDir)
                    Get_RandomDirection();

                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.WALK], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.LAND], false);

                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.TAKEOFF], true);

                break;

            case GameManager.ACTION_IDX.LAND:

                //방향설정랜덤하게
                if (isRandomDir)
                    Get_RandomDirection();

                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.FLY], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.GLIDE], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.FALL], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.LAND], true);

                break;

            case GameManager.ACTION_IDX.FALL:
                
                //방향설정랜덤하게
                if (isRandomDir)
                    Get_RandomDirection();

                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.FLY], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.GLIDE], false);
                // Get_RandomDirection gives FALL a fixed descent of -2 on m_fMoveUp.
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.FALL], true);

                break;

            case GameManager.ACTION_IDX.STATIONARY:

                m_fHeadAngle = 0;

                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.LAND], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.FALL], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.FLY], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.GLIDE], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.TAKEOFF], false);
                m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.STATIONARY], true);

                // As with IDLE, the timer preset makes Do_Fight check the attack decision 0.3 s
                // after the hover starts.
                if(isFight)
                    m_fTime_Action = m_fAttackTime;
                break;
        }
    }

    void OnCollisionEnter (Collision other) {
        // Contacts are ignored once the dino is caught, panicking or done with its actions.
        if (isCaught || isPanic || isEndofActions)
            return;

        obj_Collided = other.gameObject;

        // Touching the player or a baby during play starts a fight unless one is already under
        // way. Outside play, the dino flies off in a random direction.
        if (obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.PLAYER]) || obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.BABY])) {

            if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY)) {

                if (isFight || m_iActionIndex.Equals(GameManager.ACTION_IDX.ATTACK))
                    return;
                else
                    isFight = true;
            }
            else {

                if (isFight)
                    return;
                else
                    Set_Action(GameManager.ACTION_IDX.FLY, true);
            }
        }
        else if (!isFight && obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.DINO]) || obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.OBSTACLE])) {
            
            // Touching another dino or an obstacle sends it flying in a random direction, unless
            // it is attacking or fighting.
            if (m_iActionIndex.Equals(GameManager.ACTION_IDX.ATTACK) || isFight)
                return;
            else
                Set_Action(GameManager.ACTION_IDX.FLY, true);
        }
    }

    void OnCollisionStay (Collision other) {
        if (isCaught || isPanic || isEndofActions)
            return;

        obj_Collided = other.gameObject;

        if (obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.PLAYER]) || obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.BABY])) {

            // Outside a fight, the dino is eased one unit away from the player at ground height.
            // isMovable is cleared, and Do_Fight sets it again after skipping one chase step.
            if(!isFight){
                isMovable = false;

                //땅에서 이탈
                m_vMoveDirection = myTransform.position - obj_Collided.transform.position;
                m_vMoveDirection.Normalize();

                m_vTargetPosition = m_vMoveDirection + myTransform.position;
                m_vTargetPosition.y = TerrainManager.get_MyHeight(myTransform.position) + m_fOffsetY;
                myTransform.position = Vector3.Lerp(myTransform.position, m_vTargetPosition, 5 * GameManager.m_fDeltaTime);
            }
        }

        // Except while attacking, the dino slides one unit away from the other dino or obstacle at
        // its current height, at a rate of 10 * deltaTime.
        if (obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.DINO]) || obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.OBSTACLE])) {

            //공격 때에는 장애물 부수기
            if(!m_iActionIndex.Equals(GameManager.ACTION_IDX.ATTACK)){

                //무시하기
                m_vMoveDirection = myTransform.position - obj_Collided.transform.position;
                m_vMoveDirection.Normalize();

                m_vTargetPosition = m_vMoveDirection + myTransform.position;
                m_vTargetPosition.y = myTransform.position.y;
                myTransform.position = Vector3.Lerp(myTransform.position, m_vTargetPosition, 10 * GameManager.m_fDeltaTime);
            }
        }
    }

    //땅, 장애물, 군중 등 장애물 조사
    void Check_Obstacles() {        
        // IDLE and LAND switch to a random walk. Ground and airborne moves switch to a random
        // flight unless the dino is fighting. The remaining states are left as they are.
        switch (m_iActionIndex) {

            case GameManager.ACTION_IDX.IDLE:
            case GameManager.ACTION_IDX.LAND:
                Set_Action(GameManager.ACTION_IDX.WALK, true);
                break;
            case GameManager.ACTION_IDX.WALK:
            case GameManager.ACTION_IDX.TAKEOFF:
            case GameManager.ACTION_IDX.FLY:
            case GameManager.ACTION_IDX.GLIDE:
            case GameManager.ACTION_IDX.FALL:

                if(!isFight)
                    Set_Action(GameManager.ACTION_IDX.FLY, true);
                break;
            case GameManager.ACTION_IDX.RUN:
            case GameManager.ACTION_IDX.ATTACK:
            case GameManager.ACTION_IDX.HIT:
            case GameManager.ACTION_IDX.DIE:
            case GameManager.ACTION_IDX.JUMP:
            case GameManager.ACTION_IDX.STATIONARY:

                break;
        }
    }

    //영역안으로 재배치
    void Check_Boundary() {
        // Keeps the dino inside a window from 128 below to 256 above curPosition on each axis;
        // curPosition.y is used as world z. Crossing one edge wraps it just inside the other: with
        // curPosition.x at 0, x 260 becomes -120 and x -130 becomes 250.
        if (myTransform.position.x > TerrainManager.curPosition.x + 256) {
            myTransform.position = new Vector3(TerrainManager.curPosition.x - 128 + 8, myTransform.position.y, myTransform.position.z);
        }
        if (myTransform.position.x < TerrainManager.curPosition.x - 128) {
            myTransform.position = new Vector3(TerrainManager.curPosition.x + 256 - 6, myTransform.position.y, myTransform.position.z);
        }
        if (myTransform.position.z > TerrainManager.curPosition.y + 256) {
            myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y, TerrainManager.curPosition.y - 128 + 8);
        }
        if (myTransform.position.z < TerrainManager.curPosition.y - 128) {
            myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y, TerrainManager.curPosition.y + 256 - 6);
        }
    }

    //EnemyPlayer 발견 -> 공격
    IEnumerator<float> Check_Enemy() {
            // Runs every 0.3 s and stops once the dino is dead, done with its actions or caught.
            while (isAlive) {
            if(isEndofActions || isCaught){
                break;
            }

            m_fDistance = (PlayerManager.pData.myTransJaw.position - myJaw.position).sqrMagnitude;
            if (isFight) {
                //거리 측정
                if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY)) {
                    // During play a fight ends beyond 40 units. After game over any fight ends at
                    // once, and Set_TakeOff lifts the dino off.
                    if (m_fDistance >= 40.0f * 40.0f) {
                        isFight = false;
                        isTookoff = false;
                        Set_TakeOff();
                    }
                }
                else {   // 게임 오버된상태

                    isFight = false;
                    Set_TakeOff();
                }
            }
            else {

                // A fight starts when the squared distance is below three times the squared reach,
                // which is about 1.73 times the reach in units. Out of a fight, the dino regains 1
                // HP per poll, about 3.3 HP per second.
                if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY) && m_fDistance < m_fAttackRange * 3.0f) {
                    isFight = true;
                }

                if (m_fHP < m_fHealth) {
                    m_fHP += 1;
                }
            }

            // On game over, HP refills to m_fHealth.
            if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.GAMEOVER)) {
                if (m_fHP < m_fHealth) {
                    m_fHP = m_fHealth;
                }
            }

            // Within 30 units, a roar makes the dino panic and shows the panic sprite. A shockwave
            // damages it, forces a fight and adds a further 0.3 s wait, after which it checks
            // whether it survived.
            if(m_fDistance < 30.0f * 30.0f){
                
                //도망
                if(!isPanic && PlayerManager.pData.isRoar){
                    isFight = false;
                    isPanic = true;
                    sr_Alarm.enabled = true;
                    sr_Alarm.sprite = spr_Alarm[1]; //도망 스프라이트!
                }

                //쇼크 웨이브
                if(PlayerManager.pData.isShockwave){
                    PlayerManager.set_ShockWaveDamage(this.gameObject);
                    isFight = true;
                    yield return Timing.WaitForSeconds(0.3f);
                    if(!isAlive) break;
                }
            }

            // While visible, the icon follows the dino's XZ offset from the player scaled by 0.67
            // and hides beyond 96 units. It reappears with the appear sound once the dino is
            // within range again. The boundary wrap runs only while the icon is hidden and the
            // dino is still beyond 96 units.
            if(rect_OnTheSensor.gameObject.activeSelf){
                rect_OnTheSensor.localPosition = new Vector2(myTransform.position.x - PlayerManager.pData.myPosition.x, myTransform.position.z - PlayerManager.pData.myPosition.z) * 0.67f;
                if(m_fDistance > Mathf.Pow(96,2))
                    rect_OnTheSensor.gameObject.SetActive(false);
                    
            }else if(m_fDistance < Mathf.Pow(96,2) && isAlive){
                rect_OnTheSensor.gameObject.SetActive(true);
                Play_DinoSnd(GameManager.DinoSnd_Idx.Appear);
            }
            else{

                //해당 구역 밖으로 나감
                Check_Boundary();
            }

            Check_Alarm();
            yield return Timing.WaitForSeconds(0.3f);
        }
    }

    //출발준비
    void Set_TakeOff(){

        // Starts TAKEOFF from any ground, hover or attack state. States that are already airborne
        // or in transition, as well as HIT and DIE, are left unchanged.
        switch(m_iActionIndex){
            case GameManager.ACTION_IDX.HIT:
            case GameManager.ACTION_IDX.DIE:
            case GameManager.ACTION_IDX.TAKEOFF:
            case GameManager.ACTION_IDX.FLY:
            case GameManager.ACTION_IDX.GLIDE:
            case GameManager.ACTION_IDX.LAND:
                break;
            default:
                Set_Action(GameManager.ACTION_IDX.TAKEOFF, false);
                break;
        }
    }

    //주의 표시
    void Check_Alarm(){

        // While shown, the marker copies the camera rotation. It is hidden when the dino is dead
        // or caught, or when it is neither fighting nor panicking. When it is both fighting and
        // panicking, the panic sprite is shown.
        if(sr_Alarm.enabled){

            if(!isAlive || isCaught){
                sr_Alarm.enabled = false;
                return;
            }

            sr_Alarm.transform.rotation = FollowTarget.cameraInfo.myRotation;

            if(!isFight && !isPanic){
                sr_Alarm.enabled = false;
                return;
            }else if(isFight && isPanic){
                sr_Alarm.sprite = spr_Alarm[1];
                sr_Alarm.enabled = true;
                return;
            }

        }else{

            // When hidden, the marker is shown again, and panic takes priority over fighting when
            // choosing the sprite.
            if(isPanic){
                sr_Alarm.enabled = true;
                sr_Alarm.sprite = spr_Alarm[1];
            }
            else if(isFight){
                sr_Alarm.enabled = true;
                sr_Alarm.sprite = spr_Alarm[0];
            }
        }
    }

    void Get_RandomDirection(){

        //랜덤으로 방향 설정
        m_vMoveDirection = myTransform.forward;

        // One of four directions relative to the current facing is chosen, each with 25% chance: 0
        // to 24 right, 25 to 49 left, 50 to 74 back and 75 to 99 forward.
        int rand = Random.Range(0, 100);
        if (rand < 25)
            m_vMoveDirection = myTransform.right;
        else if (rand < 50)
            m_vMoveDirection = -myTransform.right;
        else if (rand < 75)
            m_vMoveDirection = -myTransform.forward;

        //위로 올라갈 준비
        m_fMoveUp = 0;
        // An airborne dino climbs if it is within 10 units of the terrain one unit ahead and
        // descends if it is more than 20 units above the ground below. Otherwise 76 to 99 climbs,
        // 51 to 75 descends and the rest keeps level.
        if(m_iActionIndex.Equals(GameManager.ACTION_IDX.TAKEOFF) || m_iActionIndex.Equals(GameManager.ACTION_IDX.FLY) || m_iActionIndex.Equals(GameManager.ACTION_IDX.GLIDE)){

            float target_height = TerrainManager.get_MyHeight(myTransform.position + myTransform.forward);

            if(myTransform.position.y < target_height + 10){
                m_fMoveUp = 1.0f;
            }else if(myTransform.position.y > TerrainManager.get_MyHeight(myTransform.position) + 20){
                m_fMoveUp = -1.0f;
            }else{
                rand = Random.Range(0, 100);
                if(rand > 75){
                    m_fMoveUp = 1.0f;
                }else if(rand > 50){
                    m_fMoveUp = -1.0f;
                }else{
                    m_fMoveUp = 0;
                }
            }

        }else if(m_iActionIndex.Equals(GameManager.ACTION_IDX.FALL)){
            m_fMoveUp = -2.0f;
        }
        
        m_vMoveDirection.Normalize();
    }
    
    //아날로그에 따라서 조정
    public void Set_MoveDirection(Vector2 newVector, bool isRun) {
        // The stick input becomes an unnormalized XZ direction. Every Set_Action call below passes
        // false, so this direction is not replaced by a random one.
        m_vMoveDirection = new Vector3(newVector.x, 0, newVector.y);

        int rand = Random.Range(0, 100);

        switch (m_iActionIndex) {
            case GameManager.ACTION_IDX.IDLE:
            case GameManager.ACTION_IDX.WALK:
                // With isRun set, a ground dino takes off and an airborne one flies. Otherwise the
                // same random table as in Check_Behavior is used.
                if(isRun)
                    Set_Action(GameManager.ACTION_IDX.TAKEOFF, false);
                else{

                    if (rand > 80)
                        Set_Action(GameManager.ACTION_IDX.WALK, false);
                    else if (rand > 40)
                        Set_Action(GameManager.ACTION_IDX.TAKEOFF, false);
                    else
                        Set_Action(GameManager.ACTION_IDX.IDLE, false);
                }
                break;
            case GameManager.ACTION_IDX.FLY:
            case GameManager.ACTION_IDX.GLIDE:

                if(isRun){
                    Set_Action(GameManager.ACTION_IDX.FLY, false);
                }else{

                    if (rand > 70)
                        Set_Action(GameManager.ACTION_IDX.FLY, false);
                    else if (rand > 30) {
                        if (myTransform.position.y > TerrainManager.get_MyHeight(myTransform.position) + 10.0f)
                            Set_Action(GameManager.ACTION_IDX.GLIDE, false);
                        else if(rand > 50)
                            Set_Action(GameManager.ACTION_IDX.FLY, false);
                        else
                            Set_Action(GameManager.ACTION_IDX.FALL, false);
                    }
                    else
                        Set_Action(GameManager.ACTION_IDX.FALL, false);
                }
                break;
            // Other states are left as they are, so the new direction takes effect only where
            // Do_Move uses it.
            case GameManager.ACTION_IDX.RUN:
            case GameManager.ACTION_IDX.ATTACK:
            case GameManager.ACTION_IDX.HIT:
            case GameManager.ACTION_IDX.DIE:
            case GameManager.ACTION_IDX.JUMP:
            case GameManager.ACTION_IDX.TAKEOFF:
            case GameManager.ACTION_IDX.STATIONARY:
            case GameManager.ACTION_IDX.FALL:
                break;
        }
    }

    void Play_DinoSnd(GameManager.DinoSnd_Idx _idx){
        // The sound enum is mapped through GameManager.m_DinoSndIdx into audioClips. Each call
        // replaces whatever is playing on the single AudioSource added in Awake.
        m_AudioSource.clip = audioClips[GameManager.m_DinoSndIdx[_idx]];
        m_AudioSource.Play();
    }
}

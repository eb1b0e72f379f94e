/*
 * Drives one dinosaur's AI. Awake scales its stats from the saved level, and Start hooks myUpdate
 * into GameManager.dinoUpdater and starts two MEC coroutines. Check_Enemy runs every 0.3 s: it
 * measures the squared horizontal distance to the target, starts or drops fights, reacts to roar
 * and shockwave, and moves the sensor icon. Check_Behavior runs every second and picks wander
 * actions. Each frame myUpdate moves the body through Do_DinoActions or Do_Fight and handles
 * death. Set_Action is the only place that resets m_fTime_Action and the animator flags, and every
 * timing check depends on that reset.
 */
using System.Collections.Generic;
using UnityEngine;
using MEC;

public class DinoActions : MonoBehaviour
{
	// 고유 정보
	public GameManager.DINO_IDX		m_iDinoType;

	// 운동력
	public bool 					isTwofeets, isTailAttack, isJumping;
	public bool						isAlive, isFight, isCaught, isPack, isPanic;
	public float 					m_fHP, m_fRunSpeed, m_fWalkSpeed;
	/// <summary>
	/// m_fAttackRange is scaled by body size in Awake and then squared in Start. After Start it is
	/// compared only with squared distances.
	/// </summary>
	public float					m_fDamage, m_fAttackRange, m_fAttackTime, m_fOffsetY;
	public float					m_fBiteTime;
	public Transform				myJaw, myHead;

	public Sprite[]					spr_Alarm;

	public AudioClip[]				audioClips;

	/// <summary>
	/// Current action. It is changed only through Set_Action, so m_fTime_Action always counts from
	/// the last change.
	/// </summary>
	public GameManager.ACTION_IDX 	m_iActionIndex;

	public RectTransform			rect_OnTheSensor;

	/// <summary>
	/// m_fHealth holds the HP value after level scaling and is the cap for regeneration.
	/// m_fDistance is a squared horizontal distance, written by Check_Enemy.
	/// </summary>
	public float					m_fHealth, m_fDistance;
	public int						m_iLevel;

	/// <summary>
	/// Current fight target and the transform used to aim at it. Several paths fall back to the
	/// player's object when these are null.
	/// </summary>
	private GameObject 				obj_HoldedOne, obj_Collided;
	private Transform 				trans_HoldedOne, myTransform;

	private ActionFightBack			action_FightBack;
	private AudioSource				m_AudioSource;
	private Animator				m_Animator;
	private SpriteRenderer			sr_Alarm;

	private Vector3					m_vMoveDirection, m_vTargetPosition;
	private float					m_fTargetAngle;
	/// <summary>
	/// m_fTime_Action is the number of seconds since the last Set_Action call. m_fHeadAngle is the
	/// pitch applied while turning.
	/// </summary>
	private float					m_fTime_Action, m_fHeadAngle;
	/// <summary>
	/// While isMovable is false, Do_Move and Do_Fight skip one frame of their own movement and set
	/// it back to true, so collision pushback is not overwritten in that frame.
	/// </summary>
	private bool					isMovable, isBitten, isStepBack, isEndofActions;
	private bool					isJumped, isGoingUp; // 공중 공격 전용

	void Awake()
	{
		isAlive = true;
		isCaught = false;
		isMovable = true;

		isJumped = false; // 공중 공격 전용
		isGoingUp = false;

		myTransform = transform;
		m_Animator = GetComponentInChildren<Animator>();
		m_AudioSource = gameObject.AddComponent<AudioSource>();

		// 개체 랜덤화
		float 	range = GameManager.savedGame.Level * 0.2f;
		// Unity's integer Random.Range excludes its upper bound. At saved level 20, range is 4, so
		// the level falls in 16..23 before clamping to 1..100.
		m_iLevel = Random.Range( GameManager.savedGame.Level - (int)range, GameManager.savedGame.Level + (int)range );
		if( m_iLevel < 1 ) m_iLevel = 1;
		if( m_iLevel > 100 ) m_iLevel = 100;
		// Each level adds 5% to size, capped at double. Level 10 gives 1.5, and level 20 and above
		// give 2.0.
		float	sizeScale = 1.0f + ( m_iLevel * 0.05f );
		if( sizeScale > 2.0f ) sizeScale = 2.0f;

		myTransform.localScale *= sizeScale;
		// Attack range grows with body size here and is squared later in Start, so this must
		// happen first.
		m_fAttackRange *= sizeScale;

		// 강도 조절
		m_fHP *= 1.0f + (0.05f * GameManager.savedGame.Level);
		m_fDamage *= 1.0f + (0.05f * GameManager.savedGame.Level);
		m_fWalkSpeed *= 1.0f + (0.005f * GameManager.savedGame.Level);
		m_fRunSpeed *= 1.0f + (0.005f * GameManager.savedGame.Level);
		// The scaled HP becomes the ceiling for regeneration in Check_Enemy and for the full heal
		// on game over.
		m_fHealth = m_fHP;

		// A child object named "Mark_Alarm" with a SpriteRenderer must exist, and spr_Alarm needs
		// at least two entries: index 0 is used on hit and index 1 on panic.
		sr_Alarm = myTransform.Find("Mark_Alarm").GetComponent<SpriteRenderer>();
		sr_Alarm.sprite = spr_Alarm[0];
		sr_Alarm.enabled = false;

		GetComponent<DinoHandler>().Get_DinoScript(0);
	}

	void Start()
	{
		if(isTwofeets) {
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.LEFT], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RIGHT], false);
		}
		
		if(isJumping) {
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.JUMP], false);
		}

		Set_Action(GameManager.ACTION_IDX.IDLE);
		
		m_fTime_Action = 0.0f;
		// Snaps the body onto the terrain height plus its own vertical offset.
		myTransform.position = new Vector3(myTransform.position.x, TerrainManager.get_MyHeight(myTransform.position) + m_fOffsetY, myTransform.position.z);
		m_fHeadAngle = 0.0f;
		action_FightBack = myJaw.GetComponent<ActionFightBack>();

		isFight = false;
		isPanic = false;
		isEndofActions = false;

		// 센서에 표시하기 위해서, 센서에 이미지 추가함
		rect_OnTheSensor = DinoSensorCtrl.create_DinoImage(m_iDinoType, 
									myTransform.position.x - PlayerManager.pData.myPosition.x,
									myTransform.position.z - PlayerManager.pData.myPosition.z);
		// The icon stays hidden until Check_Enemy finds the player within range.
		rect_OnTheSensor.gameObject.SetActive(false);

		// 거리 판정용으로 사용하기 위하여, 미리 제곱을 해둠
		m_fAttackRange *= m_fAttackRange;

		// From here on, GameManager calls myUpdate. The death branch removes it again.
		GameManager.dinoUpdater += myUpdate;

		obj_HoldedOne = PlayerManager.pData.myTransform.gameObject;
		trans_HoldedOne = PlayerManager.pData.myTransJaw;

		// Both coroutines end on their own once isAlive is false or isEndofActions is set.
		Timing.RunCoroutine(Check_Enemy());
		Timing.RunCoroutine(Check_Behavior());
	}

	void myUpdate()
	{
		m_fTime_Action += GameManager.m_fDeltaTime;

		// Runs before the alive check. Once death or capture sets isEndofActions, per-action
		// movement stops.
		if( !isEndofActions ) Do_DinoActions();

		if( !isAlive ) return;

		// The death sequence runs once: it sets isAlive to false and unsubscribes myUpdate, and
		// Do_Die then takes over the sinking and destruction.
		if( m_fHP <= 0.0f ) {
			if(sr_Alarm.enabled) sr_Alarm.enabled = false;
			action_FightBack.enabled = false;
			myJaw.gameObject.SetActive(false);
			isAlive = false;
			isFight = false;
			isEndofActions = true;
			
			Set_Action(GameManager.ACTION_IDX.DIE);
			GetComponentInChildren<SkinChanger>().Dissolve();

			Play_DinoSnd(GameManager.DinoSnd_Idx.Die);
			
			Timing.RunCoroutine(Do_Die(), Segment.LateUpdate);

			// Only a dinosaur outside a pack reports its type to GameManager when it dies.
			if( !isPack ) GameManager.set_DinoInfo(m_iDinoType);
			
			GameManager.dinoUpdater -= myUpdate;

			Destroy(rect_OnTheSensor.gameObject);
			GetComponent<Rigidbody>().isKinematic = true;
		} else {
			// '기다려' 명령에 잡혔을 경우
			if( isCaught ) {
				// A caught dinosaur that is still alive 2.4 s after its last action change is
				// unparented and has its HP set to 0, so the death branch runs on the next frame.
				if( m_fTime_Action > 2.4f ) {
					Debug.Log("I am caught but still alive: " + name + ", action = " + m_iActionIndex + ", hp = " + m_fHP);
					myTransform.SetParent(null);
					m_fHP = 0f;
				}
			} else if( isPanic ) { // 플레이어의 울음소리에 겁먹었을 경우
				// Panic starts with Set_Action(HIT), which resets the timer, so panic lasts for
				// PlayerManager.m_fRoarLast seconds.
				if( m_fTime_Action > PlayerManager.m_fRoarLast ) {
					isPanic = false;
					sr_Alarm.enabled = false;
				}
			} else if( isFight ) { // 공격준비 상태일 경우
				if( m_iActionIndex.Equals(GameManager.ACTION_IDX.HIT) == false ) {
					// 플레이어가 '기다려' 쓰는 경우, 또는
					// 심벌이나 용각류는 공격을 피함
					if( PlayerManager.pData.isInvincible || m_iDinoType.Equals(GameManager.DINO_IDX.MAIASAURA) || m_iDinoType.Equals(GameManager.DINO_IDX.PARASAUROLOPHUS) ) {
						// Fleeing types, or any type while the player is invincible, re-aim away
						// from the player only when they are not yet running or have run for more
						// than 3 s. This refreshes the direction without restarting RUN, and its
						// timer, every frame.
						if( !m_iActionIndex.Equals(GameManager.ACTION_IDX.RUN) || m_fTime_Action > 3.0f ) {
							m_vMoveDirection = myTransform.position - PlayerManager.pData.myPosition;
							m_vMoveDirection.Normalize();
							Set_Action(GameManager.ACTION_IDX.RUN);
						}
					} else {
						Do_Fight();
					}
				}
			}
		}
	}

	IEnumerator<float> Check_Behavior()
	{
		// Checks once per second. After 5 s with no new action and no fight, panic or capture, it
		// picks a new action for dinosaurs outside a pack.
		while( isAlive ) {
			if( isEndofActions ) break;

			if( (m_fTime_Action >= 5.0f) && !isFight && !isPanic && !isCaught ) {
				m_fTime_Action = 0.0f;
				// 리더가 아니면 무리의 리더가 행동지시 내림
				if( !isPack ) {
					// 플레이어와 가까운 곳에 있다면
					if( rect_OnTheSensor.gameObject.activeSelf ) {
						// rand 61..99 gives WALK (39%), 41..60 gives RUN (20%) and 0..40 gives
						// IDLE (41%).
						int rand = Random.Range( 0, 100 );
						Get_RandomDirection();
						if( rand > 60 ) Set_Action(GameManager.ACTION_IDX.WALK);
						else if( rand > 40 ) Set_Action(GameManager.ACTION_IDX.RUN);
						else Set_Action(GameManager.ACTION_IDX.IDLE);
					} else if( m_fDistance > 14400f ) { // 플레이어와 멀리 떨어졌다면, 플레이어쪽으로 뛰어가기
						m_vMoveDirection = PlayerManager.pData.myPosition - myTransform.position;
						m_vMoveDirection.Normalize();
						Set_Action(GameManager.ACTION_IDX.RUN);
					} else if( !m_iActionIndex.Equals(GameManager.ACTION_IDX.IDLE) ) {
						Set_Action(GameManager.ACTION_IDX.IDLE);
					}
				}
			}

			yield return Timing.WaitForSeconds(1f);
		}
	}

	void Get_RandomDirection()
	{
		// Forward is the default and is kept when rand is 75..99. Each of the four directions gets
		// 25%.
		m_vMoveDirection = myTransform.forward;
		int rand = Random.Range( 0, 100 );
		if( rand < 25 ) m_vMoveDirection = myTransform.right;
		else if( rand < 50 ) m_vMoveDirection = -myTransform.right;
		else if( rand < 75 ) m_vMoveDirection = -myTransform.forward;
		m_vMoveDirection.Normalize();
	}

	void Do_DinoActions()
	{
		// A caught dinosaur walks once, plays the die sound and ends all actions. isEndofActions
		// stops this method from running again.
		if (isCaught == true) {
			Set_Action(GameManager.ACTION_IDX.WALK);
			Play_DinoSnd(GameManager.DinoSnd_Idx.Die);
			isEndofActions = true;
			if(sr_Alarm.enabled) sr_Alarm.enabled = false;
		} else {
			if( m_iActionIndex.Equals(GameManager.ACTION_IDX.IDLE) ) {
				Set_Stable();
			} else if( m_iActionIndex.Equals(GameManager.ACTION_IDX.HIT) ) {
				Set_Stable();
				// HIT holds the dinosaur in place until 3 s pass, HP runs out or the game leaves
				// PLAY.
				if(m_fHP <= 0f || m_fTime_Action >= 3f || !GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY)) {
					sr_Alarm.enabled = false;
					Set_Action(GameManager.ACTION_IDX.IDLE);
				}
			} else if( m_iActionIndex.Equals(GameManager.ACTION_IDX.WALK) ) {
				// ATTACK, JUMP and DIE get no movement here. Do_Fight or Do_Die moves the body in
				// those actions.
				Do_Move(m_fWalkSpeed);
			} else if( m_iActionIndex.Equals(GameManager.ACTION_IDX.RUN) ) {
				Do_Move(m_fRunSpeed);
		    }
		}
		
		return;
	}

	void Set_Stable()
	{
		m_vTargetPosition = new Vector3(myTransform.position.x, TerrainManager.get_MyHeight(myTransform.position) + m_fOffsetY, myTransform.position.z);
        // Eases the body toward ground height at a rate of m_fWalkSpeed per second.
        myTransform.position = Vector3.Lerp(myTransform.position, m_vTargetPosition, m_fWalkSpeed * GameManager.m_fDeltaTime);
		
		m_fTargetAngle = myTransform.eulerAngles.y;
        // Keeps only the yaw, so any pitch left from an attack head angle eases back to level.
        myTransform.rotation = Quaternion.Slerp ( myTransform.rotation, Quaternion.Euler(0f, m_fTargetAngle, 0f), m_fWalkSpeed * GameManager.m_fDeltaTime);
	}

	void Do_Fight()
	{
		// Falls back to the player's transform as the fight target.
		if( obj_HoldedOne == null || trans_HoldedOne == null ) {
			obj_HoldedOne = PlayerManager.pData.myTransform.gameObject;
			trans_HoldedOne = PlayerManager.pData.myTransform;
		}
		
		m_vMoveDirection = trans_HoldedOne.position - myHead.position;
		m_vMoveDirection.Normalize();

		// Right after a RUN starts, the first second is spent only re-aiming, which keeps the run
		// from being overridden at once.
		if( m_iActionIndex.Equals(GameManager.ACTION_IDX.RUN) && m_fTime_Action < 1.0f ) return;

		// 목표물에게 거리가 가까워지면, 뒤로 걸음
		if( m_fDistance < m_fAttackRange * 0.5f ) {
			isStepBack = true;
		}

		// 공격중이면, 이동 막음
		if( isMovable ) {
			m_fTargetAngle = myTransform.eulerAngles.y;
			m_vTargetPosition = myTransform.position;

			// Backs off 0.3 units per frame target along the reverse of forward, kept on the
			// ground.
			if( isStepBack && !isJumped ) {

				m_vTargetPosition -= myTransform.forward * 0.3f;
				m_vTargetPosition.y = TerrainManager.get_MyHeight(m_vTargetPosition) + m_fOffsetY;
				myTransform.position = Vector3.Lerp( myTransform.position, m_vTargetPosition, m_fWalkSpeed * GameManager.m_fDeltaTime );

			} else if( isJumped ) {

				if( isGoingUp ) {
					// Rising phase of a jump: climbs forward and up until it is 2 units above
					// ground or 1 s has passed, then bites if the target is in range.
					if( myTransform.position.y < TerrainManager.get_MyHeight(myTransform.position) + m_fOffsetY + 2.0f && m_fTime_Action < 1.0f ) {
						m_vTargetPosition += (myTransform.forward + (Vector3.up * 0.8f)) * 0.8f;
					} else {
						if( !m_iActionIndex.Equals(GameManager.ACTION_IDX.ATTACK) && m_fDistance < m_fAttackRange ) {
							isGoingUp = false;
							m_vTargetPosition.y += 1.0f;
							Set_Action(GameManager.ACTION_IDX.ATTACK);
						} else isGoingUp = false;
					}
				} else {
					// After 0.5 s it descends forward and down. Landing within 0.5 units of
					// ground, or running past m_fAttackTime, returns it to IDLE, which also clears
					// isJumped.
					if( m_fTime_Action > 0.5f ) {
						m_vTargetPosition += myTransform.forward - Vector3.up;
						if( myTransform.position.y < TerrainManager.get_MyHeight(myTransform.position) + m_fOffsetY + 0.5f || m_fTime_Action > m_fAttackTime ) {
							m_vTargetPosition.y = TerrainManager.get_MyHeight(myTransform.position) + m_fOffsetY;
							isJumped = false;
							Set_Action(GameManager.ACTION_IDX.IDLE);
						}
					}
				}

				myTransform.position = Vector3.Lerp( myTransform.position, m_vTargetPosition, m_fRunSpeed * GameManager.m_fDeltaTime);

			} else {

				// Plain chase: steps toward the target unless stepping back, then keeps to ground
				// height.
				m_vMoveDirection = trans_HoldedOne.position - myHead.position;
				m_vMoveDirection.Normalize();

				if( !isStepBack ) m_vTargetPosition += m_vMoveDirection;
				
				m_vTargetPosition.y = TerrainManager.get_MyHeight(m_vTargetPosition) + m_fOffsetY;
				myTransform.position = Vector3.Lerp( myTransform.position, m_vTargetPosition, m_fWalkSpeed * GameManager.m_fDeltaTime );

			}

			// 공격 각도 정하기
			m_fTargetAngle = Mathf.Atan2(m_vMoveDirection.x, m_vMoveDirection.z) * Mathf.Rad2Deg;
			// Atan2(x, z) gives yaw in -180..180. Negative values are moved into 0..360, so a
			// direction of (-1, 0, 0) gives 270.
			if( m_fTargetAngle < 0.0f ) m_fTargetAngle += 360.0f;
			// Tail attackers stop turning inside 0.4 of the squared range, so the tail stays
			// toward the target.
			if( !isTailAttack || m_fDistance > m_fAttackRange * 0.4f ) myTransform.rotation = Quaternion.Slerp ( myTransform.rotation, Quaternion.Euler(m_fHeadAngle, m_fTargetAngle, 0f), 2f * GameManager.m_fDeltaTime);
		} else {
			isMovable = true;
		}

		// The bite lands at most once per ATTACK, since isBitten is cleared only in
		// Set_Action(ATTACK). It needs m_fBiteTime to have passed, the jaw's ActionFightBack to
		// have flagged contact, and the player not jumping.
		if( !isBitten && (m_fTime_Action >= m_fBiteTime) ) {
			if( action_FightBack.isAttack && !PlayerManager.pData.isJumping ) {
				isBitten = true;
				action_FightBack.isAttack = false;
				Play_DinoSnd(GameManager.DinoSnd_Idx.Impact);

				// When the damage call returns false, the dinosaur drops the fight, returns to
				// IDLE, shows blood at the jaw and skips the action choice below. The last
				// argument is false only for COMPSOGNATHUS.
				if( !obj_HoldedOne.GetComponent<PlayerDamageCtrl>().get_DamageFromDino(m_fDamage, m_fAttackRange, m_fDistance, myJaw.position, !m_iDinoType.Equals(GameManager.DINO_IDX.COMPSOGNATHUS)) ) {
					obj_HoldedOne = PlayerManager.pData.myTransform.gameObject;
					trans_HoldedOne = PlayerManager.pData.myTransform;
					Set_Action(GameManager.ACTION_IDX.IDLE);
					isFight = false;

					PlayerManager.set_BloodEffect(myJaw);
					return;
				}
			} else action_FightBack.isAttack = false;
		}

		if( isJumped ) {
			isStepBack = false;
			if( !m_iActionIndex.Equals(GameManager.ACTION_IDX.ATTACK) && m_fDistance < m_fAttackRange ) {
				isStepBack = true;
				Set_Action(GameManager.ACTION_IDX.ATTACK);
			}
		} else {
			// Picks the next attack step only after the current action has lasted m_fAttackTime
			// plus 0.3 s. Jumpers bite in range, jump within 1.5 times the squared range and
			// otherwise run.
			if( m_fTime_Action >= m_fAttackTime + 0.3f ) {
				if( isJumping ) {
					if( m_fDistance <= m_fAttackRange ) {
						Set_Action(GameManager.ACTION_IDX.ATTACK);
					} else if( m_fDistance < m_fAttackRange*1.5f ) {
						Set_Action(GameManager.ACTION_IDX.JUMP);
					} else if( !m_iActionIndex.Equals(GameManager.ACTION_IDX.RUN) ) {
						Set_Action(GameManager.ACTION_IDX.RUN);
					}
				} else {
					if( m_fDistance <= m_fAttackRange ) {
						Set_Action(GameManager.ACTION_IDX.ATTACK);
					} else {
						Set_Action(GameManager.ACTION_IDX.RUN);
					}
				}
			}
		}
	}

	void Do_Move(float m_Speed)
	{
		// A collision cleared isMovable, so this frame's movement is skipped and normal movement
		// resumes on the next frame.
		if( !isMovable ) {
			isMovable = true;
			return;
		}

		m_fTargetAngle = Mathf.Atan2(m_vMoveDirection.x, m_vMoveDirection.z) * Mathf.Rad2Deg;
		if( m_fTargetAngle < 0.0f ) m_fTargetAngle += 360.0f;
		// Turns toward m_vMoveDirection at a slerp factor of 2 per second but moves along the
		// current forward, so direction changes show as curves.
		myTransform.rotation = Quaternion.Slerp ( myTransform.rotation, Quaternion.Euler(m_fHeadAngle, m_fTargetAngle, 0f), 2f * GameManager.m_fDeltaTime);

		m_vTargetPosition = myTransform.position + myTransform.forward;
		m_vTargetPosition.y = TerrainManager.get_MyHeight(myTransform.position) + m_fOffsetY;
		myTransform.position = Vector3.Lerp(myTransform.position, m_vTargetPosition, m_Speed * GameManager.m_fDeltaTime);
	}

	IEnumerator<float> Do_Die()
	{
		// Runs on the LateUpdate segment, after myUpdate has unsubscribed. The timer starts at 0
		// from Set_Action(DIE).
		while( Application.isPlaying ) {
			m_fTime_Action += GameManager.m_fDeltaTime;

			if( !m_iActionIndex.Equals( GameManager.ACTION_IDX.DIE ) ) {
				Debug.LogWarning("I am not dead: " + m_fTime_Action + ", " + m_iActionIndex);
				Set_Action(GameManager.ACTION_IDX.DIE);
			}

			// For 0..5 s it falls at 10 units/s down to ground height, from 5 to 10 s it sinks 0.5
			// units/s into the ground, and after 10 s it destroys the object.
			if( m_fTime_Action > 10.0f ) {
				Destroy(gameObject);
				break;
			} else if( m_fTime_Action > 5.0f ) {
				myTransform.position -= Vector3.up * GameManager.m_fDeltaTime * 0.5f;
			} else {
				if( myTransform.position.y > TerrainManager.get_MyHeight(myTransform.position) + m_fOffsetY ) {
					myTransform.position -= Vector3.up * GameManager.m_fDeltaTime * 10f;
				}
			}
			
			yield return Timing.WaitForSeconds(GameManager.m_fDeltaTime);
		}
	}

	public void Set_Action(GameManager.ACTION_IDX _action)
	{
		// Every caller relies on this reset. The timers in myUpdate, Do_Fight, Check_Behavior and
		// Do_Die all measure from here.
		m_fTime_Action = 0.0f;
		m_iActionIndex = _action;

		switch(m_iActionIndex)
		{
		case GameManager.ACTION_IDX.IDLE:
			m_fHeadAngle = 0.0f;

			// Entering IDLE always ends any airborne attack.
			if( isJumped ) isJumped = false;

			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.WALK], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RUN], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.HIT], false);

			if(isTwofeets) {
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.LEFT], false);
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RIGHT], false);
			}

			if(isJumping) {
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.JUMP], false);
			}
			break;
		case GameManager.ACTION_IDX.WALK:
			m_fHeadAngle = 0.0f;
            m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RUN], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.WALK], true);

			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);

			if(isJumping) {
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.JUMP], false);
			}
			break;
		case GameManager.ACTION_IDX.RUN:
			m_fHeadAngle = 0.0f;
            m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RUN], true);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.WALK], false);

			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);

			if(isJumping) {
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.JUMP], false);
			}
			break;
		case GameManager.ACTION_IDX.ATTACK:
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.WALK], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RUN], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], true);

			if( isJumped ) m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.JUMP], true);
			else if( !isTailAttack ) {
				// Pitches the head from the height gap to the target, clamped to ±30°. A jaw 5
				// units above the target gives (5-2)*10 = 30, and 1 unit above gives -10.
				m_fHeadAngle = (myJaw.position.y - obj_HoldedOne.transform.position.y - 2.0f) * 10f;
				if( m_fHeadAngle > 30.0f ) m_fHeadAngle = 30.0f;
				else if( m_fHeadAngle < -30.0f ) m_fHeadAngle = -30.0f;
			}

			if(isTwofeets) {
				// Two-footed dinosaurs that do not jump pick a left, right or straight bite from
				// the target's bearing.
				if(!isJumping) Set_Attack();
			}

		    isBitten = false;
		    Play_DinoSnd(GameManager.DinoSnd_Idx.Attack);
			break;
		case GameManager.ACTION_IDX.HIT:
			m_fHeadAngle = 0.0f;
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.WALK], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RUN], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.HIT], true);
			
			if(isJumping) {
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.JUMP], false);
			}

			// HIT clears panic, so Check_Enemy sets isPanic only after calling this.
			if( isPanic ) isPanic = false;

			sr_Alarm.enabled = true;
			sr_Alarm.sprite = spr_Alarm[0];
			action_FightBack.isAttack = false;
			break;
		case GameManager.ACTION_IDX.DIE:
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.WALK], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RUN], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.HIT], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.DIE], true);
			break;
		case GameManager.ACTION_IDX.JUMP:
			// 공중 공격 전용
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.WALK], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RUN], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.HIT], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.JUMP], true);

			// These two flags drive the rising and falling phases in Do_Fight.
			isJumped = true;
			isGoingUp = true;
			break;
		}
	}

	void Set_Attack()
	{
		// Only obj_HoldedOne is checked, and the fallback aims at the player's jaw transform.
		if( obj_HoldedOne == null ) {
			obj_HoldedOne = PlayerManager.pData.myTransform.gameObject;
			trans_HoldedOne = PlayerManager.pData.myTransJaw;
		} 
		m_vMoveDirection = trans_HoldedOne.position - myHead.position;
		m_vMoveDirection.Normalize();

		m_fTargetAngle = Mathf.Atan2(m_vMoveDirection.x, m_vMoveDirection.z) * Mathf.Rad2Deg;
		if( m_fTargetAngle < 0.0f ) m_fTargetAngle += 360.0f;
		// Relative bearing in 0..360. Facing 0 with the target at 90 gives 90, which sets LEFT.
		float _angle = m_fTargetAngle - myTransform.eulerAngles.y;
		if( _angle < 0.0f ) _angle += 360.0f;

		int _idx = 0;
		// Within 30° either side of forward both flags are cleared. 30..180 picks LEFT and
		// 180..330 picks RIGHT.
		if( _angle > 30.0f && _angle < 330.0f ) {
			if( _angle < 180.0f ) _idx = 1;
			else _idx = 2;
		}

		if( _idx.Equals(1) ) {
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.LEFT], true);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RIGHT], false);
		} else if( _idx.Equals(2) ) {
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RIGHT], true);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.LEFT], false);
		} else {
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RIGHT], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.LEFT], false);
		}
	}

	void OnCollisionEnter(Collision other)
	{
		// Captured, panicking or finished dinosaurs ignore contacts.
		if( isCaught || isPanic || isEndofActions ) return;

		obj_Collided = other.gameObject;
		if( obj_Collided.CompareTag (GameManager.tagStrings[(int)GameManager.TAG.PLAYER]) 
			|| obj_Collided.CompareTag (GameManager.tagStrings[(int)GameManager.TAG.BABY]) ) {
			// Outside PLAY, a dinosaur not in a pack runs off in a random direction instead of
			// fighting.
			if( GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY) == false ) {
				if( !isPack ) {
					isJumped = false;
					Get_RandomDirection();
					Set_Action(GameManager.ACTION_IDX.RUN);
				}
			} else {
				// A touched player or baby becomes the fight target unless this dinosaur is
				// mid-jump or stunned. The two fleeing types are marked as fighting but never
				// start ATTACK here.
				if( !isJumped && !m_iActionIndex.Equals(GameManager.ACTION_IDX.HIT) ) {
					obj_HoldedOne = obj_Collided;
					trans_HoldedOne = obj_Collided.transform;
					isFight = true;
					if( !m_iDinoType.Equals(GameManager.DINO_IDX.MAIASAURA) && !m_iDinoType.Equals(GameManager.DINO_IDX.PARASAUROLOPHUS) &&
						!m_iActionIndex.Equals(GameManager.ACTION_IDX.ATTACK) ) Set_Action(GameManager.ACTION_IDX.ATTACK);
				}
			}
		} else if( isMovable && !isPack && !isFight ) {
			// 장애물은 피함
			if( obj_Collided.CompareTag (GameManager.tagStrings[(int)GameManager.TAG.DINO]) || obj_Collided.CompareTag (GameManager.tagStrings[(int)GameManager.TAG.OBSTACLE]) ) {
				if( !m_iActionIndex.Equals(GameManager.ACTION_IDX.HIT) && !m_iActionIndex.Equals(GameManager.ACTION_IDX.ATTACK) ) {
					// Clearing isMovable skips one frame of Do_Move before the new random RUN
					// takes effect.
					isMovable = false;
					isJumped = false;
					Get_RandomDirection();
					Set_Action(GameManager.ACTION_IDX.RUN);
				}
			}
	    }
	}

	void OnCollisionStay(Collision other)
	{
		if( isCaught || isPanic || isEndofActions ) return;

		obj_Collided = other.gameObject;
		if( obj_Collided.CompareTag (GameManager.tagStrings[(int)GameManager.TAG.PLAYER]) 
			|| obj_Collided.CompareTag (GameManager.tagStrings[(int)GameManager.TAG.BABY]) ) {
			if( GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY) == false ) {
				if( !isPack ) {
					isJumped = false;
					isMovable = false;
					// Pushes away from the contact point, one unit per target step, kept on the
					// ground. The rate is 5 per second outside PLAY and 2.5 per second in PLAY.
					m_vMoveDirection = myTransform.position - obj_Collided.transform.position;
					m_vMoveDirection.Normalize();
					m_vTargetPosition = m_vMoveDirection + myTransform.position;
					m_vTargetPosition.y = TerrainManager.get_MyHeight(myTransform.position) + m_fOffsetY;
					myTransform.position = Vector3.Lerp( myTransform.position, m_vTargetPosition, 5f * GameManager.m_fDeltaTime );
				}
			} else {
				if( !isJumped ) {
					isMovable = false;
					m_vMoveDirection = myTransform.position - obj_Collided.transform.position;
					m_vMoveDirection.Normalize();
					m_vTargetPosition = m_vMoveDirection + myTransform.position;
					m_vTargetPosition.y = TerrainManager.get_MyHeight(myTransform.position) + m_fOffsetY;
					myTransform.position = Vector3.Lerp( myTransform.position, m_vTargetPosition, 2.5f * GameManager.m_fDeltaTime );
				}
			}
		} else if( obj_Collided.CompareTag (GameManager.tagStrings[(int)GameManager.TAG.DINO]) || obj_Collided.CompareTag (GameManager.tagStrings[(int)GameManager.TAG.OBSTACLE]) ) {
			// 장애물도 피함
			if( !m_iActionIndex.Equals(GameManager.ACTION_IDX.ATTACK) ) {
				// Other dinosaurs and obstacles push it away too, except during ATTACK.
				isMovable = false;
				m_vMoveDirection = myTransform.position - obj_Collided.transform.position;
				m_vMoveDirection.Normalize();
				m_vTargetPosition = m_vMoveDirection + myTransform.position;
				m_vTargetPosition.y = TerrainManager.get_MyHeight(myTransform.position) + m_fOffsetY;
				myTransform.position = Vector3.Lerp( myTransform.position, m_vTargetPosition, 5f * GameManager.m_fDeltaTime );
			}
	    }
	}

	void Check_Boundary()
	{
		// Wraps the dinosaur within a window around TerrainManager.curPosition, whose y is used as
		// world z. Going past +256 moves it to -120, and going below -128 moves it to +250.
		if( myTransform.position.x > TerrainManager.curPosition.x + 256.0f ) myTransform.position = new Vector3(TerrainManager.curPosition.x - 120f, myTransform.position.y, myTransform.position.z);
		if( myTransform.position.x < TerrainManager.curPosition.x - 128.0f ) myTransform.position = new Vector3( TerrainManager.curPosition.x + 250.0f, myTransform.position.y, myTransform.position.z);
		if( myTransform.position.z > TerrainManager.curPosition.y + 256.0f ) myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y, TerrainManager.curPosition.y - 120f);
		if( myTransform.position.z < TerrainManager.curPosition.y - 128.0f ) myTransform.position = new Vector3( myTransform.position.x, myTransform.position.y, TerrainManager.curPosition.y + 250.0f);
	}

	IEnumerator<float> Check_Enemy()
	{
		while( isAlive ) {
			// Ticks every 0.3 s. A shockwave adds another 0.3 s.
			if( isEndofActions || isCaught ) break;

			if( isFight ) {
				if( obj_HoldedOne == null ) {
					obj_HoldedOne = PlayerManager.pData.myTransform.gameObject;
					trans_HoldedOne = PlayerManager.pData.myTransJaw;
				}

				// Squared horizontal distance from the head to the target, matching the squared
				// m_fAttackRange.
				m_fDistance = (new Vector2( trans_HoldedOne.position.x - myHead.position.x, trans_HoldedOne.position.z - myHead.position.z)).sqrMagnitude;

				if( GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY) ) {
					// Outside a pack, a fight is dropped beyond 40 units (a squared distance of
					// 1600).
					if( m_fDistance > 1600.0f && !isPack ) {
						isFight = false;
						m_fHeadAngle = 0.0f;
						Set_Action(GameManager.ACTION_IDX.IDLE);
					}
				} else {
					if( !isPack ) {
						isFight = false;
						Get_RandomDirection();
						Set_Action(GameManager.ACTION_IDX.WALK);
					}
					obj_HoldedOne = PlayerManager.pData.myTransform.gameObject;
					trans_HoldedOne = PlayerManager.pData.myTransform;
				}
			} else {
				if( isJumped ) {
					isJumped = false;
					Set_Action(GameManager.ACTION_IDX.IDLE);
				}

				// Not fighting: measures to the player and engages within twice the squared range,
				// about 1.41 times the real range.
				m_fDistance = new Vector2( PlayerManager.pData.myPosition.x - myHead.position.x, PlayerManager.pData.myPosition.z - myHead.position.z).sqrMagnitude;
				if( GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY) ) {
					if( m_fDistance < m_fAttackRange * 2f ) {
						isFight = true;
						isStepBack = false;
					}

					// 체력 복구
					if( m_fHP < m_fHealth ) m_fHP += 1f;
				}
			}

			if( GameManager.m_iGameState.Equals(GameManager.GAME_STATE.GAMEOVER) ) {
				// On game over every surviving dinosaur is fully healed.
				if( m_fHP < m_fHealth ) m_fHP = m_fHealth;
				if( sr_Alarm.enabled ) {
					sr_Alarm.enabled = false;
				}
			}

			// 플레이어 울음소리와 충격파
			if( m_fDistance < 900.0f ) {
				if( !isPanic && PlayerManager.pData.isRoar ) {
					isFight = false;
					Set_Action(GameManager.ACTION_IDX.HIT);
					isPanic = true;
					sr_Alarm.enabled = true;
					sr_Alarm.sprite = spr_Alarm[1];
				}

				if( PlayerManager.pData.isShockwave ) {
					// A shockwave deals damage on every tick in reach and pushes the dinosaur
					// toward fighting unless it is panicking.
					PlayerManager.set_ShockWaveDamage(gameObject);
					if( !isPanic ) isFight = true;
					yield return Timing.WaitForSeconds(0.3f);
				}
			}

			if( rect_OnTheSensor != null ) {
				if( rect_OnTheSensor.gameObject.activeSelf ) {
					// The icon offset is the world offset from the player on x and z, scaled by
					// 0.67.
					rect_OnTheSensor.localPosition = new Vector2( myTransform.position.x - PlayerManager.pData.myPosition.x, myTransform.position.z - PlayerManager.pData.myPosition.z) * 0.67f;	
					// 일정 거리 이상 멀어지면 센서에서 사라짐
					if( m_fDistance > 9216.0f ) rect_OnTheSensor.gameObject.SetActive(false);
				} else {
					if( m_fDistance < 9216.0f && isAlive ) {
						rect_OnTheSensor.gameObject.SetActive(true);
						rect_OnTheSensor.localPosition = new Vector2( myTransform.position.x - PlayerManager.pData.myPosition.x, myTransform.position.z - PlayerManager.pData.myPosition.z) * 0.67f;
						Play_DinoSnd(GameManager.DinoSnd_Idx.Appear);
					}
					else if( !isPack ) Check_Boundary();
				}

				Check_Alarm();
			}
				

			yield return Timing.WaitForSeconds(0.3f);
		}
	}

	void Check_Alarm()
	{
		if( sr_Alarm.enabled ) {
			if( !isAlive || isCaught ) {
				sr_Alarm.enabled = false;
				return;
			}

			// Turns the mark to face the camera.
			sr_Alarm.transform.rotation = FollowTarget.cameraInfo.myRotation;

			// Sprite 0 stays only while the HIT animator flag is on. Panic switches to sprite 1
			// and keeps the mark shown.
			if( !m_Animator.GetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.HIT]) && !isPanic ) {
				sr_Alarm.enabled = false;
			}
			else if( m_Animator.GetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.HIT]) && isPanic ) {
				sr_Alarm.sprite = spr_Alarm[1];
				sr_Alarm.enabled = true;
			}
		} else {
			if( isPanic ) {
				sr_Alarm.enabled = true;
				sr_Alarm.sprite = spr_Alarm[1];
			}
		}
	}

	public void Set_MoveDirection(Vector2 newVector, bool isRun)
	{
		m_fTime_Action = 0.0f;
	    
	    int rand = Random.Range(0, 100);
	    // The direction is stored even when the dinosaur is not idle, so a walking or running one
	    // turns toward it.
	    m_vMoveDirection = new Vector3(newVector.x, 0.0f, newVector.y);

	    if( m_iActionIndex.Equals(GameManager.ACTION_IDX.IDLE) ) {
	        // Only an idle dinosaur changes action. isRun forces RUN, and otherwise it uses the
	        // same 39/20/41% split as Check_Behavior.
	        if( isRun ) {
	            Set_Action(GameManager.ACTION_IDX.RUN);
	        } else {
	            if( rand > 60 ) Set_Action(GameManager.ACTION_IDX.WALK);
	            else if( rand > 40 ) Set_Action(GameManager.ACTION_IDX.RUN);
	            else Set_Action(GameManager.ACTION_IDX.IDLE);
	        }
	        m_fTime_Action = 0.0f;
	    }
	}

    void Play_DinoSnd(GameManager.DinoSnd_Idx _idx)
    {
        // Maps the sound enum through GameManager.m_DinoSndIdx into audioClips. The one
        // AudioSource is reused, so a new sound cuts off the one playing.
        m_AudioSource.clip = audioClips[GameManager.m_DinoSndIdx[_idx]];
        m_AudioSource.Play();
    }
}

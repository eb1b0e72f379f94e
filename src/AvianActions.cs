/*
 * Drives one flying dinosaur enemy as a timed state machine. Awake scales its size and stats from
 * the saved game level. Start places it on the terrain, creates its radar icon, hooks myUpdate
 * into GameManager.dinoUpdater and starts two MEC coroutines. myUpdate moves it through
 * Do_AvianActions each tick and handles death, capture, panic and fighting. Check_Behavior picks
 * random idle actions once a second, and Check_Enemy re-measures the target every 0.3 s to switch
 * fighting, panic and the radar icon. Set_Action alone writes m_iActionIndex here; it resets the
 * shared clock m_fTime_Action, which every state reads.
 */
using System.Collections.Generic;
using UnityEngine;
using MEC;

public class AvianActions : MonoBehaviour {

	/// <summary>
	/// Picks the radar icon in Start and is reported through GameManager.set_DinoInfo on death.
	/// </summary>
	public GameManager.DINO_IDX m_iDinoType;

	public bool isAlive;
	/// <summary>
	/// Pack members skip the death report, never give up a chase at 40 units or leave a fight when
	/// play stops, never wrap at the boundary and do not steer around obstacles.
	/// </summary>
	public bool isPack;
	/// <summary>
	/// Current hit points. Awake scales it, and m_fHealth records that value as the maximum that
	/// Check_Enemy regenerates toward.
	/// </summary>
	public float m_fHP;
	public float m_fRunSpeed;
	public float m_fWalkSpeed;
	public float m_fDamage;
	/// <summary>
	/// Awake scales this by level and Start then squares it, so every later comparison is against
	/// squared distances such as m_fDistance.
	/// </summary>
	public float m_fAttackRange;
	/// <summary>
	/// Do_Fight waits m_fAttackTime + 0.3 s into an action before it picks the next attack move.
	/// </summary>
	public float m_fAttackTime;
	public float m_fOffsetY;
	/// <summary>
	/// Seconds into an attack at which the bite applies damage, checked against m_fTime_Action.
	/// </summary>
	public float m_fBiteTime;
	/// <summary>
	/// Distances and damage are measured from the jaw, and its ActionFightBack flags jaw contact.
	/// </summary>
	public Transform myJaw;
	/// <summary>
	/// Index 0 is shown at start; index 1 is used for panic.
	/// </summary>
	public Sprite[] spr_Alarm;
	public AudioClip[] audioClips;
	public AudioClip Snd_Attack;
	public AudioClip Snd_Impact;
	public AudioClip Snd_Die;
	public AudioClip Snd_Appear;
	public AudioClip Snd_Flap;
    public GameManager.ACTION_IDX m_iActionIndex;
    /// <summary>
    /// Heading used by Do_Move. During a fight Do_Fight overwrites it each tick with the unit
    /// vector from the jaw to the target.
    /// </summary>
    public Vector3 m_vMoveDirection;
	public RectTransform rect_OnTheSensor;
	public float m_fHealth;
	/// <summary>
	/// Squared horizontal (XZ) distance from the jaw to the target, refreshed every 0.3 s by
	/// Check_Enemy rather than every frame.
	/// </summary>
	public float m_fDistance;
	public int m_iLevel;
	public bool isFight;
	public bool isCaught;
	public bool isPanic;
    
	Transform myTransform;
    /// <summary>
    /// Current fight target. It defaults to the player and is replaced by whatever tag 0/1 object
    /// the bird collides with.
    /// </summary>
    GameObject obj_HoldedOne;
    Transform trans_HoldedOne;

	GameObject obj_Collided;
	Animator m_Animator;
	AudioSource m_AudioSource;
	SpriteRenderer sr_Alarm;
	ActionFightBack action_FightBack;

	/// <summary>
	/// Goal that each movement step lerps toward; each state rebuilds it before use.
	/// </summary>
	Vector3 m_vTargetPosition;
	float m_fTargetAngle;
	/// <summary>
	/// Seconds since the last Set_Action. Most states time themselves from it.
	/// </summary>
	float m_fTime_Action;
	/// <summary>
	/// Absolute world height that Do_Move uses as the target y while flying, not an offset.
	/// </summary>
	float m_fMoveUp;

    /// <summary>
    /// Limits damage to one bite per attack; Set_Action(ATTACK) clears it.
    /// </summary>
    bool isBitten;
    /// <summary>
    /// After a running attack, stops the ground approach so the bird does not keep pushing into the
    /// target.
    /// </summary>
    bool isStepBack;
	/// <summary>
	/// Once set, the action step, both coroutines and all collision handlers stop.
	/// </summary>
	bool isEndofActions;
	/// <summary>
	/// Clinging attack on the target, entered through Set_Action(ATTACK, true) or a close
	/// collision.
	/// </summary>
	bool isMounted;
	/// <summary>
	/// Climb phase of a fight flight, cleared at 15 units above ground, after 2 s, or on reaching
	/// the target.
	/// </summary>
	bool isGoingUp;

    private void Awake()
    {
		isAlive = true;
		isCaught = false;
		isMounted = false;
		myTransform = transform;
		m_Animator = GetComponentInChildren<Animator>();
		m_AudioSource = gameObject.AddComponent<AudioSource>();
		// Example: at saved level 10, levelRange is 2, and Random.Range(8, 12) with an exclusive
		// max gives 8 to 11. At level 1 the range truncates to 0 and Range(1, 1) returns 1.
		float levelRange = GameManager.savedGame.Level * 0.2f;
		m_iLevel = Random.Range(GameManager.savedGame.Level - (int)levelRange, 
			                     GameManager.savedGame.Level + (int)levelRange);
		if (m_iLevel < 1) m_iLevel = 1;
		if (m_iLevel > 100) m_iLevel = 100;
		// Size grows 5% per level and caps at double at level 20. Example: level 11 gives 1.55.
		float levelScale = 1f + m_iLevel * 0.05f;
		if (levelScale > 2f) levelScale = 2f;
		myTransform.localScale *= levelScale;
		m_fAttackRange *= levelScale;
		// HP and damage use the saved level, not m_iLevel. Example: level 10 gives 1.5x HP and
		// damage and 1.05x speed.
		m_fHP *= 1f + 0.05f * GameManager.savedGame.Level;
		m_fDamage *= 1f + 0.05f * GameManager.savedGame.Level;
		m_fWalkSpeed *= 1f + 0.005f * GameManager.savedGame.Level;
		m_fRunSpeed *= 1f + 0.005f * GameManager.savedGame.Level;
		m_fHealth = m_fHP;
		// The prefab needs a child named Mark_Alarm with a SpriteRenderer, or this line throws.
		sr_Alarm = myTransform.Find("Mark_Alarm").GetComponent<SpriteRenderer>();
		sr_Alarm.sprite = spr_Alarm[0];
		sr_Alarm.enabled = false;
		GetComponent<DinoHandler>().Get_DinoScript(3);
	}
    
	void Start () {
		m_fTime_Action = 0f;
		myTransform.position = new Vector3 (myTransform.position.x, TerrainManager.get_MyHeight (myTransform.position) + m_fOffsetY, myTransform.position.z);
		action_FightBack = myJaw.GetComponent<ActionFightBack> ();
        isFight = false;
        isPanic = false;

		m_fMoveUp = 0f;
		// The icon is placed relative to the player and stays hidden until Check_Enemy finds the
		// bird within 96 units.
		rect_OnTheSensor = DinoSensorCtrl.create_DinoImage (m_iDinoType, myTransform.position.x - PlayerManager.pData.myPosition.x, myTransform.position.z - PlayerManager.pData.myPosition.z);
		rect_OnTheSensor.gameObject.SetActive (false);

		Set_Action (GameManager.ACTION_IDX.IDLE, false);
		// Squared here, after Awake's level scaling, so it can be compared with squared distances.
		// Squaring it a second time would break every range check.
		m_fAttackRange *= m_fAttackRange;
		// Movement runs from the game's shared updater rather than Unity's Update. It is removed
		// on death so the death block runs once.
		GameManager.dinoUpdater += myUpdate;
		obj_HoldedOne = PlayerManager.pData.myTransform.gameObject;
		trans_HoldedOne = PlayerManager.pData.myTransform;
		Timing.RunCoroutine (Check_Enemy ());
		Timing.RunCoroutine (Check_Behavior ());
	}

	void myUpdate() {
		m_fTime_Action += GameManager.m_fDeltaTime;

		// Runs before the alive check so movement happens on the same tick. It stops after death
		// because the death block sets isEndofActions.
		if (!isEndofActions) Do_AvianActions ();
		if (!isAlive) return;
		if (m_fHP <= 0f) {
			if(sr_Alarm.enabled) sr_Alarm.enabled = false;
			action_FightBack.enabled = false;
			myJaw.gameObject.SetActive(false);
			isAlive = false;
			isFight = false;
			isEndofActions = true;
			// isAlive is already false, so Set_Action skips its air redirect rules and DIE is
			// applied as given.
			Set_Action(GameManager.ACTION_IDX.DIE, false);
			GetComponentInChildren<SkinChanger>().Dissolve();
			Play_DinoSnd(GameManager.DinoSnd_Idx.Die);
			// Do_Die continues the clock that this Set_Action just reset.
			Timing.RunCoroutine(Do_Die(), Segment.LateUpdate);

			if (!isPack) GameManager.set_DinoInfo(m_iDinoType);

			GameManager.dinoUpdater -= myUpdate;
			Destroy(rect_OnTheSensor.gameObject);
			GetComponent<Rigidbody>().isKinematic = true;
		}
		else {
			// Being caught makes Do_AvianActions reset the clock once. A bird still alive 2.4 s
			// later is detached and forced to die on the next tick.
			if (isCaught) {
				if (m_fTime_Action > 2.4f) {
					Debug.Log("I am caught but still alive: " + name + ", action = " + m_iActionIndex + ", hp = " + m_fHP);
					myTransform.SetParent(null);
					m_fHP = 0f;
				}
			}
			else if (isPanic) {
				// Panic lasts PlayerManager.m_fRoarLast seconds from the IDLE that Check_Enemy set
				// when it started.
				if (m_fTime_Action > PlayerManager.m_fRoarLast) {
					isPanic = false;
					sr_Alarm.enabled = false;
				}
			}
			else if (isFight) {
				// Against an invincible player the fight ends at once. Only after 3 s in the
				// current action does it fly off, away from the player with a length-2 heading.
				if (PlayerManager.pData.isInvincible) {
					if (m_fTime_Action > 3f) {
						m_vMoveDirection = myTransform.position - PlayerManager.pData.myPosition;
						m_vMoveDirection.Normalize();
						m_vMoveDirection *= 2f;
						// isFight is still true here, so Set_Action's redirect rules are skipped
						// and it goes straight to FLY without a TAKEOFF.
						Set_Action(GameManager.ACTION_IDX.FLY, false);
					}
					isFight = false;
				}
				else if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY))
					Do_Fight();
				else isFight = false;
			}
		}
	}

	IEnumerator<float> Check_Behavior() {
		while (isAlive) {
			if (isEndofActions) break;
			// Random behavior only runs after 5 s in a free ground state. Because Set_Action
			// resets the clock, each change gives at least 5 s before the next.
			if (m_fTime_Action >= 5f && !isFight && !isPanic && !isCaught) {
				if (m_iActionIndex.Equals(GameManager.ACTION_IDX.IDLE)
                    || m_iActionIndex.Equals(GameManager.ACTION_IDX.WALK)
                    || m_iActionIndex.Equals(GameManager.ACTION_IDX.RUN))
                {
                    // Out of 0-99: 91-99 RUN (9%), 71-90 WALK (20%), 41-70 TAKEOFF (30%),
                    // otherwise IDLE (41%).
                    int rand = Random.Range(0, 100);
					if (rand > 70) {
						if (rand > 90) Set_Action (GameManager.ACTION_IDX.RUN, true);
						else Set_Action (GameManager.ACTION_IDX.WALK, true);
					}
					else if (rand > 40) Set_Action (GameManager.ACTION_IDX.TAKEOFF, true);
					else Set_Action(GameManager.ACTION_IDX.IDLE, false);
				}
			}
			yield return Timing.WaitForSeconds (1f);
		}
	}

	/// <summary>
	/// For the first 5 s the body drops at 10 units/s until it reaches terrain height plus offset.
	/// From 5 s to 10 s it sinks 1 unit/s below ground, then the object is destroyed.
	/// </summary>
	IEnumerator<float> Do_Die() {
		while(Application.isPlaying) {
			m_fTime_Action += GameManager.m_fDeltaTime;

			if (m_fTime_Action > 10f) {
				Destroy (gameObject);
				break;
			}
			if (m_fTime_Action > 5f) myTransform.position -= Vector3.up * GameManager.m_fDeltaTime;
			else if (myTransform.position.y > TerrainManager.get_MyHeight (myTransform.position) + m_fOffsetY) myTransform.position -= Vector3.up * GameManager.m_fDeltaTime * 10f;
			yield return Timing.WaitForSeconds(GameManager.m_fDeltaTime);
		}
	}

    void Do_AvianActions() {
		// Runs once, because it sets isEndofActions, and gives a caught bird its final flying pose
		// and die sound.
		if (isCaught) {
			if (!m_fOffsetY.Equals (0f)) m_fOffsetY = 0f;
			Set_Action(GameManager.ACTION_IDX.FLY, false);
			Play_DinoSnd(GameManager.DinoSnd_Idx.Die);
			isEndofActions = true;
			if(sr_Alarm.enabled) sr_Alarm.enabled = false;
			return;
		}

        if (m_iActionIndex.Equals(GameManager.ACTION_IDX.IDLE)) 
        {
			Set_Stable ();
        }
        else if (m_iActionIndex.Equals(GameManager.ACTION_IDX.WALK) && !isFight)
        {
			Do_Move (m_fWalkSpeed);
        } 
        else if (m_iActionIndex.Equals(GameManager.ACTION_IDX.RUN) && !isFight)
        {
			Do_Move (m_fRunSpeed);
        }
        else if (m_iActionIndex.Equals(GameManager.ACTION_IDX.FLY) && !isFight) 
        {
			Do_Move (m_fRunSpeed);
        }
        else if (m_iActionIndex.Equals(GameManager.ACTION_IDX.TAKEOFF))
        {
			// Lerps toward whatever m_vTargetPosition last held. After 0.6 s it becomes FLY with
			// isGoingUp set, which the TAKEOFF redirect rule allows.
			myTransform.position = Vector3.Lerp (myTransform.position, m_vTargetPosition, m_fRunSpeed * GameManager.m_fDeltaTime);
			if (m_fTime_Action >= 0.6f) {
				isGoingUp = true;
				Set_Action (GameManager.ACTION_IDX.FLY, true);
			}
        }
        else if (m_iActionIndex.Equals(GameManager.ACTION_IDX.LAND))
        {
			// Keeps aiming one unit below itself until it is within 0.5 of ground height plus
			// offset. Switching to IDLE is allowed because LAND is not an air state in Set_Action.
			m_vTargetPosition = myTransform.position - Vector3.up;
			myTransform.position = Vector3.Lerp (myTransform.position, m_vTargetPosition, m_fWalkSpeed * GameManager.m_fDeltaTime);
			if (myTransform.position.y < (TerrainManager.get_MyHeight (myTransform.position) + m_fOffsetY + 0.5f))
				Set_Action (GameManager.ACTION_IDX.IDLE, false);
        }
    }

	/// <summary>
	/// Glides down to terrain height plus offset and levels pitch and roll while keeping the
	/// current yaw.
	/// </summary>
	void Set_Stable() {
		m_vTargetPosition = new Vector3 (myTransform.position.x, TerrainManager.get_MyHeight (myTransform.position) + m_fOffsetY, myTransform.position.z);
		myTransform.position = Vector3.Lerp (myTransform.position, m_vTargetPosition, m_fWalkSpeed * GameManager.m_fDeltaTime);
		m_fTargetAngle = myTransform.eulerAngles.y;
		myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.Euler(0f, m_fTargetAngle, 0f), m_fWalkSpeed * GameManager.m_fDeltaTime);
	}

	void Do_Fight() {
		m_vMoveDirection = trans_HoldedOne.position - myJaw.position;
		m_vMoveDirection.Normalize ();
		// Steering is frozen during takeoff, landing and the first second of a run, although the
		// direction is still updated.
		if (m_iActionIndex.Equals(GameManager.ACTION_IDX.TAKEOFF)
            || m_iActionIndex.Equals(GameManager.ACTION_IDX.LAND)
            || (m_iActionIndex.Equals(GameManager.ACTION_IDX.RUN) && m_fTime_Action < 1f))
            return;

        // Atan2(x, z) gives yaw from +Z. Example: a direction of (1, 0, 0) gives 90 degrees.
        m_fTargetAngle = Mathf.Atan2 (m_vMoveDirection.x, m_vMoveDirection.z) * Mathf.Rad2Deg;
		myTransform.rotation = Quaternion.Slerp (myTransform.rotation, Quaternion.Euler (0f, m_fTargetAngle, 0f), 2f * GameManager.m_fDeltaTime);
		m_vTargetPosition = myTransform.position;
		float terrainHeight = TerrainManager.get_MyHeight (myTransform.position) + m_fOffsetY;
		if (m_iActionIndex.Equals (GameManager.ACTION_IDX.FLY)) {
			if (isGoingUp) {
				m_vTargetPosition += myTransform.forward + Vector3.up * 3f;
				myTransform.position = Vector3.Lerp (myTransform.position, m_vTargetPosition, m_fRunSpeed * GameManager.m_fDeltaTime);
				// The climb ends above terrain + 15, after 2 s, or when the squared distance drops
				// under 1. The clock is reset directly, so the animation does not change.
				if (myTransform.position.y > (terrainHeight + 15f) || m_fTime_Action > 2f) {
					isGoingUp = false;
					m_fTime_Action = 0f;
				}
				if (m_fDistance < 1f) {
					isGoingUp = false;
					m_fTime_Action = 0f;
				}
			} else if(!isMounted) {
				// The dive goes forward and one unit down per step until within 0.5 of the ground,
				// then it lands.
				m_vTargetPosition += myTransform.forward - Vector3.up;
				myTransform.position = Vector3.Lerp (myTransform.position, m_vTargetPosition, m_fRunSpeed * GameManager.m_fDeltaTime);
				if (myTransform.position.y < (terrainHeight + 0.5f)) {
					isMounted = false;
					Set_Action (GameManager.ACTION_IDX.LAND, false);
				}
			}
		}

		// A mounted bird drops off when the squared distance passes 1. After 2.5 s it lands if it
		// is low, keeps attacking if the squared distance is under 2, and otherwise lands.
		if (isMounted) {
			if (m_fDistance > 1f) {
				isMounted = false;
				Set_Action (GameManager.ACTION_IDX.IDLE, false);
			}
			if (m_fTime_Action > 2.5f) {
				if (myTransform.position.y < (terrainHeight + 1f)) {
					isMounted = false;
					Set_Action (GameManager.ACTION_IDX.LAND, false);
				} else if (m_fDistance < 2f) {
					isMounted = true;
					// Only called when not already attacking, so a held mount does not restart the
					// clock each tick.
					if (!m_iActionIndex.Equals (GameManager.ACTION_IDX.ATTACK)) Set_Action (GameManager.ACTION_IDX.ATTACK, true);
				} else {
					isMounted = false;
					Set_Action (GameManager.ACTION_IDX.LAND, false);
				}
			}
		} else {
			// Ground approach: one unit toward the target per step, unless isStepBack is set,
			// pinned to terrain height.
			if (!isStepBack) m_vTargetPosition += m_vMoveDirection;
			m_vTargetPosition.y = terrainHeight;
			myTransform.position = Vector3.Lerp (myTransform.position, m_vTargetPosition, m_fWalkSpeed * GameManager.m_fDeltaTime);
		}

		// The bite lands once per attack, when the BITE flag is on and the clock passes
		// m_fBiteTime. It hurts only if the jaw flagged contact and the player is not jumping.
		if (m_Animator.GetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE])
			&& !isBitten
		    && m_fTime_Action >= m_fBiteTime) {
			isBitten = true;
			Play_DinoSnd (GameManager.DinoSnd_Idx.Impact);
			if (action_FightBack.isAttack && !PlayerManager.pData.isJumping) {
				isBitten = true;
				action_FightBack.isAttack = false;
				// When get_DamageFromDino returns false, the bird retargets the player, goes IDLE
				// and leaves the fight. Set_Action runs while isFight is still true, so the clock
				// is preset to m_fAttackTime.
				if (!obj_HoldedOne.GetComponent<PlayerDamageCtrl> ().get_DamageFromDino (m_fDamage, m_fAttackRange, m_fDistance, myJaw.position, false)) {
					action_FightBack.isAttack = false;
					obj_HoldedOne = PlayerManager.pData.myTransform.gameObject;
					trans_HoldedOne = PlayerManager.pData.myTransform;
					Set_Action (GameManager.ACTION_IDX.IDLE, false);
					isFight = false;
					PlayerManager.set_BloodEffect (myJaw);
					return;
				}
			} else
				action_FightBack.isAttack = false;
		}
		if (isMounted) return;

		// Running into squared attack range starts a ground attack. Because the distance is inside
		// range, Set_Action sets no JUMP.
		if (m_iActionIndex.Equals (GameManager.ACTION_IDX.RUN)
		    && m_fDistance < m_fAttackRange) {
			Set_Action (GameManager.ACTION_IDX.ATTACK, false);
			isStepBack = true;
		}
		else if (m_fTime_Action >= (m_fAttackTime + 0.3f) 
		    && !m_iActionIndex.Equals (GameManager.ACTION_IDX.FLY)) {
			if (m_fDistance <= m_fAttackRange) {
				if (m_iActionIndex.Equals (GameManager.ACTION_IDX.ATTACK)) 
					Set_Action (GameManager.ACTION_IDX.ATTACK, false);
			} else {
				isStepBack = false;
                if (m_Animator.GetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.WALK]) ||
                    m_Animator.GetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RUN]))
                {
					// Random.Range(0, 100) > 50 is true for 51-99, so takeoff has a 49% chance and
					// run 51%.
					if (Random.Range (0, 100) > 50) {
						Set_Action (GameManager.ACTION_IDX.TAKEOFF, false);
						isGoingUp = true;
					} else Set_Action (GameManager.ACTION_IDX.RUN, false);
				} else {
					Set_Action (GameManager.ACTION_IDX.TAKEOFF, false);
					isGoingUp = true;
				}
			}
		}
	}

	void Do_Move(float m_Speed) {
		// Yaw is normalized to 0-360 before the slerp. The target is one unit ahead along the
		// current forward, so the bird curves toward the heading.
		m_fTargetAngle = Mathf.Atan2 (m_vMoveDirection.x, m_vMoveDirection.z) * Mathf.Rad2Deg;
		if (m_fTargetAngle < 0f) m_fTargetAngle += 360f;
		myTransform.rotation = Quaternion.Slerp (myTransform.rotation, Quaternion.Euler (0f, m_fTargetAngle, 0f), 2f * GameManager.m_fDeltaTime);
		m_vTargetPosition = myTransform.position + myTransform.forward;

		switch(m_iActionIndex) {
		case GameManager.ACTION_IDX.WALK:
		case GameManager.ACTION_IDX.RUN:
			m_vTargetPosition.y = TerrainManager.get_MyHeight (myTransform.position) + m_fOffsetY;
			break;
		case GameManager.ACTION_IDX.FLY:
			// m_fMoveUp rises 7.5 units/s for 1.8 s, then falls 8 units/s. Example: starting from
			// 0 it peaks near 13.5. The bird lands once it is within 1 unit above ground plus
			// offset.
			if(m_fTime_Action < 1.8f) m_fMoveUp += GameManager.m_fDeltaTime * 7.5f;
			else {
				m_fMoveUp -= GameManager.m_fDeltaTime * 8f;
				if(myTransform.position.y < (TerrainManager.get_MyHeight (myTransform.position) + m_fOffsetY + 1f))
					Set_Action(GameManager.ACTION_IDX.LAND, true);
			}
			m_vTargetPosition.y = m_fMoveUp;
			break;
		case GameManager.ACTION_IDX.LAND:
			m_vTargetPosition.y = GameManager.m_fDeltaTime * 500f;
			break;
		}
		// A lerp factor of speed times delta makes higher speeds close the gap faster.
		myTransform.position = Vector3.Lerp(myTransform.position, m_vTargetPosition, m_Speed * GameManager.m_fDeltaTime);
	}

    public void Set_Action(GameManager.ACTION_IDX _action, bool isRandomDir) {
		// The clock always restarts, even when the requested action is rewritten below.
		m_fTime_Action = 0f;

		// Air rules, skipped while fighting or dead: from TAKEOFF or FLY only LAND or FLY are
		// allowed, and anything else becomes LAND. From a ground state FLY becomes TAKEOFF.
		// Example: IDLE requested while flying gives LAND.
		if (isAlive && !isFight) {
			if (m_iActionIndex.Equals(GameManager.ACTION_IDX.TAKEOFF)) {
				if (!_action.Equals (GameManager.ACTION_IDX.LAND) && !_action.Equals (GameManager.ACTION_IDX.FLY))
					_action = GameManager.ACTION_IDX.LAND;
			} else if (m_iActionIndex.Equals(GameManager.ACTION_IDX.FLY)) {
				if (!_action.Equals (GameManager.ACTION_IDX.LAND) && !_action.Equals (GameManager.ACTION_IDX.FLY))
					_action = GameManager.ACTION_IDX.LAND;
			} else if (_action.Equals(GameManager.ACTION_IDX.FLY)) 
				_action = GameManager.ACTION_IDX.TAKEOFF;
		}

        // Assigned before the switch so that Get_RandomDirection sees the new action when it sets
        // m_fMoveUp.
        m_iActionIndex = _action;
        switch(_action) {
        case GameManager.ACTION_IDX.IDLE :
            m_iActionIndex = GameManager.ACTION_IDX.IDLE;
            m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.WALK], false);
            m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RUN], false);
            m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);
            m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.JUMP], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.HIT], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.TAKEOFF], false);
			m_Animator.SetBool (GameManager.m_AnimHashes [GameManager.ANIM_IDX.FLY], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.LAND], false);
			// Inside a fight, presetting the clock to m_fAttackTime makes Do_Fight decide its next
			// move 0.3 s later instead of waiting a full attack.
			if(isFight) m_fTime_Action = m_fAttackTime;
			break;
        case GameManager.ACTION_IDX.WALK :
            m_iActionIndex = GameManager.ACTION_IDX.WALK;
            if (isRandomDir) Get_RandomDirection();
            m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.LAND], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.TAKEOFF], false);
            m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RUN], false);
            m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.WALK], true);
            break;
        case GameManager.ACTION_IDX.RUN:
            m_iActionIndex = GameManager.ACTION_IDX.RUN;
            if (isRandomDir) Get_RandomDirection();
            m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.LAND], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.TAKEOFF], false);
            m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.WALK], false);
            m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RUN], true);
            break;
		case GameManager.ACTION_IDX.FLY:
			m_iActionIndex = GameManager.ACTION_IDX.FLY;
			if (isRandomDir) Get_RandomDirection();
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.WALK], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.TAKEOFF], false);
            m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);
            m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.JUMP], false);
            m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.FLY], true);
			// The flap sound plays only while the radar icon is shown, meaning within 96 units.
			if(rect_OnTheSensor.gameObject.activeSelf) Play_DinoSnd(GameManager.DinoSnd_Idx.Flap);
			break;
		case GameManager.ACTION_IDX.ATTACK:
			m_iActionIndex = GameManager.ACTION_IDX.ATTACK;
            isBitten = false;
			// For ATTACK, the isRandomDir argument means mounted.
			isMounted = isRandomDir;
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.TAKEOFF], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], true);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.JUMP], false);
			// A non-mounted attack from beyond squared range also sets JUMP, making it a lunge.
			if(!isMounted && m_fDistance > m_fAttackRange) 
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.JUMP], true);
			Play_DinoSnd(GameManager.DinoSnd_Idx.Attack);
			break;
        case GameManager.ACTION_IDX.DIE :
            m_iActionIndex = GameManager.ACTION_IDX.DIE;
            m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.DIE], true);
            break;
		case GameManager.ACTION_IDX.TAKEOFF:
			m_iActionIndex = GameManager.ACTION_IDX.TAKEOFF;
			if (isRandomDir) Get_RandomDirection();
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.WALK], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RUN], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.LAND], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.JUMP], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.TAKEOFF], true);
			break;
		case GameManager.ACTION_IDX.LAND:
			m_iActionIndex = GameManager.ACTION_IDX.LAND;
			if (isRandomDir) Get_RandomDirection();
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.FLY], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.WALK], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RUN], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.TAKEOFF], false);
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.LAND], true);
			break;
        }
    }

	void OnCollisionEnter(Collision other) {
        // Collisions are ignored while caught, panicking or dead.
        if (isCaught || isPanic || isEndofActions) return;
        obj_Collided = other.gameObject;
        if (obj_Collided.CompareTag (GameManager.tagStrings [0]) 
            || obj_Collided.CompareTag (GameManager.tagStrings [1])) {
            if (GameManager.m_iGameState.Equals (GameManager.GAME_STATE.PLAY)) {
                // A fighting bird that hits its tag 0/1 target while flying switches to a mounted
                // attack.
                if (isFight && m_iActionIndex.Equals(GameManager.ACTION_IDX.FLY)) {
                    if (!m_iActionIndex.Equals (GameManager.ACTION_IDX.ATTACK)) {
                        if (m_fDistance < 0.5f) isMounted = true;
                        Set_Action (GameManager.ACTION_IDX.ATTACK, true);
                    }
                } else if (!m_iActionIndex.Equals(GameManager.ACTION_IDX.HIT) 
                    && !m_iActionIndex.Equals(GameManager.ACTION_IDX.ATTACK)) {
                    // Otherwise the collided object becomes the fight target and an attack starts,
                    // unless the bird is already hit or attacking.
                    obj_HoldedOne = obj_Collided;
                    trans_HoldedOne = obj_Collided.transform;
                    isFight = true;
                    Set_Action (GameManager.ACTION_IDX.ATTACK, false);
                }
            }
            else if(!isPack) Check_Obstacles();
        } else if (!isPack && !isFight
            && (obj_Collided.CompareTag (GameManager.tagStrings [2]) 
                || obj_Collided.CompareTag (GameManager.tagStrings [3]))) {
            if (!m_iActionIndex.Equals (GameManager.ACTION_IDX.HIT)
                && !m_iActionIndex.Equals (GameManager.ACTION_IDX.ATTACK))
                Check_Obstacles ();
        }
	}

	void OnCollisionStay(Collision other) {
        if (isCaught || isPanic || isEndofActions) return;
        obj_Collided = other.gameObject;
        if (obj_Collided.CompareTag (GameManager.tagStrings [0]) 
            || obj_Collided.CompareTag (GameManager.tagStrings [1])) {
            if (GameManager.m_iGameState.Equals (GameManager.GAME_STATE.PLAY)) {
                if (!isMounted) {
                    // The bird is pushed away from the contact along the ground, at rate 2.5 for
                    // tags 0/1 and 5 for tags 2/3. Mounted birds and tag 2/3 attackers are not
                    // pushed.
                    m_vMoveDirection = myTransform.position - obj_Collided.transform.position;
                    m_vMoveDirection.Normalize();
                    m_vTargetPosition = m_vMoveDirection + myTransform.position;
                    m_vTargetPosition.y = TerrainManager.get_MyHeight(myTransform.position) + m_fOffsetY;
                    myTransform.position = Vector3.Lerp(myTransform.position, m_vTargetPosition, 2.5f * GameManager.m_fDeltaTime);
                }
            } else Check_Obstacles();
        } else if (obj_Collided.CompareTag (GameManager.tagStrings [2]) 
            || obj_Collided.CompareTag (GameManager.tagStrings [3])) {
            if (!isMounted && !m_iActionIndex.Equals (GameManager.ACTION_IDX.ATTACK)) {
                m_vMoveDirection = myTransform.position - obj_Collided.transform.position;
                m_vMoveDirection.Normalize ();
                m_vTargetPosition = m_vMoveDirection + myTransform.position;
                m_vTargetPosition.y = TerrainManager.get_MyHeight (myTransform.position) + m_fOffsetY;
                myTransform.position = Vector3.Lerp (myTransform.position, m_vTargetPosition, 5f * GameManager.m_fDeltaTime);
            }
        }
	}

	void OnCollisionExit(Collision other) {
        if (isCaught || isPanic || isEndofActions) return;
        obj_Collided = other.gameObject;
        if (obj_Collided.CompareTag (GameManager.tagStrings [0]) 
            || obj_Collided.CompareTag (GameManager.tagStrings [1])) {
			// Losing contact ends a mounted attack and returns to IDLE.
			if (isMounted && m_iActionIndex.Equals (GameManager.ACTION_IDX.ATTACK)) {
				isMounted = false;
				Set_Action (GameManager.ACTION_IDX.IDLE, false);
			}
        }
	}

    /// <summary>
    /// TAKEOFF goes to FLY, IDLE and LAND go to RUN, and moving states only pick a new heading.
    /// Other states are left alone.
    /// </summary>
    void Check_Obstacles() {
		if (m_iActionIndex.Equals (GameManager.ACTION_IDX.TAKEOFF)) Set_Action (GameManager.ACTION_IDX.FLY, true);
		else if (m_iActionIndex.Equals (GameManager.ACTION_IDX.IDLE) 
		         || m_iActionIndex.Equals (GameManager.ACTION_IDX.LAND)) Set_Action (GameManager.ACTION_IDX.RUN, true);
		else if (m_iActionIndex.Equals (GameManager.ACTION_IDX.FLY)
            || m_iActionIndex.Equals (GameManager.ACTION_IDX.WALK)
            || m_iActionIndex.Equals (GameManager.ACTION_IDX.RUN)) 
            Get_RandomDirection();
    }

	void Check_Boundary() {
        // curPosition.y holds world z. Birds outside -128..+256 around it wrap to the far side.
        // Example: with curPosition.x at 0, a bird at x 260 moves to x -120.
        if (myTransform.position.x > (TerrainManager.curPosition.x + 256f))
			myTransform.position = new Vector3 (TerrainManager.curPosition.x - 120f, myTransform.position.y, myTransform.position.z);
        if (myTransform.position.x < (TerrainManager.curPosition.x - 128f))
			myTransform.position = new Vector3 (TerrainManager.curPosition.x + 250f, myTransform.position.y, myTransform.position.z);
        if (myTransform.position.z > (TerrainManager.curPosition.y + 256f))
			myTransform.position = new Vector3 (myTransform.position.x, myTransform.position.y, TerrainManager.curPosition.y - 120f);
        if (myTransform.position.z < (TerrainManager.curPosition.y - 128f))
			myTransform.position = new Vector3 (myTransform.position.x, myTransform.position.y, TerrainManager.curPosition.y + 250f);
	}

	IEnumerator<float> Check_Enemy() {
		while (isAlive) {
			// The loop stops for good once the bird is dead, caught or finished.
			if (isEndofActions || isCaught) break;
			if (isFight) {
                // A destroyed target compares equal to null, so the bird retargets the player,
                // aiming at the player's jaw transform.
                if (obj_HoldedOne == null) {
                    obj_HoldedOne = PlayerManager.pData.myTransform.gameObject;
                    trans_HoldedOne = PlayerManager.pData.myTransJaw;
                }
				m_fDistance = Vector2.SqrMagnitude (
					new Vector2 (trans_HoldedOne.position.x - myJaw.position.x, trans_HoldedOne.position.z - myJaw.position.z));
				if (GameManager.m_iGameState.Equals (GameManager.GAME_STATE.PLAY)) {
					// 40 units squared is 1600. Beyond that, non-pack birds give up and fly off.
					if (m_fDistance >= (40f * 40f) && !isPack) {
						isFight = false;
						Set_Action (GameManager.ACTION_IDX.FLY, true);
					}
				} else {
					if (!isPack) {
						isFight = false;
						Set_Action (GameManager.ACTION_IDX.FLY, true);
					}
                    obj_HoldedOne = PlayerManager.pData.myTransform.gameObject;
                    trans_HoldedOne = PlayerManager.pData.myTransform;
				}
			} else {
				m_fDistance = Vector2.SqrMagnitude (
                    new Vector2 (PlayerManager.pData.myPosition.x - myJaw.position.x, 
                        PlayerManager.pData.myPosition.z - myJaw.position.z));
				// The bird engages below twice the squared range, about 1.41 times the range.
				// Example: range 3 gives squared 9, so it engages under 18, about 4.24 units.
				if (GameManager.m_iGameState.Equals (GameManager.GAME_STATE.PLAY)
                    && m_fDistance < (m_fAttackRange * 2f)) {
					isFight = true;
					isStepBack = false;
				}
				// Regenerates 1 HP per 0.3 s tick, about 3.3 HP/s, only while not fighting.
				if(m_fHP < m_fHealth) m_fHP += 1f;
			}
			if (GameManager.m_iGameState.Equals (GameManager.GAME_STATE.GAMEOVER) && m_fHP < m_fHealth)
				m_fHP = m_fHealth;

			// Within 30 units a roar starts panic. The IDLE set here runs with isFight now false,
			// so a flying bird is sent to LAND instead.
			if (m_fDistance < 30f * 30f) {
				if (!isPanic && PlayerManager.pData.isRoar) {
					isFight = false;
					isPanic = true;
					sr_Alarm.enabled = true;
					sr_Alarm.sprite = spr_Alarm[1];
					Set_Action(GameManager.ACTION_IDX.IDLE, false);
				}
				if (PlayerManager.pData.isShockwave) {
					PlayerManager.set_ShockWaveDamage(gameObject);
					isFight = true;
					// A shockwave adds another 0.3 s wait on top of the loop's own wait.
					yield return Timing.WaitForSeconds(0.3f);
				}
			}

			if(rect_OnTheSensor != null) {
				if(rect_OnTheSensor.gameObject.activeSelf) {
				    // The icon shows the XZ offset from the player scaled by 0.67 and hides beyond
				    // 96 units.
				    rect_OnTheSensor.localPosition = 
				        new Vector2(myTransform.position.x - PlayerManager.pData.myPosition.x, 
						myTransform.position.z - PlayerManager.pData.myPosition.z) * 0.67f;
				    if (m_fDistance > (96 * 96)) rect_OnTheSensor.gameObject.SetActive (false);
				} 
				else if(m_fDistance < (96 * 96) && isAlive) {
					rect_OnTheSensor.gameObject.SetActive (true);
					Play_DinoSnd(GameManager.DinoSnd_Idx.Appear);
				} 
                else if (!isPack) Check_Boundary();
            }

			// Alarm Mark Checker
			Check_Alarm();
			yield return Timing.WaitForSeconds(0.3f);
		}
	}

	void Check_Alarm() {
		if(sr_Alarm.enabled) {
			if (!isAlive || isCaught) {
				sr_Alarm.enabled = false;
				return;
			}
			// Turns the mark to the camera's rotation so it faces the viewer.
			sr_Alarm.transform.rotation = FollowTarget.cameraInfo.myRotation;
			if(!isFight && !isPanic) 
				sr_Alarm.enabled = false;
			else if(isFight && isPanic) {
				sr_Alarm.sprite = spr_Alarm[1];
				sr_Alarm.enabled = true;
			}
		} else if(isPanic) {
			sr_Alarm.enabled = true;
			sr_Alarm.sprite = spr_Alarm[1];
		}
	}

	void Get_RandomDirection() {
        // Values 0-24 pick right, 25-49 left and 50-74 back; 75-99 keep forward, 25% each.
        m_vMoveDirection = myTransform.forward;
        int rand = Random.Range(0, 100);
        if (rand < 25) m_vMoveDirection = myTransform.right;
        else if (rand < 50) m_vMoveDirection = -myTransform.right;
        else if (rand < 75) m_vMoveDirection = -myTransform.forward;

		m_fMoveUp = 0f;
		if (m_iActionIndex.Equals (GameManager.ACTION_IDX.FLY)) {
			// In flight, a bird below 5 above terrain gets a target height of 5, one above 7 gets
			// -5, and in between 24% get 5, 25% get -5 and the rest 0. These values are used as an
			// absolute height by Do_Move.
			if (myTransform.position.y < TerrainManager.get_MyHeight (myTransform.position) + 5f) m_fMoveUp = 5f;
			else if (myTransform.position.y > TerrainManager.get_MyHeight (myTransform.position) + 7f) m_fMoveUp = -5f;
			else {
				rand = Random.Range (0, 100);
				if (rand > 75) m_fMoveUp = 5f;
				else if (rand > 50) m_fMoveUp = -5f;
			}
		}
		if (m_iActionIndex.Equals (GameManager.ACTION_IDX.LAND)) 
			m_fMoveUp = -5f;
		m_vMoveDirection.Normalize ();
	}

    public void Set_MoveDirection (Vector2 newVector, bool isRun) {
        // External steering, kept flat on y. It changes the action only when the bird is IDLE, and
        // it keeps the given heading because isRandomDir is false.
        m_vMoveDirection = new Vector3(newVector.x, 0f, newVector.y);

        int rand = Random.Range(0, 100);
        if (m_iActionIndex.Equals(GameManager.ACTION_IDX.IDLE)) {
            if(isRun) Set_Action(GameManager.ACTION_IDX.RUN, false);
            else {
                // Without isRun: 66-99 RUN (34%), 31-65 WALK (35%), 0-30 TAKEOFF (31%).
                if (rand > 30) {
                    if (rand > 65) Set_Action(GameManager.ACTION_IDX.RUN, false);
                    else Set_Action(GameManager.ACTION_IDX.WALK, false);
                } else Set_Action(GameManager.ACTION_IDX.TAKEOFF, false);
            }
        }
    }

	void Play_DinoSnd(GameManager.DinoSnd_Idx _idx) {
		// Maps the sound enum through GameManager.m_DinoSndIdx to an audioClips index. It replaces
		// the single source's clip, so each new sound cuts off the previous one.
		m_AudioSource.clip = audioClips [GameManager.m_DinoSndIdx[_idx]];
		m_AudioSource.Play ();
	}
}

/*
 * Drives a water-bound enemy creature through wandering, fighting, panicking, being caught and
 * dying. Awake scales its size and stats from the saved game level, and Start places it at a water
 * transform, registers myUpdate with GameManager.dinoUpdater and starts two MEC coroutines.
 * Check_Enemy runs every 0.3 s to measure the distance to the target, switch isFight and isPanic,
 * regenerate HP, update the sensor icon and steer the creature back toward its water;
 * Check_Behavior runs every second to pick wander moves. myUpdate runs every game tick: it applies
 * the current action's movement, then handles death, suffocation, panic timeout or fighting.
 * Set_Action is where every action change goes; it resets m_fTime_Action, so that timer always
 * measures time since the last change.
 */
using UnityEngine;
using MEC;
using System.Collections;
using System.Collections.Generic;

public class AmphibianActions : MonoBehaviour
{
	public GameManager.DINO_IDX m_iDinoType;
	public bool isAlive;
	/// <summary>
	/// Used as current hit points: the checks in myUpdate treat 0 or below as death, Check_Enemy
	/// regenerates it up to m_fHealth, and game over restores it.
	/// </summary>
	public float m_fHP; // total HP
	public float m_fRunSpeed;
    public float m_fWalkSpeed;
	public float m_fDamage;
    /// <summary>
    /// Multiplied by the size factor in Awake, then squared in Start so it can be compared directly
    /// with the squared m_fDistance; before Start it still holds the unsquared value.
    /// </summary>
    public float m_fAttackRange; // Attack base distance
	/// <summary>
	/// Do_Fight re-triggers or abandons an attack once an attack has lasted this long plus 0.3 s;
	/// Set_Action(IDLE) during a fight pre-loads the timer with this value.
	/// </summary>
	public float m_fAttackTime; // Attack max duration
	/// <summary>
	/// Added to the terrain height when sinking or pushed, and to the fixed water height when
	/// moving.
	/// </summary>
	public float m_fOffsetY;
	/// <summary>
	/// Seconds into the current action before Do_Fight makes its one bite attempt.
	/// </summary>
	public float m_fBiteTime;
	public Transform myJaw;
	/// <summary>
	/// Index 0 is shown when hit, index 1 while panicking.
	/// </summary>
	public Sprite[] spr_Alarm;
	/// <summary>
	/// Indexed through GameManager.m_DinoSndIdx by Play_DinoSnd, not directly by the sound enum.
	/// </summary>
	public AudioClip[] audioClips;
    public AudioClip Snd_Attack;
    public AudioClip Snd_Die;
    public AudioClip Snd_Appear;

	// Internal Members
	private Transform myTransform;
	/// <summary>
	/// Fight target; starts as the player and is replaced by whichever player or baby object
	/// collides during play.
	/// </summary>
	private GameObject obj_HoldedOne;
	private Transform trans_HoldedOne;
	private GameObject obj_Collided;
	private Animator m_Animator;
	private AudioSource m_AudioSource;
    private SpriteRenderer sr_Alarm;
	/// <summary>
	/// Its isAttack flag gates the bite in Do_Fight and is cleared here after each attempt and on
	/// HIT.
	/// </summary>
	private ActionFightBack action_FightBack;
	public GameManager.ACTION_IDX m_iActionIndex;
	private Vector3 m_vTargetPosition;
	public Vector3 m_vMoveDirection;
	private Transform myWaterTransform;
	public RectTransform rect_OnTheSensor;
	private float m_fTargetAngle;
	public float m_fHealth;
	/// <summary>
	/// Reset to 0 by every Set_Action call; advanced by myUpdate while alive and by Do_Die
	/// afterwards.
	/// </summary>
	private float m_fTime_Action; // durtation of the current action during execution
	/// <summary>
	/// Horizontal only (x and z), measured from the jaw, and refreshed only every 0.3 s by
	/// Check_Enemy.
	/// </summary>
	public float m_fDistance; // squared distance to the target
	public int m_iLevel;
	/// <summary>
	/// Fixed y that every move and Set_Stable eases toward.
	/// </summary>
	private float m_fWaterHeight;
	public bool isFight;
	/// <summary>
	/// Cleared by OnCollisionStay so the next movement step is skipped and the push is not undone;
	/// Do_Move and Do_Fight set it back.
	/// </summary>
	private bool isMovable;
	/// <summary>
	/// Limits damage to one attempt per ATTACK action; reset in Set_Action(ATTACK).
	/// </summary>
	private bool isBitten;
	private bool isStepBack;
	public bool isCaught;
	/// <summary>
	/// Set on death or capture; stops Do_AmphibianAction, both coroutines and the collision
	/// handlers.
	/// </summary>
	private bool isEndofActions;
	public bool isPanic;

    #region Initialize

    void Awake()
	{
		isAlive = true;
		isCaught = false;
		isMovable = true;

		myTransform = transform;
		m_Animator = GetComponentInChildren<Animator>();
		m_AudioSource = gameObject.AddComponent<AudioSource>();

		// Level spread is ±20 % of the saved level, e.g. level 10 gives a ratio of 2 and
		// Random.Range(8, 12), so 8 to 11; at level 3 the ratio truncates to 0 and the range
		// collapses to 3.
		float _LevelRatio = GameManager.savedGame.Level * 0.2f;

		m_iLevel = Random.Range(GameManager.savedGame.Level - (int)_LevelRatio, GameManager.savedGame.Level + (int)_LevelRatio);
        // Clamped to 1..100.
        if (m_iLevel < 1) m_iLevel = 1;
        if (m_iLevel > 100) m_iLevel = 100;

        // Level 10 gives 1.5; the cap of 2 is reached at level 20.
        float fScale = 1 + m_iLevel * 0.05f;
        if (fScale > 2) fScale = 2;

        myTransform.localScale *= fScale;
        m_fAttackRange *= fScale;

        // These use the saved level rather than m_iLevel, e.g. level 10 makes HP and damage ×1.5
        // and speeds ×1.05.
        m_fHP *= 1 + 0.05f * GameManager.savedGame.Level;
        m_fDamage *= 1 + 0.05f * GameManager.savedGame.Level;
        m_fWalkSpeed *= 1 + 0.005f * GameManager.savedGame.Level;
        m_fRunSpeed *= 1 + 0.005f * GameManager.savedGame.Level;
        
        // m_fHealth keeps the scaled maximum as the cap for regeneration and game-over restore.
        m_fHealth = m_fHP;

        // Requires a direct child named Mark_Alarm with a SpriteRenderer, or this throws.
        sr_Alarm = myTransform.Find("Mark_Alarm").GetComponent<SpriteRenderer>();
        sr_Alarm.sprite = spr_Alarm[0];
        sr_Alarm.enabled = false;

        GetComponent<DinoHandler>().Get_DinoScript(2);
	}

	void Start()
	{
		isEndofActions = false;
        m_fTime_Action = 0;

        // Must run before the sensor icon is created, since the icon's offset uses the new
        // position.
        Set_AmphibianToWaterTransform();

        // The icon starts hidden; Check_Enemy shows it once the creature is within 96 units.
        rect_OnTheSensor = DinoSensorCtrl.create_DinoImage(m_iDinoType, myTransform.position.x - PlayerManager.pData.myPosition.x, myTransform.position.z - PlayerManager.pData.myPosition.z);
        rect_OnTheSensor.gameObject.SetActive(false);
        
		action_FightBack = myJaw.GetComponent<ActionFightBack>();
		isFight = false;
		isPanic = false;

		m_fAttackRange *= m_fAttackRange;

		// Removed again in the death branch of myUpdate, so myUpdate stops after death and Do_Die
		// takes over.
		GameManager.dinoUpdater += myUpdate;

		// Default fight target until a collision replaces it.
		obj_HoldedOne = PlayerManager.pData.myTransform.gameObject;
		trans_HoldedOne = PlayerManager.pData.myTransJaw;

		/* IENUM */
		Timing.RunCoroutine(Check_Enemy());
		Timing.RunCoroutine(Check_Behavior());
	}

	public void Set_AmphibianToWaterTransform()
	{
		myWaterTransform = GameObject.Find("Terrains").GetComponent<TerrainManager>().Get_MyWaterTransform();
		myTransform.position = myWaterTransform.position;
        // Water height is a constant 0.8 plus the offset, independent of the water transform's own
        // y.
        m_fWaterHeight = 0.8f + m_fOffsetY;
	}
    #endregion

    #region Update
    /// <summary>
    /// Movement for the current action runs first, then at most one of the death, caught, panic or
    /// fight branches, in that order of priority.
    /// </summary>
    void myUpdate()
	{
		m_fTime_Action += GameManager.m_fDeltaTime;
		if (!isEndofActions)
			Do_AmphibianAction();

		if (!isAlive)
			return;

        // Flags are set before anything else so both coroutines exit on their next pass;
        // Set_Action(DIE) resets the timer, so Do_Die counts its 5 and 10 second stages from here.
        if (m_fHP <= 0)
        {
            if (sr_Alarm.enabled)
                sr_Alarm.enabled = false;

            action_FightBack.enabled = false;
            myJaw.gameObject.SetActive(false);
            isAlive = false;
            isFight = false;
            isEndofActions = true;
            Set_Action(GameManager.ACTION_IDX.DIE);
            GetComponentInChildren<SkinChanger>().Dissolve();
            Play_DinoSnd(GameManager.DinoSnd_Idx.Die);
            Timing.RunCoroutine(Do_Die(), Segment.LateUpdate);
            GameManager.set_DinoInfo(m_iDinoType);
            GameManager.dinoUpdater -= myUpdate;
            Destroy(rect_OnTheSensor.gameObject);
            GetComponent<Rigidbody>().isKinematic = true;
            return;
		}
        else if (isCaught)
        {
            // Do_AmphibianAction called Set_Action(WALK) when capture began, so this fires 2.4 s
            // after capture; zeroing HP sends the next call through the death branch.
            if (m_fTime_Action > 2.4f) // suffocation
            {
                Debug.Log(string.Concat( "I am caught but still alive: ", name, 
                    ", action = ", m_iActionIndex, ", hp = ", m_fHP));
                myTransform.SetParent(null);
                m_fHP = 0;
                return;
            }
        }
        else if (isPanic)
        {
            // Panic started with Set_Action(IDLE) in Check_Enemy, so it lasts
            // PlayerManager.m_fRoarLast seconds.
            if (m_fTime_Action > PlayerManager.m_fRoarLast)
            {
                isPanic = false;
                sr_Alarm.enabled = false;
                return;
            }
        }
        else if (isFight)
        {
            // Fight logic pauses while the HIT animation flag is set.
            if (!m_Animator.GetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.HIT]) && !isCaught)
            {
                if (PlayerManager.pData.isInvincible)
                {
                    // The away-from-player direction is recomputed when not already walking or
                    // running, or after 3 s of movement; otherwise the current retreat heading is
                    // kept.
                    if (!m_iActionIndex.Equals(GameManager.ACTION_IDX.RUN) &&
                        !m_iActionIndex.Equals(GameManager.ACTION_IDX.WALK) || m_fTime_Action > 3f)
                    {
                        m_vMoveDirection = myTransform.position - PlayerManager.pData.myPosition;
                    }
                    m_vMoveDirection.Normalize();
                    Set_Action(GameManager.ACTION_IDX.WALK);
                    isFight = false;
                    return;
                }

                Do_Fight();
            }
        }
	}

	/// <summary>
	/// Wanders only after 5 s with no fight, panic or capture: when the sensor icon is shown it
	/// walks in a random direction, otherwise it idles.
	/// </summary>
	IEnumerator<float> Check_Behavior()
	{
		while (isAlive)
		{
			if (isEndofActions)
				break;

			if (m_fTime_Action >= 5 && !isFight && !isPanic && !isCaught) // action
			{
				if (rect_OnTheSensor.gameObject.activeSelf)
				{
					m_fTime_Action = 0;
					Get_RandomDirection();
					Set_Action(GameManager.ACTION_IDX.WALK);
				}
				else
				{
					if (!m_iActionIndex.Equals(GameManager.ACTION_IDX.IDLE))
					{
						Set_Action(GameManager.ACTION_IDX.IDLE);
					}
				}
				    
			}
			yield return Timing.WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Random.Range(0, 100) yields 0..99, giving 25 % each for right, left, back and, in the
	/// remaining 75..99 case, forward.
	/// </summary>
	void Get_RandomDirection()
	{
		m_vMoveDirection = myTransform.forward;
		int rand = Random.Range(0, 100);
		if (rand < 25)
		{
			m_vMoveDirection = myTransform.right;
		}
		else if (rand < 50)
		{
			m_vMoveDirection = -myTransform.right;
		}
		else if (rand < 75)
		{
			m_vMoveDirection = -myTransform.forward;
		}
		m_vMoveDirection.Normalize();
	}

	/// <summary>
	/// Runs in LateUpdate: for the first 5 s it drops at 10 units/s down to terrain height plus
	/// offset, from 5 to 10 s it sinks 1 unit/s, and after 10 s the object is destroyed.
	/// </summary>
	IEnumerator<float> Do_Die()
	{
		while (Application.isPlaying)
		{
			m_fTime_Action += GameManager.m_fDeltaTime;
			if (m_fTime_Action > 10)
			{
				Destroy(gameObject);
				break;
			}
			else if (m_fTime_Action > 5)
			{
				myTransform.position -= Vector3.up * GameManager.m_fDeltaTime;
			}
            else
            {
                if (myTransform.position.y > (TerrainManager.get_MyHeight(myTransform.position) + m_fOffsetY))
                {
                    myTransform.position -= Vector3.up * GameManager.m_fDeltaTime * 10;
                }
            }
			yield return Timing.WaitForSeconds(GameManager.m_fDeltaTime);
		}
	}

	/// <summary>
	/// The caught branch runs once, because it sets isEndofActions; ATTACK and DIE have no branch
	/// here, since fight movement comes from Do_Fight.
	/// </summary>
	void Do_AmphibianAction()
	{
		if (isCaught)
		{
			Set_Action(GameManager.ACTION_IDX.WALK);
			Play_DinoSnd(GameManager.DinoSnd_Idx.Die);
			isEndofActions = true;
			if (sr_Alarm.enabled)
				sr_Alarm.enabled = false;
			return;
		}
		else
			if (m_iActionIndex.Equals(GameManager.ACTION_IDX.IDLE))
		{
			Set_Stable();
			return;
		}
		else if (m_iActionIndex.Equals(GameManager.ACTION_IDX.HIT))
		{
			Set_Stable();
			// HIT ends after 3 s, on death, or when the game leaves PLAY.
			if (m_fHP <= 0 || m_fTime_Action >= 3 || !GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY)) // after the hit take place and do what ever we have to do
			{
				sr_Alarm.enabled = false;
				Set_Action(GameManager.ACTION_IDX.IDLE);
			}
		}
		else if (m_iActionIndex.Equals(GameManager.ACTION_IDX.WALK)) // normal walk
		{
			// While fighting, Do_Fight moves the creature instead.
			if (!isFight)
				Do_Move(m_fWalkSpeed);
		}
		else if (m_iActionIndex.Equals(GameManager.ACTION_IDX.RUN) && !isFight)
		{
			Do_Move(m_fRunSpeed);
		}
	}

	/// <summary>
	/// Eases toward water height at the current yaw, levelling out any pitch or roll.
	/// </summary>
	void Set_Stable()
	{
		m_vTargetPosition = new Vector3(myTransform.position.x, m_fWaterHeight, myTransform.position.z);
		m_fTargetAngle = myTransform.eulerAngles.y;

		myTransform.position = Vector3.Lerp(myTransform.position, m_vTargetPosition, m_fRunSpeed * GameManager.m_fDeltaTime);
		myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.Euler(0, m_fTargetAngle, 0), m_fWalkSpeed * GameManager.m_fDeltaTime);
	}

	/// <summary>
	/// Out of range it chases; in range it sways, turns toward the player, makes at most one bite
	/// per attack and cycles attacks.
	/// </summary>
	void Do_Fight()
	{
        #region if already dead
        if (m_fHP <= 0) // hp
		{
			if (!m_iActionIndex.Equals(GameManager.ACTION_IDX.IDLE) || !m_iActionIndex.Equals(GameManager.ACTION_IDX.DIE))
				Set_Action(GameManager.ACTION_IDX.IDLE);
			return;
        }
        #endregion
        else if (m_fDistance > m_fAttackRange)
        {
            if (m_iActionIndex.Equals(GameManager.ACTION_IDX.RUN))
            {
                Do_Move(m_fRunSpeed);
            }
            else if (m_iActionIndex.Equals(GameManager.ACTION_IDX.WALK))
            {
                Do_Move(m_fWalkSpeed);
            }
            else
            {
                Set_Action(GameManager.ACTION_IDX.RUN);
                Do_Move(m_fRunSpeed);
            }
        }
		else
        {
            #region Step back and forth a bit while facing the target
            // Sways 0.3 units forward or back; the direction flips each time an attack runs past
            // its duration.
            if (isMovable)
            {
                if (isStepBack)
                    m_vTargetPosition = myTransform.position - myTransform.forward * 0.3f;
                else
                    m_vTargetPosition = myTransform.position + myTransform.forward * 0.3f;
                m_vTargetPosition.y = m_fWaterHeight;
                myTransform.position = Vector3.Lerp(myTransform.position, m_vTargetPosition, m_fWalkSpeed * GameManager.m_fDeltaTime);

                m_vMoveDirection = PlayerManager.pData.myPosition - myJaw.position;
                m_vMoveDirection.Normalize();
                // Atan2(x, z) gives the yaw from +z, e.g. direction (1, 0, 0) gives 90°.
                m_fTargetAngle = Mathf.Atan2(m_vMoveDirection.x, m_vMoveDirection.z) * Mathf.Rad2Deg;
                if (m_fTargetAngle < 0)
                    m_fTargetAngle += 360f;
                myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.Euler(0, m_fTargetAngle, 0), 2f * GameManager.m_fDeltaTime);
            }
            else
            {
                // Skips one step after a collision push.
                isMovable = true;
            }
            #endregion

            #region If target isn't killed
            // Needs the jaw's isAttack flag and a player who is not jumping; either way the flag
            // is cleared so it cannot carry over.
            if (!isBitten && m_fTime_Action >= m_fBiteTime)
			{
                if (action_FightBack.isAttack && !PlayerManager.pData.isJumping)
                {
                    isBitten = true;
                    action_FightBack.isAttack = false;
                    // When the damage call returns false the fight ends: the target resets to the
                    // player, the creature idles and a blood effect plays at the jaw.
                    if (!obj_HoldedOne.GetComponent<PlayerDamageCtrl>().get_DamageFromDino(m_fDamage, m_fAttackRange, m_fDistance, myJaw.position, false))
                    {
                        action_FightBack.isAttack = false;
                        obj_HoldedOne = PlayerManager.pData.myTransform.gameObject;
                        trans_HoldedOne = PlayerManager.pData.myTransform;
                        Set_Action(GameManager.ACTION_IDX.IDLE);
                        isFight = false;
                        PlayerManager.set_BloodEffect(myJaw);
                        return;
                    }
                }
                else
                {
                    action_FightBack.isAttack = false;
                }
			}
            #endregion

            #region Action = Attack
            // Entering ATTACK resets isBitten, so with an attack time of 1 a creature kept in
            // range re-attacks and may bite again every 1.3 s.
            if (!m_iActionIndex.Equals(GameManager.ACTION_IDX.ATTACK) &&
				m_fDistance < m_fAttackRange)
            {
				Set_Action(GameManager.ACTION_IDX.ATTACK);
            }
            else if (m_fTime_Action >= m_fAttackTime + 0.3f) // Prolonged attack, toggle isStepBack
            {
                isStepBack = !isStepBack;
				if (m_fDistance <= m_fAttackRange)
					Set_Action(GameManager.ACTION_IDX.ATTACK);
				else
				{
					m_vMoveDirection.Normalize();
					Set_Action(GameManager.ACTION_IDX.RUN);
				}
            }
            #endregion
		}
	}

	/// <summary>
	/// Turns gradually toward m_vMoveDirection but steps along its current forward at water height;
	/// the target is one unit ahead, so each tick moves about m_Speed × delta units, e.g. 3 × 0.02
	/// = 0.06.
	/// </summary>
	void Do_Move(float m_Speed)
	{
		if (!isMovable) // stops when get collided with something else
		{
			isMovable = true;
			return;
		}
		m_fTargetAngle = Mathf.Atan2(m_vMoveDirection.x, m_vMoveDirection.z) * Mathf.Rad2Deg;
		if (m_fTargetAngle < 360)
            m_fTargetAngle += 360f;
        myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.Euler(0, m_fTargetAngle, 0), 2f * GameManager.m_fDeltaTime);
		m_vTargetPosition = myTransform.position + myTransform.forward;
		m_vTargetPosition.y = m_fWaterHeight;
		myTransform.position = Vector3.Lerp(myTransform.position, m_vTargetPosition, m_Speed * GameManager.m_fDeltaTime);
	}

	/// <summary>
	/// Every call restarts the action timer; the animator flags keep at most one of walk, run and
	/// bite set.
	/// </summary>
	public void Set_Action(GameManager.ACTION_IDX _action)
	{
		m_fTime_Action = 0;
		m_iActionIndex = _action;
		switch (m_iActionIndex)
		{
			case GameManager.ACTION_IDX.IDLE:
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.WALK], false);
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RUN], false);
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.HIT], false);
				if (isFight)
				{
					// Pre-loading the timer lets Do_Fight's prolonged-attack check fire 0.3 s
					// later instead of waiting a full attack time.
					m_fTime_Action = m_fAttackTime; // set to prepare for an attack
				}
				break;
			case GameManager.ACTION_IDX.WALK:
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RUN], false);
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.WALK], true);
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);
				break;
			case GameManager.ACTION_IDX.RUN:
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RUN], true);
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.WALK], false);
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);
				break;
			case GameManager.ACTION_IDX.ATTACK:
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.WALK], false);
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RUN], false);
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], true);
				isBitten = false;
                Play_DinoSnd(GameManager.DinoSnd_Idx.Attack);
				break;
			// Being hit cancels panic, shows alarm sprite 0 and drops any pending jaw attack.
			case GameManager.ACTION_IDX.HIT:
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.WALK], false);
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RUN], false);
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.HIT], true);
				if (isPanic)
					isPanic = false;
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
		}
	}
    #endregion

    #region OnCollision()
    /// <summary>
    /// During play a player or baby collision starts a fight against that object; outside play the
    /// creature runs off. Other dinos, only when not already fighting, and obstacles make it run in
    /// a random direction unless it is hit or attacking.
    /// </summary>
    void OnCollisionEnter(Collision other)
	{
		if (isCaught || isPanic || isEndofActions)
			return;
		obj_Collided = other.gameObject;

		if (obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.PLAYER])||
			obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.BABY]))
		{
			if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY)) // Fight
			{
				if (!isFight && !m_iActionIndex.Equals(GameManager.ACTION_IDX.HIT))
				{
					isFight = true;
					obj_HoldedOne = obj_Collided;
					trans_HoldedOne = obj_Collided.transform;
					if (!m_iActionIndex.Equals(GameManager.ACTION_IDX.ATTACK))
						Set_Action(GameManager.ACTION_IDX.ATTACK);
				}
			}
			else // run away
			{
				Get_RandomDirection();
				Set_Action(GameManager.ACTION_IDX.RUN);
			}
		}
		else if ((!isFight && obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.DINO]))||
			obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.OBSTACLE]))
		{
			if (!m_iActionIndex.Equals(GameManager.ACTION_IDX.HIT) &&
				!m_iActionIndex.Equals(GameManager.ACTION_IDX.ATTACK))
			{
				Get_RandomDirection();
				Set_Action(GameManager.ACTION_IDX.RUN);
			}
		}
	}

	/// <summary>
	/// Pushes the creature away each contact frame, 1 unit at rate 2.5 from players or babies and 3
	/// units at rate 5 from dinos or obstacles, using terrain height rather than water height;
	/// isMovable is cleared so the next movement step does not cancel the push.
	/// </summary>
	void OnCollisionStay(Collision other)
	{
		if (isCaught || isPanic || isEndofActions)
			return;

		obj_Collided = other.gameObject;
		if (obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.PLAYER]) ||
			obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.BABY]))
		{
			if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY))
			{
				isMovable = false;
				m_vMoveDirection = myTransform.position - obj_Collided.transform.position;
				m_vMoveDirection.Normalize();
				m_vTargetPosition = m_vMoveDirection + myTransform.position;
				m_vTargetPosition.y = TerrainManager.get_MyHeight(myTransform.position) + m_fOffsetY;
				myTransform.position = Vector3.Lerp(myTransform.position, m_vTargetPosition, 2.5f * GameManager.m_fDeltaTime);
			}
			else
            {
				Get_RandomDirection();
				Set_Action(GameManager.ACTION_IDX.RUN);
			}
			return;
		}
		else if (obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.DINO]) ||
			obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.OBSTACLE]))
		{
			if (!m_iActionIndex.Equals(GameManager.ACTION_IDX.ATTACK))
			{
				isMovable = false;
				m_vMoveDirection = myTransform.position - obj_Collided.transform.position;
				m_vMoveDirection.Normalize();
				m_vMoveDirection *= 3;
				m_vTargetPosition = m_vMoveDirection + myTransform.position;
				m_vTargetPosition.y = TerrainManager.get_MyHeight(myTransform.position) + m_fOffsetY;
				myTransform.position = Vector3.Lerp(myTransform.position, m_vTargetPosition, 5f * GameManager.m_fDeltaTime);
			}
			return;
		}
	}
    #endregion

    #region IENum()
    /// <summary>
    /// Checked in order: beyond 256 by 128 units from the water it teleports back and idles; where
    /// the terrain height plus offset exceeds 1 it runs back; beyond 10 by 5 units it runs back.
    /// Each run resets the action timer, so Check_Behavior's 5 s wander cannot start while it is
    /// outside.
    /// </summary>
    void Check_Boundary()
	{
		if (myTransform.position.x > myWaterTransform.position.x + 256 ||
			myTransform.position.x < myWaterTransform.position.x - 256 ||
			myTransform.position.z > myWaterTransform.position.z + 128 ||
			myTransform.position.z < myWaterTransform.position.z - 128)
		{
			myTransform.position = myWaterTransform.position;
			Set_Action(GameManager.ACTION_IDX.IDLE);
		}
        if (TerrainManager.get_MyHeightForOnce(myTransform, false) + m_fOffsetY > 1) // check if it jumped over ceiling
		{
			m_vMoveDirection = myWaterTransform.position - myTransform.position;
			m_vMoveDirection.Normalize();
			Set_Action(GameManager.ACTION_IDX.RUN);
		}
		if (myTransform.position.x > myWaterTransform.position.x + 10 ||
			myTransform.position.x < myWaterTransform.position.x - 10 ||
			myTransform.position.z < myWaterTransform.position.z - 5 ||
			myTransform.position.z > myWaterTransform.position.z + 5)
		{
			m_vMoveDirection = myWaterTransform.position - myTransform.position;
			m_vMoveDirection.Normalize();
			Set_Action(GameManager.ACTION_IDX.RUN);
			return;
		}
	}

	/// <summary>
	/// Each pass waits 0.3 s. While fighting it measures the distance to the held target and drops
	/// the fight beyond 40 units (1600 squared) or outside play; otherwise it measures to the
	/// player, may start a fight and regenerates 1 HP per pass.
	/// </summary>
	IEnumerator<float> Check_Enemy()
	{
		while (isAlive)
		{
			if (isEndofActions || isCaught) // stop checking if it's the end or caught
				break;
			if (isFight)
			{
				// A destroyed target compares equal to null in Unity, so the player becomes the
				// target again.
				if (trans_HoldedOne == null)
				{
					obj_HoldedOne = PlayerManager.pData.myTransform.gameObject;
					trans_HoldedOne = PlayerManager.pData.myTransform;
				}
				m_fDistance = new Vector2(trans_HoldedOne.position.x - myJaw.position.x, trans_HoldedOne.position.z - myJaw.position.z).sqrMagnitude;
				if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY))
				{
					if (m_fDistance >= 1600f)
					{
						isFight = false;
						m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);
					}
					if (m_fDistance > m_fAttackRange)
                    {
						isStepBack = false;
                    }
				}
				else
                {
					isFight = false;
					m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);
					Get_RandomDirection();
					Set_Action(GameManager.ACTION_IDX.WALK);
					obj_HoldedOne = PlayerManager.pData.myTransform.gameObject;
					trans_HoldedOne = PlayerManager.pData.myTransform;
				}
			}
			else
			{
				m_fDistance = new Vector2(PlayerManager.pData.myPosition.x - myJaw.position.x, PlayerManager.pData.myPosition.z - myJaw.position.z).sqrMagnitude;
                #region chase the target if it is close enough
                // Doubling a squared range means a true distance under √2 times the range, e.g.
                // range 4 gives 32, about 5.66 units.
                if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY) && m_fDistance < (m_fAttackRange * 2))
				{
					isFight = true;
                    isStepBack = false;
                }
                #endregion
                #region recover
                if (m_fHP < m_fHealth)
				{
					m_fHP++;
				}
				#endregion
			}
            if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.GAMEOVER) && m_fHP < m_fHealth)
            {
                m_fHP = m_fHealth;
            }
			#region the target is close enough
			// 900 is 30 squared, so roar and shockwave reach within 30 units.
			if (m_fDistance < 900f)
            {
                #region Amphibian panics
                if (!isPanic && PlayerManager.pData.isRoar) 
				{
					isFight = false;
					isPanic = true;
					Set_Action(GameManager.ACTION_IDX.IDLE);
					sr_Alarm.enabled = true;
					sr_Alarm.sprite = spr_Alarm[1];
                }
                #endregion
                // The extra 0.3 s wait after shockwave damage lets the break below catch a death
                // it caused.
                if (PlayerManager.pData.isShockwave)
                {
					PlayerManager.set_ShockWaveDamage(gameObject);
                    isFight = true;
                    yield return Timing.WaitForSeconds(0.3f);
                    if (!isAlive) break;
                }
            }
			#endregion
            // 1.5 on squared values is about 1.22 times the range; unlike the check above, this
            // one does not depend on the game state.
            if (!isFight && 
				m_fDistance < (m_fAttackRange * 1.5f)) // the target is not that far away?
			{
				isFight = true;
				isStepBack = false;
			}
			// The icon offset is the world offset scaled by 0.67; 9216 is 96 squared, so the icon
			// hides beyond 96 units and reappears with the appear sound inside it.
			if (rect_OnTheSensor.gameObject.activeSelf) // HUD
			{
				rect_OnTheSensor.localPosition = new Vector2( ((myTransform.position.x - PlayerManager.pData.myPosition.x) * 0.67f),
                                                              ((myTransform.position.z - PlayerManager.pData.myPosition.z) * 0.67f));
                if (m_fDistance > 9216f) // is the target far away 
				{
					rect_OnTheSensor.gameObject.SetActive(false);
				}
			}
			else
			if (m_fDistance < 9216f && isAlive) // was the target far away and it's coming close now ?
			{
				rect_OnTheSensor.gameObject.SetActive(true);
				Play_DinoSnd(GameManager.DinoSnd_Idx.Appear);
			}
			Check_Boundary(); // if Amphibian has gone somewhere, reset to its original position
			Check_Alarm();
			yield return Timing.WaitForSeconds(0.3f);
		}
	}
	/// <summary>
	/// Turns the alarm toward the camera; hides it when neither hit nor panicking, and shows sprite
	/// 1 while panicking.
	/// </summary>
	void Check_Alarm()
	{
		if (sr_Alarm.enabled)
		{
            if (!isAlive || isCaught)
            {
                sr_Alarm.enabled = false;
                return;
            }
            sr_Alarm.transform.rotation = FollowTarget.cameraInfo.myRotation;
			if (!m_Animator.GetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.HIT]) && !isPanic)
			{
				sr_Alarm.enabled = false;
                return;
			}
			else
			if (m_Animator.GetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.HIT]) && isPanic)
			{
				sr_Alarm.sprite = spr_Alarm[1];
                sr_Alarm.enabled = true;
                return;
			}	
		}
		else
		{
			if(isPanic)
            {
                sr_Alarm.enabled = true;
                sr_Alarm.sprite = spr_Alarm[1];
            }
		}
	}
    #endregion

    #region To know where Amphibian is pushed or pushed back
    /// <summary>
    /// Maps the 2D push onto x and z; doubling does not change speed, because Do_Move uses only the
    /// angle. When isRun is false, rand 41..99 (59 %) runs and 0..40 (41 %) idles.
    /// </summary>
    public void Set_MoveDirection(Vector2 newVector, bool isRun)
    {
        newVector *= 2;
		m_vMoveDirection = new Vector3(newVector.x, 0, newVector.y);
		m_fTime_Action = 0;
		int rand = Random.Range(0, 100);
		if (isRun)
		{
			Set_Action(GameManager.ACTION_IDX.RUN);
			return;
		}
		if (rand > 40)
		{
			Set_Action(GameManager.ACTION_IDX.RUN);
		}
		else
		{
			Set_Action(GameManager.ACTION_IDX.IDLE);
		}
	}
    #endregion
    /// <summary>
    /// Replaces the clip on the single added AudioSource, so a new sound cuts off the previous one.
    /// </summary>
    void Play_DinoSnd(GameManager.DinoSnd_Idx _idx)
    {
        m_AudioSource.clip = audioClips[GameManager.m_DinoSndIdx[_idx]];
        m_AudioSource.Play();
    }
}

/*
 * Drives one companion creature that follows the player, joins the player's fights against objects
 * tagged as dinos, bites them, takes their damage, heals and levels up from saved game data.
 * Per-frame work runs through the public babyUpdate, which dispatches on the current action, while
 * two MEC coroutines on the LateUpdate segment poll on timers: Check_Parent every 0.3 s picks
 * targets and follow or idle moves, and Check_Enemy every 0.1 s refreshes the squared target
 * distance. The target references, m_fDistance, m_vMoveDirection and the action index are shared
 * by all these paths. Start_BabyHealth must run before any damage, heal or death path, because the
 * health-bar delegate stays null until then.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MEC;

public class BabyManager : MonoBehaviour
{
	/// <summary>
	/// Delegate types that hold methods of other scene components, bound once in Start and
	/// Start_BabyHealth so that later calls need no scene lookup.
	/// </summary>
	delegate GameObject dlg_getAttackedOne();
	delegate void dlg_CheckGameHealth(DinoHandler _Handler);
	delegate void dlg_SetDamageDigits(Transform _parent, int textIdx, int _value, int _colorIdx, Vector3 _pos, bool _hit, int comboCount);
	delegate void dlg_SetBabyHealthBar(int babyIndex, float _hp);

	/// <summary>
	/// Indexes GameManager.savedGame.babyInfo, picks the skin through modulo 4 and offsets
	/// formation slots through (index - 1.5), so indices 0 to 3 spread from -1.5 to 1.5 around the
	/// player.
	/// </summary>
	public int m_iBabyIndex;
	/// <summary>
	/// Added to the terrain height wherever the body is placed on the ground.
	/// </summary>
	public float m_fOffsetY;
	public GameObject myJaw, obj_Extra1, obj_Extra2;
	public AudioClip Snd_Attack, Snd_Walk, Snd_Die;

	/// <summary>
	/// Normalized heading read by Do_Move and Do_Fight, and written by Do_Fight, Check_Parent,
	/// Move_Away, Get_RandomDirection and Set_ActionAttack.
	/// </summary>
	public Vector3 m_vMoveDirection;
	public bool isFight, isAlive;

	Transform myTransform, myJawTransform;
	/// <summary>
	/// Changed only through Set_Action, which also resets m_fTime_Action, so every timer check
	/// measures time since the last action change.
	/// </summary>
	GameManager.ACTION_IDX m_iActionIndex;
	/// <summary>
	/// A non-null obj_HoldedOne means a target is held. obj_Collided is the last contact, and
	/// Move_Away reads it.
	/// </summary>
	GameObject obj_PlayersGame, obj_HoldedOne, obj_Collided;
	Transform trans_HoldedOne;
	SpriteRenderer sr_Mark;
	Animator m_Animator;
	AudioSource m_AudioSource;
	Rigidbody m_RigidBody;
	ActionBabyAttack action_Attack;
	DinoHandler dinoHandler;
	/// <summary>
	/// m_vAlarmPos is the Mark_Alarm child's local position, captured once and passed as the offset
	/// for damage digits.
	/// </summary>
	Vector3 m_vTargetPosition, m_vAlarmPos;

	float m_fWalkSpeed, m_fRunSpeed, m_fAttackRange;
	/// <summary>
	/// m_fDistance is the squared horizontal jaw-to-target distance, compared directly against
	/// dinoHandler.m_fAttackRange with no square root. m_fDistParent is the squared distance to the
	/// player.
	/// </summary>
	float m_fTargetAngle, m_fTime_Action, m_fDistance, m_fDistParent;

	/// <summary>
	/// Maximum health after scaling. m_fHP below is the current value, and it is capped at this
	/// maximum.
	/// </summary>
	public float m_fHealth;
	float m_fHP, m_fDamage;
	/// <summary>
	/// Grows by 0.3 on each Check_Parent pass during PLAY and becomes experience in Set_BabyResult.
	/// </summary>
	float m_fTime_Play, m_fHeadAngle;
	int Level;

	/// <summary>
	/// isBitten limits damage to one hit per bite and is reset when BITE starts. isMovable is
	/// cleared by Move_Away so that the next steering frame is skipped and does not undo the push.
	/// </summary>
	bool isBitten;
	bool isStepBack, isMovable;

	dlg_getAttackedOne get_PlayersAttackedOne;
	dlg_CheckGameHealth check_GameHealth;
	dlg_SetDamageDigits set_DamageDigits;
	dlg_SetBabyHealthBar set_BabyHealthBar;

	/// <summary>
	/// Caches the components before Start uses them. The AudioSource is added at runtime rather
	/// than read from the object.
	/// </summary>
	void Awake()
	{
		myTransform = transform;
		m_Animator = GetComponentInChildren<Animator>();
		m_AudioSource = gameObject.AddComponent<AudioSource>();
		m_RigidBody = GetComponent<Rigidbody>();
		set_BabyHealthBar = null;
	}

	/// <summary>
	/// The order matters: action_Attack is fetched before Init_ActionAttack writes to it. The IDLE
	/// action set earlier touches only the animator, so it is safe to set before action_Attack
	/// exists.
	/// </summary>
	void Start()
	{
		m_AudioSource.loop = false;
		isAlive = true;
		isMovable = true;

		Set_Action(GameManager.ACTION_IDX.IDLE);
		m_fTime_Action = 0f;

		// GameObject.Find returns null when no object has that name, so the GetComponent call
		// would throw and leave the delegates unbound.
		PlayerManager playerHandler = GameObject.Find("Player").GetComponent<PlayerManager>();
		get_PlayersAttackedOne = new dlg_getAttackedOne(playerHandler.Get_AttackedOne);
		check_GameHealth = new dlg_CheckGameHealth(playerHandler.Check_GameHealth);
		set_DamageDigits = new dlg_SetDamageDigits(GameObject.Find("Eff_DamageDigits").GetComponent<DamageDigitCtrl>().Set_DamageDigits);

		Set_BabyValues();
		m_fHeadAngle = 0f;

		action_Attack = myJaw.GetComponent<ActionBabyAttack>();
		myJawTransform = myJaw.transform;
		Init_ActionAttack();

		// Skin index example: baby index 5 gives skin 1.
		GetComponentInChildren<SkinChanger>().Change_Skin(m_iBabyIndex % 4);
		m_AudioSource.clip = Snd_Attack;
		m_AudioSource.Play();

		Timing.RunCoroutine(Check_Parent(), Segment.LateUpdate);
		Timing.RunCoroutine(Check_Enemy(), Segment.LateUpdate);
	}

	/// <summary>
	/// Recomputes stats from the saved levels, for example baby Level 10 and game Level 20: scale
	/// 1.5, HP 150*2 = 300, damage 20, run 15*1.1 = 16.5, walk 8.25, attack range (7.5)^2 = 56.25.
	/// It resets m_fHealth but leaves the current m_fHP as it is.
	/// </summary>
	void Set_BabyValues()
	{
		Level = GameManager.savedGame.babyInfo[m_iBabyIndex].Level;
		m_fHP = 150f;
		m_fDamage = 10f;
		m_fRunSpeed = 15f;
		m_fWalkSpeed = m_fRunSpeed * 0.5f;

		var sizeScale = 1f + Level * 0.05f;
		// The scale caps at 2, which is reached at baby Level 20. Higher levels no longer grow the
		// body.
		if (sizeScale > 2f) sizeScale = 2f;
		myTransform.localScale = new Vector3(sizeScale, sizeScale, sizeScale);

		m_fAttackRange *= sizeScale;

		m_fHP = m_fHP * (1f + 0.05f * GameManager.savedGame.Level);
		m_fDamage = m_fDamage * (1f + 0.05f * GameManager.savedGame.Level);
		m_fWalkSpeed = m_fWalkSpeed * (1f + 0.005f * GameManager.savedGame.Level);
		m_fRunSpeed = m_fRunSpeed * (1f + 0.005f * GameManager.savedGame.Level);

		m_fHealth = m_fHP;
		m_fAttackRange = 5f * sizeScale;
		m_fAttackRange *= m_fAttackRange;
		// Writes the computed attack and speed back to the save data, which Check_BabyLevelUp
		// later persists through SaveGame.
		GameManager.savedGame.babyInfo[m_iBabyIndex].Attack = m_fDamage;
		GameManager.savedGame.babyInfo[m_iBabyIndex].Speed = m_fRunSpeed;

		// Requires a child named Mark_Alarm. Without it, .gameObject throws and the rest of the
		// setup is skipped.
		GameObject obj_Mark = myTransform.Find("Mark_Alarm").gameObject;
		m_vAlarmPos = new Vector3(obj_Mark.transform.localPosition.x, obj_Mark.transform.localPosition.y, obj_Mark.transform.localPosition.z);
		sr_Mark = obj_Mark.GetComponent<SpriteRenderer>();
		sr_Mark.enabled = false;

		// The extras are only switched on here and never off, so they stay visible once the level
		// thresholds are passed.
		if (GameManager.savedGame.babyInfo[m_iBabyIndex].Level > 9)
		{
			obj_Extra1.SetActive(true);
		}
		if (GameManager.savedGame.babyInfo[m_iBabyIndex].Level > 19)
		{
			obj_Extra2.SetActive(true);
		}
	}

	/// <summary>
	/// Advances the action timer even after death. The HP check turns the first non-positive value
	/// into a single DIE transition, because isAlive then goes false and both coroutine loops end.
	/// </summary>
	public void babyUpdate()
	{
		m_fTime_Action += GameManager.m_fDeltaTime;
		if (isAlive)
		{
			if (m_fHP <= 0f)
			{
				isAlive = false;
				isFight = false;
				Set_Action(GameManager.ACTION_IDX.DIE);
				m_RigidBody.isKinematic = true;
				m_RigidBody.detectCollisions = false;

				// Invoking a null delegate throws, so death needs Start_BabyHealth to have bound
				// the bar first.
				set_BabyHealthBar(m_iBabyIndex, 0f);
			}
			else
			{
				Do_BabyActions();
			}
		}
	}

	/// <summary>
	/// HIT lasts 3 s of action time before returning to IDLE. MOVE uses walk speed only while
	/// MOVEINDEX is 0 and run speed otherwise. Fighting is skipped while HIT and is cancelled once
	/// the game leaves PLAY.
	/// </summary>
	void Do_BabyActions()
	{
		if (m_iActionIndex.Equals(GameManager.ACTION_IDX.HIT))
		{
			Set_Stable();
			if (m_fTime_Action >= 3f)
			{
				sr_Mark.enabled = false;
				if (m_fHP > 0f)
				{
					Set_Action(GameManager.ACTION_IDX.IDLE);
				}
			}
		}
		else if (m_iActionIndex.Equals(GameManager.ACTION_IDX.IDLE))
		{
			Set_Stable();
		}
		else if (m_iActionIndex.Equals(GameManager.ACTION_IDX.MOVE))
		{
			if (m_Animator.GetInteger(GameManager.m_AnimHashes[GameManager.ANIM_IDX.MOVEINDEX]).Equals(0))
			{
				Do_Move(m_fWalkSpeed);
			}
			else
			{
				Do_Move(m_fRunSpeed);
			}
		}

		if (isFight)
		{
			if (!GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY))
			{
				isFight = false;
				Set_Action(GameManager.ACTION_IDX.IDLE);
			}
			else if (!m_iActionIndex.Equals(GameManager.ACTION_IDX.HIT))
			{
				if (m_fHP > 0f)
				{
					Do_Fight();
				}
			}
		}
	}

	/// <summary>
	/// Eases the body toward terrain height at a Lerp factor of runSpeed*dt, for example 15*0.02 =
	/// 0.3 of the gap per frame. Vector3.Lerp clamps the factor to 1. It also slerps pitch and roll
	/// back to zero while keeping the current yaw.
	/// </summary>
	void Set_Stable()
	{
		//height stable
		m_vTargetPosition.Set(myTransform.position.x, TerrainManager.get_MyHeight(myTransform.position) + m_fOffsetY, myTransform.position.z);
		myTransform.position = Vector3.Lerp(myTransform.position, m_vTargetPosition, m_fRunSpeed * GameManager.m_fDeltaTime);

		//direction stable
		m_fTargetAngle = myTransform.eulerAngles.y;
		myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.Euler(0f, m_fTargetAngle, 0f), 2f * GameManager.m_fDeltaTime);
	}

	/// <summary>
	/// With no valid target it heads 5 units in front of the player. With a target it turns toward
	/// it and keeps moving while farther than half the attack range, starts a bite within 0.4 of
	/// the range, and leaves the band between 0.4 and 0.5 to the current action. Example: a range
	/// of 56.25 gives 28.1 and 22.5.
	/// </summary>
	void Do_Fight()
	{
		if (isMovable)
		{
			m_fTargetAngle = myTransform.eulerAngles.y;
			if (!Validate_Target())
			{
				if (!m_iActionIndex.Equals(GameManager.ACTION_IDX.MOVE) && !m_iActionIndex.Equals(GameManager.ACTION_IDX.BITE))
				{
					Set_Action(GameManager.ACTION_IDX.MOVE);
				}
				m_vMoveDirection = PlayerManager.pData.myPosition + PlayerManager.pData.myTransform.forward * 5f - myJawTransform.position;
				m_vMoveDirection.Normalize();
				return;
			}
			m_vMoveDirection = trans_HoldedOne.position - myJawTransform.position;
			m_vMoveDirection.Normalize();

			// Atan2(x, z) measures yaw from +z toward +x, as Unity's Euler y does. For example,
			// direction (1,0,0) gives 90, and negative results are shifted into 0 to 360.
			m_fTargetAngle = Mathf.Atan2(m_vMoveDirection.x, m_vMoveDirection.z) * Mathf.Rad2Deg;
			if (m_fTargetAngle < 0f) m_fTargetAngle += 360f;
			myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.Euler(m_fHeadAngle, m_fTargetAngle, 0f), 2f * GameManager.m_fDeltaTime);

			if (m_fDistance > dinoHandler.m_fAttackRange * 0.5f && !m_iActionIndex.Equals(GameManager.ACTION_IDX.BITE))
			{
				if (!m_iActionIndex.Equals(GameManager.ACTION_IDX.MOVE))
				{
					Set_Action(GameManager.ACTION_IDX.MOVE);
				}
				return;
			}
		}
		else
		{
			// A push from Move_Away skips one steering pass but still allows the bite checks
			// below.
			isMovable = true;
		}

		if (m_fDistance <= dinoHandler.m_fAttackRange * 0.4f && !m_iActionIndex.Equals(GameManager.ACTION_IDX.BITE))
		{
			Set_Action(GameManager.ACTION_IDX.BITE);
		}

		if (m_iActionIndex.Equals(GameManager.ACTION_IDX.BITE))
		{
			// During a bite the body lunges one unit along the heading only while still beyond 0.4
			// of the range. It uses run speed when BITEINDEX is 6, and the bite ends after 1.3 s
			// or on End_Bite.
			m_vTargetPosition = myTransform.position;
			if (m_fDistance > dinoHandler.m_fAttackRange * 0.4f)
			{
				m_vTargetPosition += m_vMoveDirection;
			}
			m_vTargetPosition.y = TerrainManager.get_MyHeight(m_vTargetPosition) + m_fOffsetY;

			if (m_Animator.GetInteger(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITEINDEX]).Equals(6))
			{
				myTransform.position = Vector3.Lerp(myTransform.position, m_vTargetPosition, m_fRunSpeed * GameManager.m_fDeltaTime);
			}
			else
			{
				myTransform.position = Vector3.Lerp(myTransform.position, m_vTargetPosition, m_fWalkSpeed * GameManager.m_fDeltaTime);
			}

			if (m_fTime_Action > 1.3f)
			{
				Set_Action(GameManager.ACTION_IDX.IDLE);
			}
		}
	}

	/// <summary>
	/// Clears the target and fight flags. trans_HoldedOne and dinoHandler keep stale values, which
	/// is why callers test obj_HoldedOne before using them.
	/// </summary>
	void Init_ActionAttack()
	{
		isFight = false;
		action_Attack.isAttack = false;
		obj_HoldedOne = null;
		obj_PlayersGame = null;
	}

	/// <summary>
	/// True only while a target is held, is not caught and, while this creature lives, is still
	/// alive. A target that has died heals this creature by 30% of the target's maximum health, for
	/// example 60 for a 200 health target, and drops it.
	/// </summary>
	bool Validate_Target()
	{
		if (obj_HoldedOne != null)
		{
			if (dinoHandler.isCaught)
			{
				Init_ActionAttack();
				return false;
			}

			if (m_fHP > 0f)
			{
				//If my dino players died who attacked this baby
				if (!dinoHandler.isAlive || dinoHandler.m_fHP <= 0f)
				{
					Get_HealthBack((int)(dinoHandler.m_fHealth * 0.3f));
					Init_ActionAttack();
					return false;
				}
			}
			return true;
		}

		return false;
	}

	public void Check_Bite()// animation event
	{
		// In invincible mode the damage passed is the target's HP plus 1. Set_DamageToDino does
		// not scale that value, so a held target drops to zero or below.
		if (!isBitten && action_Attack.isAttack)
		{
			isBitten = true;
			if (PlayerManager.pData.isInvincible)
			{
				Set_DamageToDino(dinoHandler.m_fHP + 1f, Random.Range(0f, 100f), -1);
			}
			else
			{
				Set_DamageToDino(m_fDamage, Random.Range(0f, 100f), -1);
			}
		}
	}
	/// <summary>
	/// Returns to IDLE at the end of the bite clip unless already dead.
	/// </summary>
	public void End_Bite()
	{
		if (isAlive)
		{
			Set_Action(GameManager.ACTION_IDX.IDLE);
		}
	}

	/// <summary>
	/// Damage falls off with distance: beyond the range it is 0, beyond 0.75 of the range it is
	/// x(0.5 to 0.7), beyond 0.5 it is x(0.75 to 0.95). Past half the range a roll where rand^2
	/// &lt; 100 + distance zeroes it, for example rand 10 at distance 80. Within half the range,
	/// rand &lt; 20 gives x(2 to 2.2) with txtIdx 1, and otherwise x(1.3 to 1.7).
	/// </summary>
	void Set_DamageToDino(float damage, float randNum, int txtIdx)
	{
		if (PlayerManager.pData.isInvincible)
		{
			// Invincible mode also heals this creature by half the target's maximum health, capped
			// at its own maximum, and shows the heal as a negative number.
			if (m_fHP < m_fHealth)
			{
				m_fHP += dinoHandler.m_fHealth * 0.5f;
				if (m_fHP > m_fHealth) m_fHP = m_fHealth;

				set_DamageDigits(myTransform, -1, (int)(-dinoHandler.m_fHealth * 0.5f), 5, m_vAlarmPos, false, 0);

			}
		}
		else
		{
			if (m_fDistance > dinoHandler.m_fAttackRange)
			{
				damage = 0f;
			}
			else if (m_fDistance > dinoHandler.m_fAttackRange * 0.75f)
			{
				damage *= 0.5f + randNum * 0.002f;
			}
			else if (m_fDistance > dinoHandler.m_fAttackRange * 0.5f)
			{
				damage *= 0.75f + randNum * 0.002f;
			}

			if (m_fDistance <= dinoHandler.m_fAttackRange * 0.5f)
			{
				if (randNum < 20f)
				{
					damage *= 2f + randNum * 0.01f;
					txtIdx = 1;
				}
				else
				{
					damage *= 1.3f + randNum * 0.004f;
				}
			}
			else
			{
				//over half distance
				if (randNum * randNum < 100f + m_fDistance || damage < 1f)
				{
					damage = 0f;
					txtIdx = 2;
				}
			}
		}

		// Damage lands only on a held target. A hit that brings its HP to 0 or below sets txtIdx
		// 0, and a zero result leaves HP untouched while 10000 is shown with txtIdx.
		if (obj_HoldedOne != null)
		{
			if (damage > 0f)
			{
				dinoHandler.m_fHP -= damage;
				if (dinoHandler.m_fHP <= 0f)
				{
					txtIdx = 0;
				}
				PlayerManager.set_BloodEffect(myJawTransform);
				check_GameHealth(dinoHandler);
			}
			else
			{
				damage = 10000f;
			}

			set_DamageDigits(trans_HoldedOne, txtIdx, (int)damage, 1, dinoHandler.m_vAlarmPos, false, 0);
		}
	}

	/// <summary>
	/// Consumes a pending push by skipping one frame. Otherwise it turns toward the heading and
	/// moves toward a point one unit ahead at a Lerp factor of speed*dt, with the height taken from
	/// the terrain under the current position.
	/// </summary>
	void Do_Move(float m_Speed)
	{
		if (!isMovable)
		{
			isMovable = true;
			return;
		}

		m_fTargetAngle = Mathf.Atan2(m_vMoveDirection.x, m_vMoveDirection.z) * Mathf.Rad2Deg;
		if (m_fTargetAngle < 0f) m_fTargetAngle += 360f;
		myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.Euler(0f, m_fTargetAngle, 0f), 2f * GameManager.m_fDeltaTime);

		// Signed yaw gap folded into 0 to 360. Example: yaw 100 and target 50 give 50, so
		// MOVEINDEX is 2. Yaw 10 and target 50 give 320, so MOVEINDEX is 3 and the point is
		// shifted 0.2 right. A gap within 30 degrees either way gives 1 and a shift of 0.2 left.
		float compareAngle = (myTransform.eulerAngles.y + 360f - m_fTargetAngle) % 360f;
		int indexMove = m_Animator.GetInteger(GameManager.m_AnimHashes[GameManager.ANIM_IDX.MOVEINDEX]);
		m_vTargetPosition = myTransform.position + myTransform.forward;
		if (compareAngle > 30f && compareAngle <= 180f)
		{
			if (!indexMove.Equals(2))
			{
				m_Animator.SetInteger(GameManager.m_AnimHashes[GameManager.ANIM_IDX.MOVEINDEX], 2);
			}
		}
		else if (compareAngle > 180f && compareAngle < 330f)
		{
			if (!indexMove.Equals(3))
			{
				m_Animator.SetInteger(GameManager.m_AnimHashes[GameManager.ANIM_IDX.MOVEINDEX], 3);
			}
			m_vTargetPosition += myTransform.right * 0.2f;
		}
		else
		{
			m_Animator.SetInteger(GameManager.m_AnimHashes[GameManager.ANIM_IDX.MOVEINDEX], 1);
			m_vTargetPosition -= myTransform.right * 0.2f;
		}

		m_vTargetPosition.y = TerrainManager.get_MyHeight(myTransform.position) + m_fOffsetY;
		myTransform.position = Vector3.Lerp(myTransform.position, m_vTargetPosition, m_Speed * GameManager.m_fDeltaTime);
	}

	/// <summary>
	/// Resets the action timer and sets the animator flags for the new action. BITE calls
	/// Set_ActionAttack, which reads dinoHandler and trans_HoldedOne, so BITE needs a target set
	/// through Set_DinoHandler.
	/// </summary>
	public void Set_Action(GameManager.ACTION_IDX _action)
	{
		m_fTime_Action = 0f;
		m_iActionIndex = _action;
		switch (m_iActionIndex)
		{
			case GameManager.ACTION_IDX.IDLE:
				m_fHeadAngle = 0f;
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.DIE], false);
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.MOVE], false);
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.HIT], false);
				m_Animator.SetInteger(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITEINDEX], 0);
				m_Animator.SetInteger(GameManager.m_AnimHashes[GameManager.ANIM_IDX.MOVEINDEX], 0);
				break;

			case GameManager.ACTION_IDX.MOVE:
				m_fHeadAngle = 0f;
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.MOVE], true);
				m_Animator.SetInteger(GameManager.m_AnimHashes[GameManager.ANIM_IDX.MOVEINDEX], 1);
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);
				break;

			case GameManager.ACTION_IDX.BITE:
				isBitten = false;
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.MOVE], false);
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], true);
				Set_ActionAttack();
				break;

			case GameManager.ACTION_IDX.HIT:
				m_fHeadAngle = 0f;
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.HIT], true);
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);
				// Drops the jaw's attack flag so that Check_Bite deals no damage while stunned.
				action_Attack.isAttack = false;
				break;

			case GameManager.ACTION_IDX.DIE:
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.MOVE], false);
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.DIE], true);
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.HIT], false);

				if (sr_Mark.enabled)
				{
					sr_Mark.enabled = false;
				}

				m_AudioSource.clip = Snd_Die;
				m_AudioSource.Play();
				break;
		}
	}

	/// <summary>
	/// A dino contact during PLAY, while not in HIT, adopts that dino as the target and starts a
	/// bite. Outside PLAY it wanders in a random direction. Player, baby and obstacle contacts push
	/// the body away with factor 3.
	/// </summary>
	void OnCollisionEnter(Collision other)
	{
		if (!isAlive) return;

		obj_Collided = other.gameObject;
		if (obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.DINO]))// Dino
		{
			if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY))
			{
				if (!m_iActionIndex.Equals(GameManager.ACTION_IDX.HIT))
				{
					if (Set_DinoHandler(obj_Collided))
					{
						if (!m_iActionIndex.Equals(GameManager.ACTION_IDX.BITE))
						{
							Set_Action(GameManager.ACTION_IDX.BITE);
						}
					}
				}
			}
			else
			{
				Get_RandomDirection();
				Set_Action(GameManager.ACTION_IDX.MOVE);
			}
		}
		else if (obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.PLAYER]) || obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.BABY]) || obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.OBSTACLE]))
		{
			Move_Away(3f);
		}
	}

	/// <summary>
	/// Ignored while biting so that the lunge is not cancelled. The push strength is 3 for dinos in
	/// PLAY, 5 for obstacles and 1 for player or baby contacts.
	/// </summary>
	void OnCollisionStay(Collision other)
	{
		if (!isAlive || m_iActionIndex.Equals(GameManager.ACTION_IDX.BITE)) return;

		obj_Collided = other.gameObject;
		if (obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.DINO]))// Dino
		{
			if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY))
			{
				Move_Away(3f);
			}
		}
		else if (obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.OBSTACLE]))
		{
			if (!m_iActionIndex.Equals(GameManager.ACTION_IDX.BITE))
			{
				Move_Away(5f);
			}
		}
		else if (obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.PLAYER]) || obj_Collided.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.BABY]))
		{
			Move_Away(1f);
		}
	}

	/// <summary>
	/// Moves away from the contact's position, measured from the jaw, toward a point one unit off,
	/// at a Lerp factor of resistance*dt. For example 5*0.02 gives 0.1 unit per call. It then
	/// blocks the next steering pass.
	/// </summary>
	void Move_Away(float _resistance)
	{
		isMovable = false;
		m_vMoveDirection = myJawTransform.position - obj_Collided.transform.position;
		m_vMoveDirection.Normalize();
		m_vTargetPosition = m_vMoveDirection + myTransform.position;
		m_vTargetPosition.y = TerrainManager.get_MyHeight(m_vTargetPosition) + m_fOffsetY;
		myTransform.position = Vector3.Lerp(myTransform.position, m_vTargetPosition, _resistance * GameManager.m_fDeltaTime);
	}

	void Get_RandomDirection()
	{
		//Random move direction
		m_vMoveDirection = myTransform.forward;
		// Random.Range with ints excludes 100, so the values 0 to 99 split evenly: right, left,
		// back, or forward for 75 to 99.
		var rand = Random.Range(0, 100);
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

	void Set_ActionAttack()
	{
		// For these two dino types, a target whose marker height is above the jaw selects
		// BITEINDEX 3 and skips the angle choice.
		if (dinoHandler.m_iDinoType.Equals(GameManager.DINO_IDX.PTERANODON) || dinoHandler.m_iDinoType.Equals(GameManager.DINO_IDX.OVIRAPTOR))
		{
			//if target is falled
			if (trans_HoldedOne.position.y + dinoHandler.m_vAlarmPos.y > myJawTransform.position.y)
			{
				m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], true);
				m_Animator.SetInteger(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITEINDEX], 3);
				return;
			}
		}

		// Chooses the bite variant from the bearing to the target: within 15 degrees ahead gives
		// 0, 15 to 180 gives 2, and otherwise 1. For example, yaw 0 and a target at 90 gives 2. A
		// dead target leaves BITEINDEX unchanged.
		if (dinoHandler.m_fHP > 0f)
		{
			m_vMoveDirection = trans_HoldedOne.position - myJawTransform.position;
			m_vMoveDirection.Normalize();

			m_fTargetAngle = Mathf.Atan2(m_vMoveDirection.x, m_vMoveDirection.z) * Mathf.Rad2Deg;
			if (m_fTargetAngle < 0f) m_fTargetAngle += 360f;
			float compareAngle = m_fTargetAngle - myTransform.eulerAngles.y;
			if (compareAngle < 0f) compareAngle += 360f;
			int indexAttack = 0;
			if (compareAngle > 15f && compareAngle < 345f)
			{
				if (compareAngle < 180f)
				{
					indexAttack = 2;
				}
				else
				{
					indexAttack = 1;
				}
			}
			m_Animator.SetInteger(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITEINDEX], indexAttack);
		}

	}

	/// <summary>
	/// Uses the same falloff as Set_DamageToDino, but the miss roll uses range + distance. A
	/// doubled hit stuns only if it does not kill, for example 30*2.1 = 63 against 150 HP gives HIT
	/// and 87 HP. It returns false when already dead or when this hit reaches zero, and babyUpdate
	/// handles the death on its next call.
	/// </summary>
	public bool Get_DamageFromDino(float damage, float range, float distance, Vector3 jawPos, bool _critical)
	{
		if (!isAlive || m_fHP <= 0f)
			return false;

		bool _criticalHit = false;
		float randNum = Random.Range(0f, 100f);
		int txtIdx = -1;
		if (distance <= range * 0.5f)
		{
			if (randNum < 20f)
			{
				damage *= 2f + randNum * 0.01f;
				if (damage < m_fHP)
				{
					txtIdx = 1;
					_criticalHit = true;
				}
			}
			else
			{
				damage *= 1.3f + randNum * 0.004f;
			}
		}
		else
		{
			if (distance > range)
			{
				damage = 0f;
			}
			else if (distance > range * 0.75f)
			{
				damage *= 0.5f + randNum * 0.002f;
			}
			else if (distance > range * 0.5f)
			{
				damage *= 0.75f + randNum * 0.002f;
			}

			if (randNum * randNum < range + distance || damage < 1f)
			{
				damage = 0f;
				txtIdx = 2;
			}
		}

		if (damage > 0f)
		{
			if (damage >= m_fHP)
			{
				txtIdx = 0;
			}
			if (_criticalHit)
			{
				Set_Action(GameManager.ACTION_IDX.HIT);
				sr_Mark.enabled = true;
				isFight = false;
			}
		}
		m_fHP -= damage;
		if (m_fHP <= 0f)
		{
			m_fHP = 0f;
			damage = 10000f;
			return false;
		}
		// Needs Start_BabyHealth to have bound the bar delegate, or this call throws.
		set_BabyHealthBar(m_iBabyIndex, m_fHP);
		set_DamageDigits(myTransform, txtIdx, (int)damage, 4, m_vAlarmPos, false, 0);

		return true;
	}

	/// <summary>
	/// Reports whether the creature is alive with positive HP, not the HP value.
	/// </summary>
	public bool Get_HP()
	{
		if (!isAlive || m_fHP <= 0f)
			return false;

		return true;
	}

	/// <summary>
	/// Shows the heal as a negative number only above 1 point, caps HP at the maximum and updates
	/// the bar.
	/// </summary>
	void Get_HealthBack(float _hp)
	{
		if (_hp > 1f)
		{
			set_DamageDigits(myTransform, -1, (int)(-_hp), 5, m_vAlarmPos, false, 0);
		}

		m_fHP += _hp;
		if (m_fHP > m_fHealth)
			m_fHP = m_fHealth;
		set_BabyHealthBar(m_iBabyIndex, m_fHP);
	}

	/// <summary>
	/// Binds the health-bar delegate and shows full health. Every later bar update depends on this
	/// call.
	/// </summary>
	public void Start_BabyHealth()
	{
		set_BabyHealthBar = new dlg_SetBabyHealthBar(GameObject.Find("Panel_Health").GetComponent<UIBabyHealthCtrl>().Set_BabyHealthBar);
		set_BabyHealthBar(m_iBabyIndex, m_fHealth);
	}

	/// <summary>
	/// Loops roughly every 0.3 s while alive, with extra waits when the mark is shown or the game
	/// is not in PLAY. Outside PLAY it drops the fight and idles. A held target farther than 25
	/// units (625 squared) from the player is dropped and the creature heads back. Without a target
	/// it adopts the player's attacked one, joins fights or follows the player.
	/// </summary>
	IEnumerator<float> Check_Parent()
	{
		while (isAlive)
		{
			if (sr_Mark.enabled) yield return Timing.WaitForSeconds(0.3f);

			m_fDistParent = new Vector2(PlayerManager.pData.myPosition.x - myTransform.position.x, PlayerManager.pData.myPosition.z - myTransform.position.z).sqrMagnitude;

			if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY))
			{
				// Counts one 0.3 s tick per pass, so m_fTime_Play approximates seconds played.
				m_fTime_Play += 0.3f;
			}
			else
			{
				if (isFight)
				{
					isFight = false;
					Init_ActionAttack();
				}
				if (!m_iActionIndex.Equals(GameManager.ACTION_IDX.DIE) && !m_iActionIndex.Equals(GameManager.ACTION_IDX.IDLE))
				{
					Set_Action(GameManager.ACTION_IDX.IDLE);
				}
				yield return Timing.WaitForSeconds(0.3f);
			}

			if (obj_HoldedOne != null)
			{
				if (m_fDistParent >= 625f)// father distance limit
				{
					isFight = false;
					Init_ActionAttack();

					m_vMoveDirection = PlayerManager.pData.myPosition - myTransform.position;
					m_vMoveDirection.Normalize();
					Set_Action(GameManager.ACTION_IDX.MOVE);
				}
			}
			else
			{
				if (!m_iActionIndex.Equals(GameManager.ACTION_IDX.HIT))
				{
					if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY))
					{
						obj_PlayersGame = get_PlayersAttackedOne();
						// Targets are not taken while the player is catching.
						if (obj_PlayersGame != null && !PlayerManager.pData.isCatching)
						{
							if (Set_DinoHandler(obj_PlayersGame))
							{
								m_fDistance = new Vector2(trans_HoldedOne.position.x - myJawTransform.position.x, trans_HoldedOne.position.z - myJawTransform.position.z).sqrMagnitude;
								if (m_fDistance > dinoHandler.m_fAttackRange)//to far go to attacked one
								{
									m_vMoveDirection = trans_HoldedOne.position - myJawTransform.position;
									m_vMoveDirection.Normalize();
									Set_Action(GameManager.ACTION_IDX.MOVE);
								}
							}
						}
					}

					if (!isFight)
					{
						//when start fight
						if (PlayerManager.pData.isFight)
						{
							isFight = true;
							// Fight-join heading that spreads the creatures sideways: index 0
							// gives forward*2 - right*6, and index 3 gives forward*2 + right*6.
							m_vMoveDirection = PlayerManager.pData.myTransform.forward * 2f + PlayerManager.pData.myTransform.right * (m_iBabyIndex - 1.5f) * 4f;
							m_vMoveDirection.Normalize();
							if (!m_iActionIndex.Equals(GameManager.ACTION_IDX.MOVE))
							{
								Set_Action(GameManager.ACTION_IDX.MOVE);
							}
							yield return Timing.WaitForSeconds(0.3f);
						}

						// Follow threshold grows with index: 64 (8 units) for index 0 and 112
						// (about 10.6 units) for index 3. Inside it, moving stops.
						if (m_fDistParent > 64f + m_iBabyIndex * 16f)//go to parent
						{
							m_vMoveDirection = PlayerManager.pData.myPosition - myTransform.position;
							m_vMoveDirection.Normalize();

							if (!m_iActionIndex.Equals(GameManager.ACTION_IDX.MOVE))
							{
								Set_Action(GameManager.ACTION_IDX.MOVE);
							}
						}
						else
						{
							//wait position
							if (m_iActionIndex.Equals(GameManager.ACTION_IDX.MOVE))
							{
								Set_Action(GameManager.ACTION_IDX.IDLE);
							}
						}
					}
				}
			}

			yield return Timing.WaitForSeconds(0.3f);
		}
	}

	/// <summary>
	/// Refreshes m_fDistance every 0.1 s while a target is held, so fight and damage checks use a
	/// value that is at most that old.
	/// </summary>
	IEnumerator<float> Check_Enemy()
	{
		while (isAlive)
		{
			if (obj_HoldedOne != null)
			{
				m_fDistance = new Vector2(trans_HoldedOne.position.x - myJawTransform.position.x, trans_HoldedOne.position.z - myJawTransform.position.z).sqrMagnitude;
				Check_Mark();
			}

			yield return Timing.WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// Hides the mark when the game leaves PLAY or the HIT action ends, and otherwise turns it to
	/// face the camera rotation. It only runs from Check_Enemy while a target is held.
	/// </summary>
	void Check_Mark()
	{
		if (sr_Mark.enabled)
		{
			if (!GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY) || !m_iActionIndex.Equals(GameManager.ACTION_IDX.HIT))
			{
				sr_Mark.enabled = false;
				return;
			}
			else
			{
				sr_Mark.transform.rotation = FollowTarget.cameraInfo.myRotation;
			}
		}
	}

	/// <summary>
	/// Each level needs Level*1000 experience, and the loop carries the remainder. For example,
	/// Level 2 with 500 plus 2000 goes to Level 3 with 500 left, because 3000 is not reached. Each
	/// level recomputes the stats, and the save is written even without a level-up.
	/// </summary>
	public bool Check_BabyLevelUp(int experience)
	{
		bool isLeveledUp = false;
		int exp_limit = GameManager.savedGame.babyInfo[m_iBabyIndex].Level * 1000;
		GameManager.savedGame.babyInfo[m_iBabyIndex].Experience += experience;
		while (GameManager.savedGame.babyInfo[m_iBabyIndex].Experience >= exp_limit)
		{
			GameManager.savedGame.babyInfo[m_iBabyIndex].Experience -= exp_limit;
			GameManager.savedGame.babyInfo[m_iBabyIndex].Level += 1;
			exp_limit = GameManager.savedGame.babyInfo[m_iBabyIndex].Level * 1000;
			isLeveledUp = true;

			Set_BabyValues();
		}

		GameManager.SaveGame();

		return isLeveledUp;
	}

	/// <summary>
	/// Returns whether fighting continues. A null, dead or caught target clears the fight, and the
	/// last two also idle. An object without DinoHandler makes the HP read throw, which is logged
	/// and cleared, so false is returned.
	/// </summary>
	public bool Set_DinoHandler(GameObject obj)
	{
		try
		{
			if (obj != null)
			{
				obj_HoldedOne = obj;
				trans_HoldedOne = obj.transform;
				dinoHandler = obj.GetComponent<DinoHandler>();
				isFight = true;

				if (dinoHandler.m_fHP <= 0f || dinoHandler.isCaught)
				{
					Init_ActionAttack();
					Set_Action(GameManager.ACTION_IDX.IDLE);
				}
			}
			else
			{
				Init_ActionAttack();
			}
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("Baby " + m_iBabyIndex + " lost target: " + e);
			Init_ActionAttack();
		}

		return isFight;
	}

	/// <summary>
	/// If farther than 8 units (64 squared), it teleports to a formation slot: player + forward*3 +
	/// right*(index - 1.5)*3, for example -1.5 right for index 1. It then restores physics and full
	/// HP, and restarts both coroutines, whose loops stop once isAlive is false.
	/// </summary>
	public void Set_BabyReady()
	{
		m_fDistParent = (PlayerManager.pData.myPosition - myTransform.position).sqrMagnitude;
		if (m_fDistParent > 64f)
		{
			myTransform.position = PlayerManager.pData.myPosition + PlayerManager.pData.myTransform.forward * 3f + PlayerManager.pData.myTransform.right * (m_iBabyIndex - 1.5f) * 3f;
		}

		isAlive = true;
		m_RigidBody.isKinematic = false;
		m_RigidBody.detectCollisions = true;
		m_fHP = m_fHealth;

		Init_ActionAttack();
		Set_Action(GameManager.ACTION_IDX.IDLE);
		Timing.RunCoroutine(Check_Parent(), Segment.LateUpdate);
		Timing.RunCoroutine(Check_Enemy(), Segment.LateUpdate);
	}

	/// <summary>
	/// Turns play time into whole experience points, for example 36.9 becomes 36. It then clears
	/// isAlive, which ends the coroutine loops, and restores full HP. Physics stays as it was.
	/// </summary>
	public void Set_BabyResult()
	{
		int _exp = (int)m_fTime_Play;
		m_fTime_Play = 0f;
		if (Check_BabyLevelUp(_exp))
		{
			Debug.Log("Baby #" + m_iBabyIndex + " leveled up: " + GameManager.savedGame.babyInfo[m_iBabyIndex].Level);
		}
		isAlive = false;
		isFight = false;
		m_fHP = m_fHealth;
		Set_Action(GameManager.ACTION_IDX.IDLE);
	}
}

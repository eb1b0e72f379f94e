/*
 * Drives the player dinosaur by GameManager's game state: READY resets the run, START plays the
 * intro roar and then switches to PLAY, and PLAY runs targeting, stick movement and the babies'
 * updates. Bites start from collisions with DINO-tagged objects and land through the Check_Bite
 * animation event, which can kill the dinosaur or grab it in the jaw. Check_GameHealth pays each
 * kill once. Dinosaur hits arrive through Get_DamageFromDino, and death leads through MEC
 * coroutines to a paid continue or game over. Other objects read position and skill flags from the
 * static pData, which Awake creates.
 */
using System.Collections.Generic;
using UnityEngine;
using MEC;

public class PlayerManager : MonoBehaviour
{
	/// <summary>
	/// Snapshot shared through the static pData. Update copies the position and rotation into it
	/// every frame, so other scripts can read the player's pose without holding its Transform.
	/// </summary>
	public class PlayerData
	{
		public Transform myTransform, myTransJaw;
		public Vector3 myPosition;
		public Quaternion myRotation;
		public bool isInvincible, isJumping, isRoar, isShockwave, isFight, isCatching, isStarting, isEffect, isContinued;
		public int m_iExpCurrent;
		public float m_fTurnSpeed;

		/// <summary>
		/// Turn speed starts at 2; Awake lowers it to 1 when the FollowCam preference is 1.
		/// </summary>
		public PlayerData(Transform _transform, Transform _jaw)
		{
			myTransform = _transform;
			myTransJaw = _jaw;
			myPosition = _transform.position;
			myRotation = _transform.rotation;
			m_iExpCurrent = 0;
			m_fTurnSpeed = 2f;
		}
	}

	public delegate void dlg_SetBloodEffect(Transform _parent);
	public delegate void dlg_SetShockWaveDamage(GameObject dino);
	/// <summary>
	/// In this file textIdx is -1 for a plain hit, 0 when the hit kills, 1 for a critical and 2 for
	/// a miss. A miss is shown with the value 10000.
	/// </summary>
	delegate void dlg_SetDamageDigits(Transform _parent, int textIdx, int _value, int _colorIdx, Vector3 _pos, bool _hit, int comboCount);

	/// <summary>
	/// A single static slot, so the PlayerManager that ran Awake last owns it.
	/// </summary>
	public static PlayerData pData;
	public static float m_fRoarLast, m_fInvincible, m_fItemValue;
	public static bool isAd;
	public static dlg_SetBloodEffect set_BloodEffect;
	public static dlg_SetShockWaveDamage set_ShockWaveDamage;

	public GameObject[] obj_Babies;
	public GameObject obj_TextEffect, obj_Invincible, obj_GameOver, obj_AskContinue, obj_CountWait;
	/// <summary>
	/// Continues used this run. Do_Die offers a continue only while this is below 3, and a jewel
	/// continue costs this value plus 1.
	/// </summary>
	public int m_iCount_Continue;

	// 공룡 크기 등급 (DINO_IDX 순서): 보상 배율
	readonly int[] m_iDinoSize = { 3, 4, 4, 2, 1, 2, 1, 5, 3, 3, 5, 1, 2, 2, 1 };
	/// <summary>
	/// The complete set of animator bools that Set_AnimIdle clears.
	/// </summary>
	readonly GameManager.ANIM_IDX[] m_iAnimBools = { GameManager.ANIM_IDX.WALK, GameManager.ANIM_IDX.RUN, GameManager.ANIM_IDX.BITE, GameManager.ANIM_IDX.HOLD,
		GameManager.ANIM_IDX.DODGE, GameManager.ANIM_IDX.JUMP, GameManager.ANIM_IDX.ROAR, GameManager.ANIM_IDX.DIE };

	Transform myTransform, trans_Target;
	Animator m_Animator;
	BabyManager[] babyManagers;
	InGameManager inGameManager;
	QuestManager questManager;
	GameObject obj_Target, eff_Cry, eff_Charge, eff_Hold;
	DinoHandler dinoHandler, dino_Caught;
	/// <summary>
	/// Dinosaurs already rewarded this run, so a kill never pays twice. Set_Ready clears it.
	/// </summary>
	List<DinoHandler> list_Killed;
	/// <summary>
	/// Dinosaurs already hit by the current shockwave. Set_Shockwave clears it at each landing.
	/// </summary>
	List<GameObject> list_Shocked;
	dlg_SetDamageDigits set_DamageDigits;

	Vector3 m_vStartPosition, m_vTargetPosition, m_vDigitPos;
	Quaternion m_qStartRotation;
	Vector2 m_vStickDirection;

	/// <summary>
	/// m_fDistance is a squared horizontal distance. Check_Bite writes it and Set_DamageToDino
	/// reads it.
	/// </summary>
	float m_fHP, m_fDistance, m_fTargetAngle;
	float m_fTime_Start, m_fTime_Jump;
	int m_iCombo;
	bool isAlive, isStickDown, isBiting, isBitten, isDodging;

	/// <summary>
	/// Runs before any Start, so the pData and shockwave delegate built here are ready for other
	/// scripts. The child paths Model/Jaw and the effect objects must exist, or the .gameObject
	/// lookups below throw.
	/// </summary>
	void Awake()
	{
		myTransform = transform;
		m_Animator = GetComponentInChildren<Animator>();

		pData = new PlayerData(myTransform, myTransform.Find("Model/Jaw"));
		if (PlayerPrefs.GetInt("FollowCam").Equals(1)) pData.m_fTurnSpeed = 1f;

		m_fRoarLast = 5f;
		m_fInvincible = 10f;
		m_fItemValue = 20f;
		isAd = false;
		set_BloodEffect = null;	// Start에서 씬의 BloodSplashCtrl에 연결
		set_ShockWaveDamage = new dlg_SetShockWaveDamage(Set_ShockWaveDamage);

		eff_Cry = myTransform.Find("Model/Effect16_Explosion").gameObject;
		eff_Charge = myTransform.Find("Model/Effect14").gameObject;
		eff_Hold = myTransform.Find("Model/Blood_Splash_Sphere").gameObject;

		// Kept parallel to obj_Babies: index i refers to the same baby in both arrays.
		babyManagers = new BabyManager[obj_Babies.Length];
		for (int i = 0; i < obj_Babies.Length; i++) babyManagers[i] = obj_Babies[i].GetComponent<BabyManager>();

		list_Killed = new List<DinoHandler>();
		list_Shocked = new List<GameObject>();
		// The spawn pose that Set_Ready returns to at every restart.
		m_vStartPosition = myTransform.position;
		m_qStartRotation = myTransform.rotation;
		m_vDigitPos = new Vector3(0f, 5f, 0f);
		m_iCount_Continue = 0;
		isAlive = true;
	}

	void Start()
	{
		// Depends on scene objects named Eff_BloodSplash, Eff_DamageDigits and Page_InGame. If one
		// is missing, the GetComponent chain throws.
		set_BloodEffect = new dlg_SetBloodEffect(GameObject.Find("Eff_BloodSplash").GetComponent<BloodSplashCtrl>().Set_BloodEffect);
		set_DamageDigits = new dlg_SetDamageDigits(GameObject.Find("Eff_DamageDigits").GetComponent<DamageDigitCtrl>().Set_DamageDigits);

		inGameManager = GameObject.Find("Page_InGame").GetComponent<InGameManager>();
		questManager = inGameManager.transform.Find("Panel_Quest").GetComponent<QuestManager>();

		// Wraps the saved texture index into four skins, so an index of 6 gives skin 2.
		GetComponentInChildren<SkinChanger>().Change_Skin(GameManager.savedGame.TextureIndex % 4);
	}

	void Update()
	{
		switch (GameManager.m_iGameState)
		{
			// READY zeroes the start timer so Do_Start counts from the beginning of the intro.
			case GameManager.GAME_STATE.READY:
				m_fTime_Start = 0f;
				Show_Babies(false);
				break;

			// Called every frame in START with false, so a newly unlocked baby still appears
			// without resetting the babies already shown.
			case GameManager.GAME_STATE.START:
				Show_Babies(false);
				Do_Start();
				break;

			case GameManager.GAME_STATE.PLAY:
				if (isAlive)
				{
					// Play time grows only while the player is alive in PLAY.
					GameManager.savedGame.PlayTime += GameManager.m_fDeltaTime;
					Check_Target();
					Do_Move(GameManager.m_fDeltaTime);
				}
				// Babies keep acting even after the player dies.
				for (int i = 0; i < obj_Babies.Length; i++)
				{
					if (obj_Babies[i].activeSelf) babyManagers[i].babyUpdate();	// 새끼들의 매 프레임 행동
				}
				break;
		}

		// Published in every state, after Do_Move has placed the player.
		pData.myPosition = myTransform.position;
		pData.myRotation = myTransform.rotation;
	}

	#region Ready & Start
	/// <summary>
	/// Set_PlayerValues runs before Health is read, so HP matches the current level. Position and
	/// pData are reset before Show_Babies, so new babies spawn beside the start pose.
	/// </summary>
	public void Set_Ready()
	{
		GameManager.Set_GameState(GameManager.GAME_STATE.READY);
		Set_PlayerValues();

		Release_Hold();
		Set_AnimIdle();
		isAlive = true;
		isStickDown = false;
		m_vStickDirection = Vector2.zero;
		obj_Target = null;
		list_Killed.Clear();

		m_vTargetPosition = m_vStartPosition;
		// Puts the start position on the terrain surface.
		m_vTargetPosition.y = TerrainManager.get_MyHeight(m_vTargetPosition);
		myTransform.position = m_vTargetPosition;
		myTransform.rotation = m_qStartRotation;
		pData.myPosition = myTransform.position;
		pData.myRotation = myTransform.rotation;

		m_fHP = GameManager.savedGame.Health;
		pData.isInvincible = pData.isJumping = pData.isRoar = pData.isShockwave = false;
		pData.isFight = pData.isCatching = pData.isStarting = pData.isEffect = pData.isContinued = false;
		pData.m_iExpCurrent = 0;
		m_iCount_Continue = 0;
		isAd = false;
		GameManager.savedGame.PlayTime = 0f;
		GameManager.savedGame.Kill = 0;

		Show_Babies(true);

		if (inGameManager.gameObject.activeSelf) inGameManager.Close_InGameMenu();
		obj_Invincible.SetActive(false);
		obj_AskContinue.SetActive(false);
	}

	// 보유한 새끼들을 플레이어 옆에 보여줌 (처음 나오는 새끼는 Start에서 준비됨)
	void Show_Babies(bool isReady)
	{
		// Baby slots are limited by both the array length and Level_Item_Baby. A hidden baby is
		// placed 3 units ahead of the player, with sideways offsets of -4.5, -1.5, 1.5 and 4.5 for
		// slots 0 to 3.
		for (int i = 0; i < obj_Babies.Length && i < GameManager.savedGame.Level_Item_Baby; i++)
		{
			if (!GameManager.savedGame.babyInfo[i].isActive) continue;

			if (obj_Babies[i].activeSelf)
			{
				if (isReady) babyManagers[i].Set_BabyReady();
			}
			else
			{
				obj_Babies[i].transform.position = pData.myPosition + myTransform.forward * 3f + myTransform.right * (i - 1.5f) * 3f;
				obj_Babies[i].SetActive(true);
			}
		}
	}

	// StartManager가 START와 isStarting을 설정: 카메라 연출(FollowTarget) 후 PLAY
	void Do_Start()
	{
		// The roar plays while isStarting is true, which lasts for the first second. PLAY begins
		// once more than 2 seconds have passed, and the 2-second wait applies even if isStarting
		// was never set.
		m_fTime_Start += GameManager.m_fDeltaTime;
		m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.ROAR], pData.isStarting);

		if (pData.isStarting)
		{
			if (m_fTime_Start > 1f) pData.isStarting = false;
		}
		else if (m_fTime_Start > 2f)
		{
			// Refills HP just before play starts.
			m_fHP = GameManager.savedGame.Health;
			GameManager.Set_GameState(GameManager.GAME_STATE.PLAY);
			inGameManager.gameObject.SetActive(true);
		}
	}

	public void Set_PlayerValues()
	{
		// Each level adds 5% health and attack and 0.5% speed. Level 11 gives 300 health, 30
		// attack and 21 speed.
		float _lv = GameManager.savedGame.Level - 1;
		GameManager.savedGame.Health = 200f * (1f + 0.05f * _lv);
		GameManager.savedGame.Attack = 20f * (1f + 0.05f * _lv);
		GameManager.savedGame.Speed = 20f * (1f + 0.005f * _lv);
	}
	#endregion

	#region Move
	public bool Set_StickDown()
	{
		// Returns false outside PLAY or after death, so the caller can ignore the touch.
		if (!GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY) || !isAlive) return false;

		isStickDown = true;
		return true;
	}

	public void Set_StickUp()
	{
		isStickDown = false;
		// Zeroing the direction stops Do_Move at once.
		m_vStickDirection = Vector2.zero;
	}

	public void Get_StickMove(Vector2 pos)
	{
		if (!isStickDown) return;

		// 스틱 이미지 기준 픽셀 좌표: 중심 근처는 무시
		m_vStickDirection = pos.sqrMagnitude < 100f ? Vector2.zero : pos.normalized;
	}

	void Do_Move(float _deltaTime)
	{
		m_vTargetPosition = myTransform.position;
		// Stick movement takes priority over turning toward a bite target. Dodging blocks both
		// movement and running.
		bool isMoving = isStickDown && !isDodging && m_vStickDirection.sqrMagnitude > 0f;

		if (isMoving)
		{
			// 스틱 위쪽 = 카메라가 바라보는 방향 (카메라 yaw = 360 - m_vCameraAngle.y)
			m_fTargetAngle = Mathf.Atan2(m_vStickDirection.x, m_vStickDirection.y) * Mathf.Rad2Deg + 360f - GameManager.gData.m_vCameraAngle.y;
			// With turn speed 2 and a delta of 0.02, each frame closes 8% of the remaining turn.
			myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.Euler(0f, m_fTargetAngle, 0f), pData.m_fTurnSpeed * 2f * _deltaTime);
			// The player moves along its current facing rather than the target angle, so its path
			// curves while it turns.
			m_vTargetPosition += myTransform.forward * GameManager.savedGame.Speed * _deltaTime;
		}
		else if (obj_Target != null && isBiting)
		{
			// 물고 있는 상대를 향함
			Vector3 _dir = trans_Target.position - myTransform.position;
			m_fTargetAngle = Mathf.Atan2(_dir.x, _dir.z) * Mathf.Rad2Deg;
			myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.Euler(0f, m_fTargetAngle, 0f), 2f * _deltaTime);
		}

		// The RUN bool is written only when its value changes.
		if (m_Animator.GetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RUN]) != isMoving) m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.RUN], isMoving);

		m_vTargetPosition.y = TerrainManager.get_MyHeight(m_vTargetPosition);
		if (pData.isJumping)
		{
			m_fTime_Jump += _deltaTime;
			// The jump arc is 3 * sin(t * 225°): it peaks at +3 when t is 0.4 and returns to 0
			// when t is 0.8. After that the player stays on the ground until Set_Shockwave clears
			// isJumping.
			if (m_fTime_Jump < 0.8f) m_vTargetPosition.y += Mathf.Sin(m_fTime_Jump * 225f * Mathf.Deg2Rad) * 3f;
		}
		myTransform.position = m_vTargetPosition;
	}
	#endregion

	#region Bite & Hold
	void OnCollisionEnter(Collision other)
	{
		Check_Collision(other.gameObject);
	}

	void OnCollisionStay(Collision other)
	{
		Check_Collision(other.gameObject);
	}

	void Check_Collision(GameObject _obj)
	{
		// Only living dinosaurs that are not already held can be targeted.
		if (!isAlive || !GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY)) return;
		if (!_obj.CompareTag(GameManager.tagStrings[(int)GameManager.TAG.DINO])) return;

		DinoHandler _handler = _obj.GetComponent<DinoHandler>();
		if (_handler == null || _handler.m_fHP <= 0f || _handler.isCaught) return;

		// Switching to a new target resets the combo count.
		if (obj_Target != _obj)
		{
			obj_Target = _obj;
			trans_Target = _obj.transform;
			dinoHandler = _handler;
			m_iCombo = 0;
		}
		pData.isFight = true;

		// Only one bite runs at a time. Dodging, holding and jumping all block a new bite, and
		// each bite that starts adds to the combo.
		if (!isBiting && !isDodging && !pData.isCatching && !pData.isJumping)
		{
			isBiting = true;
			isBitten = false;
			m_iCombo++;
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], true);
		}
	}

	// 상대가 살아 있고 가까이 있는 동안만 싸움 상태
	void Check_Target()
	{
		// Drops the target when it dies, is grabbed, or is more than 30 units away horizontally
		// (squared distance above 900). isFight is recomputed here every frame.
		if (obj_Target != null)
		{
			m_fDistance = new Vector2(trans_Target.position.x - myTransform.position.x, trans_Target.position.z - myTransform.position.z).sqrMagnitude;
			if (dinoHandler.m_fHP <= 0f || dinoHandler.isCaught || m_fDistance > 900f) obj_Target = null;
		}
		pData.isFight = obj_Target != null;
	}

	public GameObject Get_AttackedOne()
	{
		return obj_Target != null ? obj_Target : null;
	}

	public void Check_Bite()// animation event
	{
		// isBitten limits each bite to one hit, even if the event fires again.
		if (!isBiting || isBitten || !isAlive) return;
		isBitten = true;

		if (obj_Target == null) return;
		// Measured from the jaw, not from the body.
		m_fDistance = new Vector2(trans_Target.position.x - pData.myTransJaw.position.x, trans_Target.position.z - pData.myTransJaw.position.z).sqrMagnitude;
		Set_DamageToDino(GameManager.savedGame.Attack, Random.Range(0f, 100f));
	}

	public void End_Bite()
	{
		isBiting = false;
		m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.BITE], false);
	}

	void Set_DamageToDino(float damage, float randNum)
	{
		int txtIdx = -1;
		if (pData.isInvincible)
		{
			// HP + 1 makes any invincible bite a kill.
			damage = dinoHandler.m_fHP + 1f;
		}
		else
		{
			// BabyManager.Set_DamageToDino와 같은 거리 감쇠, 20% 치명타, 빗나감
			if (m_fDistance > dinoHandler.m_fAttackRange) damage = 0f;
			else if (m_fDistance > dinoHandler.m_fAttackRange * 0.75f) damage *= 0.5f + randNum * 0.002f;
			else if (m_fDistance > dinoHandler.m_fAttackRange * 0.5f) damage *= 0.75f + randNum * 0.002f;

			// Within half the range a bite never misses. A roll under 20 is a critical, so r = 10
			// multiplies damage by 2.1, while r = 50 multiplies it by 1.5.
			if (m_fDistance <= dinoHandler.m_fAttackRange * 0.5f)
			{
				if (randNum < 20f)
				{
					damage *= 2f + randNum * 0.01f;
					txtIdx = 1;
				}
				else damage *= 1.3f + randNum * 0.004f;
			}
			else if (randNum * randNum < 100f + m_fDistance || damage < 1f)
			{
				damage = 0f;
				txtIdx = 2;
			}
		}

		DinoHandler _handler = dinoHandler;
		Transform _target = trans_Target;
		if (damage > 0f)
		{
			_handler.m_fHP -= damage;
			// A bite that leaves the dinosaur at or below a quarter of its health grabs it: with
			// 100 health, 20 HP left is enough.
			if (_handler.m_fHP <= 0f) txtIdx = 0;
			else if (_handler.m_fHP <= _handler.m_fHealth * 0.25f) Set_Hold(_handler);

			set_BloodEffect(pData.myTransJaw);
			Check_GameHealth(_handler);
		}
		else damage = 10000f;

		set_DamageDigits(_target, txtIdx, (int)damage, 1, _handler.m_vAlarmPos, true, m_iCombo);
	}

	// 약해진 공룡은 입에 물고 있음: 공룡 스스로 2.4초 뒤 질식, 그 전에 End_Hold가 놓아 줌
	void Set_Hold(DinoHandler _handler)
	{
		dino_Caught = _handler;
		_handler.isCaught = true;
		_handler.transform.SetParent(pData.myTransJaw);
		pData.isCatching = true;
		obj_Target = null;

		End_Bite();
		m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.HOLD], true);
		Set_Effect(eff_Hold);
	}

	public void End_Hold()
	{
		// dino_Caught is copied first because Release_Hold sets it to null.
		DinoHandler _caught = dino_Caught;
		Release_Hold();

		if (_caught != null)
		{
			if (_caught.m_fHP > 0f) _caught.m_fHP = 0f;
			Check_GameHealth(_caught);
		}
	}

	void Release_Hold()
	{
		// Unparents the dinosaur only while it is still attached to the jaw.
		if (dino_Caught != null && dino_Caught.transform.parent == pData.myTransJaw) dino_Caught.transform.SetParent(null);
		dino_Caught = null;
		pData.isCatching = false;
		m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.HOLD], false);
	}

	public void End_Dodge()
	{
		isDodging = false;
		m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.DODGE], false);
	}

	// 공룡의 체력이 다하면 한 번만 보상
	public void Check_GameHealth(DinoHandler _handler)
	{
		// If the dinosaur is still alive or already paid, nothing happens. Destroyed entries are
		// pruned, which Unity reports as null.
		if (_handler == null || _handler.m_fHP > 0f || list_Killed.Contains(_handler)) return;

		list_Killed.RemoveAll(d => d == null);
		// A dinosaur is recorded even outside PLAY, so it can never be paid for later.
		list_Killed.Add(_handler);
		if (!GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY)) return;

		float _factor = m_iDinoSize[(int)_handler.m_iDinoType] * (1f + 0.1f * _handler.m_iLevel);

		GameManager.savedGame.Kill++;
		inGameManager.Set_Score((int)(100f * _factor));
		inGameManager.Set_Coin((int)(10f * _factor));
		pData.m_iExpCurrent += (int)(10f * _factor);
		inGameManager.Set_ExpCurrent(pData.m_iExpCurrent);

		questManager.Check_Quest(_handler.m_iDinoType);
	}
	#endregion

	#region Damage & Death
	public bool Get_DamageFromDino(float damage, float range, float distance, Vector3 jaw, bool critical)
	{
		// Returns false when the player is dead or this hit kills, and true otherwise.
		// Invincibility absorbs the whole hit.
		if (!isAlive || m_fHP <= 0f) return false;
		if (pData.isInvincible) return true;

		// BabyManager.Get_DamageFromDino와 같음 (range, distance는 제곱값)
		float randNum = Random.Range(0f, 100f);
		int txtIdx = -1;
		if (distance <= range * 0.5f)
		{
			// Unlike the player's own bites, a dinosaur's critical also needs the caller's
			// critical flag.
			if (critical && randNum < 20f)
			{
				damage *= 2f + randNum * 0.01f;
				txtIdx = 1;
			}
			else damage *= 1.3f + randNum * 0.004f;
		}
		else
		{
			if (distance > range) damage = 0f;
			else if (distance > range * 0.75f) damage *= 0.5f + randNum * 0.002f;
			else damage *= 0.75f + randNum * 0.002f;

			// The miss threshold here is range + distance. With a range of 16 and a distance of
			// 10, a roll of 5 gives 25 < 26 and misses.
			if (randNum * randNum < range + distance || damage < 1f)
			{
				damage = 0f;
				txtIdx = 2;
			}
		}

		m_fHP -= damage;
		if (m_fHP <= 0f)
		{
			// Clamped so the health bar never goes below zero.
			m_fHP = 0f;
			inGameManager.Set_HealthBar(0f);
			Set_Die();
			return false;
		}
		inGameManager.Set_HealthBar(m_fHP);

		// 치명타를 맞으면 잠시 휘청거림
		if (txtIdx.Equals(1) && !pData.isCatching && !pData.isJumping)
		{
			End_Bite();
			isDodging = true;
			m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.DODGE], true);
		}

		// Color 4 marks damage to the player. A miss shows the value 10000.
		set_DamageDigits(myTransform, txtIdx, damage > 0f ? (int)damage : 10000, 4, m_vDigitPos, false, 0);
		return true;
	}

	public bool Get_HP()
	{
		return isAlive && m_fHP > 0f;
	}

	void Set_Die()
	{
		// Movement, target, hold and animator bools are reset before the DIE pose is set.
		isAlive = false;
		isStickDown = false;
		obj_Target = null;
		Release_Hold();
		Set_AnimIdle();
		m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.DIE], true);

		pData.isFight = pData.isJumping = pData.isEffect = false;
		Timing.RunCoroutine(Do_Die());
	}

	IEnumerator<float> Do_Die()
	{
		// Waits 2 seconds, then waits until no popup is open. It stops if the player was revived
		// or the state left PLAY in the meantime.
		yield return Timing.WaitForSeconds(2f);

		while (!GameManager.m_iPopupIndex.Equals(GameManager.POPUP_IDX.NONE)) yield return Timing.WaitForSeconds(0.1f);

		if (isAlive || !GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY)) yield break;

		if (m_iCount_Continue < 3) obj_AskContinue.SetActive(true);	// UIAskContinue가 CONTINUE 상태로
		else Set_GameOver();
	}

	public bool Continue_Yes(bool isJewel)
	{
		// A jewel continue costs 1, 2 and then 3 jewels. If the player cannot pay, the game ends
		// and the method returns false. An ad continue, or a call with isJewel false, is free.
		if (isJewel && !isAd)
		{
			if (GameManager.savedGame.Jewel < m_iCount_Continue + 1)
			{
				Continue_No();
				return false;
			}
			GameManager.savedGame.Jewel -= m_iCount_Continue + 1;
			GameManager.SaveGame();
			obj_AskContinue.GetComponent<ClosePopup>().Pop_Disappear();
		}
		isAd = false;
		m_iCount_Continue++;

		isAlive = true;
		m_fHP = GameManager.savedGame.Health;
		inGameManager.Set_HealthBar(m_fHP);
		m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.DIE], false);

		// COUNTWAIT stops the PLAY update until Do_CountWait resumes it.
		GameManager.Set_GameState(GameManager.GAME_STATE.COUNTWAIT);
		GameManager.Set_Popup(GameManager.POPUP_IDX.COUNTWAIT);
		Timing.RunCoroutine(Do_CountWait());

		return true;
	}

	IEnumerator<float> Do_CountWait()
	{
		yield return Timing.WaitForSeconds(3f);

		// Gives up if the state changed during the 3-second countdown. Otherwise it closes the
		// countdown popup, or clears its popup index, and resumes PLAY.
		if (!GameManager.m_iGameState.Equals(GameManager.GAME_STATE.COUNTWAIT)) yield break;

		if (obj_CountWait.activeSelf) obj_CountWait.GetComponent<ClosePopup>().Pop_Disappear();
		else if (GameManager.m_iPopupIndex.Equals(GameManager.POPUP_IDX.COUNTWAIT)) GameManager.Set_Popup(GameManager.POPUP_IDX.NONE);
		GameManager.Set_GameState(GameManager.GAME_STATE.PLAY);
	}

	public void Continue_No()
	{
		Set_GameOver();
	}

	public void Set_GameOver()
	{
		// Guarded by state, so repeat calls do nothing.
		if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.GAMEOVER) || GameManager.m_iGameState.Equals(GameManager.GAME_STATE.RESULT)) return;

		GameManager.Set_GameState(GameManager.GAME_STATE.GAMEOVER);

		if (obj_AskContinue.activeSelf) obj_AskContinue.GetComponent<ClosePopup>().Pop_Disappear();
		if (obj_CountWait.activeSelf) obj_CountWait.GetComponent<ClosePopup>().Pop_Disappear();

		isStickDown = false;
		obj_Target = null;
		Release_Hold();
		// The dead pose is kept; only a living player is returned to idle.
		if (isAlive) Set_AnimIdle();
		pData.isFight = pData.isJumping = pData.isEffect = pData.isRoar = pData.isShockwave = pData.isInvincible = false;

		inGameManager.Set_InGameResult();
		obj_GameOver.SetActive(true);
	}
	#endregion

	#region Items & Skills
	public bool Get_Item(GameManager.ITEM_IDX itemIndex, Vector3 itemPos)
	{
		// Returns false and uses nothing when not in PLAY or when dead.
		if (!GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY) || !isAlive) return false;

		switch (itemIndex)
		{
			case GameManager.ITEM_IDX.EGGS:
				float _heal = GameManager.savedGame.Health * 0.2f;
				// Heals up to 20% of max health without passing max: with 200 max and 180 HP, 40
				// is cut to 20. A negative value with color 5 shows as healing.
				if (m_fHP + _heal > GameManager.savedGame.Health) _heal = GameManager.savedGame.Health - m_fHP;
				m_fHP += _heal;
				inGameManager.Set_HealthBar(m_fHP);
				if (_heal >= 1f) set_DamageDigits(myTransform, -1, (int)(-_heal), 5, m_vDigitPos, false, 0);
				Set_TextEffect(0);
				break;

			case GameManager.ITEM_IDX.MUSHROOM:
				if (!pData.isInvincible)
				{
					pData.isInvincible = true;
					inGameManager.Start_InvincibleColor();
				}
				// A second mushroom restarts the timer of the invincibility panel that is already
				// showing.
				if (obj_Invincible.activeSelf) obj_Invincible.GetComponent<UIInvincible>().Init_Invincible();
				else obj_Invincible.SetActive(true);
				Set_TextEffect(1);
				break;

			case GameManager.ITEM_IDX.JEWEL:
				GameManager.savedGame.Jewel += 1;
				inGameManager.Set_Jewel(1);
				GameManager.SaveGame();
				Set_TextEffect(2);
				break;
		}

		return true;
	}

	void Set_TextEffect(int txtIdx)
	{
		obj_TextEffect.SetActive(true);
		obj_TextEffect.GetComponent<TextEffectCtrl>().Set_TextEffect(txtIdx);
	}

	bool Is_Skillable()
	{
		// Skills need PLAY, a living player, and neither holding nor jumping.
		return GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY) && isAlive && !pData.isCatching && !pData.isJumping;
	}

	public void Button_Cry()
	{
		// isRoar blocks a new roar until Do_Roar clears it after 1 second.
		if (!Is_Skillable() || pData.isRoar) return;

		pData.isRoar = true;
		m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.ROAR], true);
		Set_Effect(eff_Cry);
		Timing.RunCoroutine(Do_Roar());
	}

	// 30 안의 공룡들이 0.3초마다 isRoar를 확인
	IEnumerator<float> Do_Roar()
	{
		yield return Timing.WaitForSeconds(1f);
		pData.isRoar = false;
		m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.ROAR], false);
	}

	public void Button_Shock()
	{
		// isEffect stays set until 1 second after landing, which blocks a new shock.
		if (!Is_Skillable() || pData.isEffect) return;

		End_Bite();
		pData.isJumping = true;
		pData.isEffect = true;
		m_fTime_Jump = 0f;
		m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.JUMP], true);
		Set_Effect(eff_Charge);
	}

	public void Set_Shockwave()// animation event: landing
	{
		// The isJumping guard lets the landing event fire the shockwave once.
		if (!pData.isJumping) return;

		pData.isJumping = false;
		m_Animator.SetBool(GameManager.m_AnimHashes[GameManager.ANIM_IDX.JUMP], false);
		list_Shocked.Clear();
		pData.isShockwave = true;
		Timing.RunCoroutine(Do_Shockwave());
	}

	IEnumerator<float> Do_Shockwave()
	{
		// Dinosaurs are damaged during the first 0.5 seconds, and the skill unlocks after another
		// 0.5 seconds.
		yield return Timing.WaitForSeconds(0.5f);
		pData.isShockwave = false;
		yield return Timing.WaitForSeconds(0.5f);
		pData.isEffect = false;
	}

	// 충격파 동안 30 안의 공룡이 스스로 호출: 충격파마다 한 번
	void Set_ShockWaveDamage(GameObject dino)
	{
		// A dinosaur is recorded before its checks, so a dead or held one is skipped for the rest
		// of this wave.
		if (!pData.isShockwave || dino == null || list_Shocked.Contains(dino)) return;
		list_Shocked.Add(dino);

		DinoHandler _handler = dino.GetComponent<DinoHandler>();
		if (_handler == null || _handler.m_fHP <= 0f || _handler.isCaught) return;

		float _dist = new Vector2(dino.transform.position.x - myTransform.position.x, dino.transform.position.z - myTransform.position.z).sqrMagnitude;
		// Damage falls from 2x attack at the center to 1x at 30 units and beyond: with attack 20,
		// a squared distance of 450 deals 30.
		float _damage = GameManager.savedGame.Attack * (2f - Mathf.Min(_dist, 900f) / 900f);

		_handler.m_fHP -= _damage;
		set_DamageDigits(dino.transform, _handler.m_fHP <= 0f ? 0 : -1, (int)_damage, 1, _handler.m_vAlarmPos, false, 0);
		Check_GameHealth(_handler);
	}
	#endregion

	void Set_Effect(GameObject _effect)
	{
		// Turning the effect off first makes a running effect restart.
		if (_effect.activeSelf) _effect.SetActive(false);
		_effect.SetActive(true);
	}

	void Set_AnimIdle()
	{
		foreach (GameManager.ANIM_IDX _idx in m_iAnimBools) m_Animator.SetBool(GameManager.m_AnimHashes[_idx], false);
		// Also clears the bite and dodge state that the animator bools mirror.
		isBiting = false;
		isDodging = false;
	}
}

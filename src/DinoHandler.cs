/*
 * Gives other code one interface to a creature's behaviour by forwarding state and commands to one
 * of four behaviour components, chosen by itsClass: 3 is AvianActions, 2 AmphibianActions, 1
 * PteroActions, and any other value DinoActions. Get_DinoScript must run before anything else. It
 * stores the class, caches the matching component, destroys the other three, and copies the type,
 * level, health and attack range. Until it runs, the private component fields are null, so every
 * forwarding property and method throws NullReferenceException.
 */
using UnityEngine;
using MEC;

public class DinoHandler : MonoBehaviour {
	public GameManager.DINO_IDX m_iDinoType;
	public Vector3 m_vAlarmPos;
	/// <summary>
	/// Copied once from the component in Get_DinoScript and not kept in step afterwards; m_fHP
	/// below reads and writes the component's live value instead.
	/// </summary>
	public float m_fHealth;
	public float m_fHP {
		get {
			if (itsClass.Equals(3)) {
				return avianActions.m_fHP;
			}
			else if (itsClass.Equals(2)) {
				return amphibianActions.m_fHP;
			}
			else if (itsClass.Equals(1)) {
				return pteroActions.m_fHP;
			}
			else {
				return dinoActions.m_fHP;
			}
		}
		set {
			if (itsClass.Equals(3)) {
				avianActions.m_fHP = value;
			}
			else if (itsClass.Equals(2)) {
				amphibianActions.m_fHP = value;
			}
			else if (itsClass.Equals(1)) {
				pteroActions.m_fHP = value;
			}
			else {
				dinoActions.m_fHP = value;
			}
		}
	}
	public bool isPanic {
		get {
			if (itsClass.Equals(3)) {
				return avianActions.isPanic;
			}
			else if (itsClass.Equals(2)) {
				return amphibianActions.isPanic;
			}
			else if (itsClass.Equals(1)) {
				return pteroActions.isPanic;
			}
			else {
				return dinoActions.isPanic;
			}
		}
	}
	/// <summary>
	/// The DinoActions branch reads myHead, while the other three classes read myJaw.
	/// </summary>
	public Vector3 headPosition {
		get {
			if (itsClass.Equals(3)) {
				return avianActions.myJaw.position;
			}
			else if (itsClass.Equals(2)) {
				return amphibianActions.myJaw.position;
			}
			else if (itsClass.Equals(1)) {
				return pteroActions.myJaw.position;
			}
			else {
				return dinoActions.myHead.position;
			}
		}
	}
	public float myDistance {
		get {
			if (itsClass.Equals(3)) {
				return avianActions.m_fDistance;
			}
			else if (itsClass.Equals(2)) {
				return amphibianActions.m_fDistance;
			}
			else if (itsClass.Equals(1)) {
				return pteroActions.m_fDistance;
			}
			else {
				return dinoActions.m_fDistance;
			}
		}
	}
	public bool isCaught {
		get {
			if (itsClass.Equals(3)) {
				return avianActions.isCaught;
			}
			else if (itsClass.Equals(2)) {
				return amphibianActions.isCaught;
			}
			else if (itsClass.Equals(1)) {
				return pteroActions.isCaught;
			}
			else {
				return dinoActions.isCaught;
			}
		}
		set {
			if (itsClass.Equals(3)) {
				avianActions.isCaught = value;
			}
			else if (itsClass.Equals(2)) {
				amphibianActions.isCaught = value;
			}
			else if (itsClass.Equals(1)) {
				pteroActions.isCaught = value;
			}
			else {
				dinoActions.isCaught = value;
			}
		}
	}
	public bool isAlive {
		get {
			if (itsClass.Equals(3)) {
				return avianActions.isAlive;
			}
			else if (itsClass.Equals(2)) {
				return amphibianActions.isAlive;
			}
			else if (itsClass.Equals(1)) {
				return pteroActions.isAlive;
			}
			else {
				return dinoActions.isAlive;
			}
		}
		set {
			if (itsClass.Equals(3)) {
				avianActions.isAlive = value;
			}
			else if (itsClass.Equals(2)) {
				amphibianActions.isAlive = value;
			}
			else if (itsClass.Equals(1)) {
				pteroActions.isAlive = value;
			}
			else {
				dinoActions.isAlive = value;
			}
		}
	}
	/// <summary>
	/// Unlike the other properties, the last branch checks for class 0 explicitly, so an itsClass
	/// outside 0–3 gives false here instead of falling through to DinoActions.
	/// </summary>
	public bool isBiting {
		get {
			if (itsClass.Equals(3) && avianActions.m_iActionIndex.Equals(GameManager.ACTION_IDX.ATTACK)) {
				return true;
			}
			else if (itsClass.Equals(2) && amphibianActions.m_iActionIndex.Equals(GameManager.ACTION_IDX.ATTACK)) {
				return true;
			}
			else if (itsClass.Equals(1) && pteroActions.m_iActionIndex.Equals(GameManager.ACTION_IDX.ATTACK)) {
				return true;
			}
			else if (itsClass.Equals(0) && dinoActions.m_iActionIndex.Equals(GameManager.ACTION_IDX.ATTACK)) {
				return true;
			}
			else {
				return false;
			}
		}
	}
	public bool isFight {
		get {
			if (itsClass.Equals(3)) {
				return avianActions.isFight;
			}
			else if (itsClass.Equals(2)) {
				return amphibianActions.isFight;
			}
			else if (itsClass.Equals(1)) {
				return pteroActions.isFight;
			}
			else {
				return dinoActions.isFight;
			}
		}
		set {
			if (itsClass.Equals(3)) {
				avianActions.isFight = value;
			}
			else if (itsClass.Equals(2)) {
				amphibianActions.isFight = value;
			}
			else if (itsClass.Equals(1)) {
				pteroActions.isFight = value;
			}
			else {
				dinoActions.isFight = value;
			}
		}
	}
	/// <summary>
	/// Holds the square of the component's range after Get_DinoScript: a range of 3 becomes 9.
	/// </summary>
	public float m_fAttackRange;
	/// <summary>
	/// Casts the active component's ACTION_IDX enum to its underlying int.
	/// </summary>
	public int m_iActionIdx {
		get {
			if (itsClass.Equals(3)) {
				return ((int)avianActions.m_iActionIndex);
			}
			else if (itsClass.Equals(2)) {
				return ((int)amphibianActions.m_iActionIndex);
			}
			else if (itsClass.Equals(1)) {
				return ((int)pteroActions.m_iActionIndex);
			}
			else {
				return ((int)dinoActions.m_iActionIndex);
			}
		}
	}
	/// <summary>
	/// Selects which cached component every property and method forwards to. Get_DinoScript is the
	/// only place here that sets it, but it is public and could be changed later to point at a
	/// destroyed or null component.
	/// </summary>
	public int itsClass;
	public int m_iLevel;

	private DinoActions dinoActions;
	private PteroActions pteroActions;
	private AmphibianActions amphibianActions;
	private AvianActions avianActions;

	/// <summary>
	/// Each branch fetches its own component before destroying the others, so the kept reference
	/// stays valid. Destroy is deferred to the end of the frame, so the removed components may
	/// still run for the rest of that frame. Calling this again with a different class finds the
	/// matching component already destroyed.
	/// </summary>
	public void Get_DinoScript(int myClass) {
		itsClass = myClass;

		if (myClass.Equals(3)) {
			this.avianActions = GetComponent<AvianActions>();
			Destroy(GetComponent<DinoActions>());
			Destroy(GetComponent<PteroActions>());
			Destroy(GetComponent<AmphibianActions>());
			this.m_iDinoType = this.avianActions.m_iDinoType;
			this.m_iLevel = this.avianActions.m_iLevel;
			this.m_fHealth = this.avianActions.m_fHealth;
			this.m_fAttackRange = this.avianActions.m_fAttackRange;
		}
		else if (myClass.Equals(2)) {
			this.amphibianActions = GetComponent<AmphibianActions>();
			Destroy(GetComponent<DinoActions>());
			Destroy(GetComponent<PteroActions>());
			Destroy(GetComponent<AvianActions>());
			this.m_iDinoType = this.amphibianActions.m_iDinoType;
			this.m_iLevel = this.amphibianActions.m_iLevel;
			this.m_fHealth = this.amphibianActions.m_fHealth;
			this.m_fAttackRange = this.amphibianActions.m_fAttackRange;
		}
		else if (myClass.Equals(1)) {
			this.pteroActions = GetComponent<PteroActions>();
			Destroy(GetComponent<DinoActions>());
			Destroy(GetComponent<AmphibianActions>());
			Destroy(GetComponent<AvianActions>());
			this.m_iDinoType = this.pteroActions.m_iDinoType;
			this.m_iLevel = this.pteroActions.m_iLevel;
			this.m_fHealth = this.pteroActions.m_fHealth;
			this.m_fAttackRange = this.pteroActions.m_fAttackRange;
		}
		else {
			this.dinoActions = GetComponent<DinoActions>();
			Destroy(GetComponent<PteroActions>());
			Destroy(GetComponent<AmphibianActions>());
			Destroy(GetComponent<AvianActions>());
			this.m_iDinoType = this.dinoActions.m_iDinoType;
			this.m_iLevel = this.dinoActions.m_iLevel;
			this.m_fHealth = this.dinoActions.m_fHealth;
			this.m_fAttackRange = this.dinoActions.m_fAttackRange;
		}

		// Squared after the branch rather than inside it, so all four classes get the same
		// treatment. Each call reads the range fresh from the component first, so a repeated call
		// does not square it twice.
		this.m_fAttackRange *= this.m_fAttackRange;

		// Requires a child named Mark_Alarm; if it is missing, Find returns null and the next line
		// throws.
		Transform markTrans = transform.Find("Mark_Alarm");
		m_vAlarmPos = markTrans.localPosition;
	}

	public void Set_MoveDirection(Vector2 newVector, bool isRun) {
		if (itsClass.Equals(3)) {
			avianActions.Set_MoveDirection(newVector, isRun);
		}
		else if (itsClass.Equals(2)) {
			amphibianActions.Set_MoveDirection(newVector, isRun);
		}
		else if (itsClass.Equals(1)) {
			pteroActions.Set_MoveDirection(newVector, isRun);
		}
		else {
			dinoActions.Set_MoveDirection(newVector, isRun);
		}
	}

	/// <summary>
	/// actionIdx is cast straight to ACTION_IDX without range checking. isRand reaches only the
	/// avian and ptero components; the amphibian and dino Set_Action calls take no such argument.
	/// </summary>
	public void Set_ThisAction(int actionIdx, bool isRand) {
		if (itsClass.Equals(3)) {
			avianActions.Set_Action((GameManager.ACTION_IDX)actionIdx, isRand);
		}
		else if (itsClass.Equals(2)) {
			amphibianActions.Set_Action((GameManager.ACTION_IDX)actionIdx);
		}
		else if (itsClass.Equals(1)) {
			pteroActions.Set_Action((GameManager.ACTION_IDX)actionIdx, isRand);
		}
		else {
			dinoActions.Set_Action((GameManager.ACTION_IDX)actionIdx);
		}
	}
}

/*
 * Shows floating damage numbers from a ring of seven reusable child objects. Set_DamageDigits
 * takes the next slot, attaches it to the hit target, fills its digits, combo text and sprite, and
 * starts Do_DigitCtrl. Every 0.1 seconds Do_DigitCtrl animates the slot and turns it to the camera
 * rotation. When the slot's time runs out, Do_DigitCtrl moves it back under this object and hides
 * it. Start must run first to build the pool.
 */
using System.Collections.Generic;
using MEC;
using TMPro;
using UnityEngine;

public class DamageDigitCtrl : MonoBehaviour
{
	/// <summary>
	/// Indexed by the colour argument of Set_DamageDigits, which must be 0 to 5.
	/// </summary>
	private Color[] m_Color = new Color[6] 
	{ new Color(1f, 1f, 1f), new Color(1f, 0.6f, 0.2f), new Color(1f, 0.36f, 0.325f), 
		new Color(0.04f, 0.89f, 0.92f), new Color(0.35f, 0.3f, 0.96f), new Color(0.59f, 0.9f, 0.18f) };
	public Sprite[] spr_Texts;


	private DamageDigits[] damageDigits;

	private int m_iSprDamageLength;
	private int m_iSprHitLength;

	private int m_iDigitIndex;

	void Start()
    {
		this.m_iDigitIndex = 0;
		damageDigits = new DamageDigits[7];

		for (int i = 0; i < 7; i++)
        {
			damageDigits[i] = new DamageDigits(this.transform.Find("DamageDigits_" + i));
			damageDigits[i].myTransform.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// existedTime starts at 1.5 and drops 0.1 per tick. Above 1.1 the digit grows 1.4 times per
    /// tick, above 0.7 it shrinks 0.8 times, and below that it moves half of the parent's up vector
    /// per tick. The loop also ends if the slot is deactivated elsewhere.
    /// </summary>
    IEnumerator<float> Do_DigitCtrl(int _idx)
	{
		while (this.damageDigits[_idx].myTransform.gameObject.activeSelf)
		{
			if (this.damageDigits[_idx].existedTime > 1.1f)
			{
				Set_Scale(_idx, 1.4f);
			}
			else if (this.damageDigits[_idx].existedTime > 0.7f)
			{
				Set_Scale(_idx, 0.8f);
			}
			else
			{
				this.damageDigits[_idx].myTransform.localPosition = Vector3.Lerp(this.damageDigits[_idx].myTransform.localPosition, this.damageDigits[_idx].myTransform.localPosition + this.damageDigits[_idx].myTransform.parent.up, 0.5f);
			}

			this.damageDigits[_idx].myTransform.rotation = Quaternion.Slerp(this.damageDigits[_idx].myTransform.rotation, FollowTarget.cameraInfo.myRotation, 1f);
			this.damageDigits[_idx].existedTime -= 0.1f;
			if (this.damageDigits[_idx].existedTime <= 0f)
			{
				this.damageDigits[_idx].myTransform.SetParent(this.transform);
				this.damageDigits[_idx].myTransform.gameObject.SetActive(false);
				break;
			}

			yield return Timing.WaitForSeconds(0.1f);
		}
    }

	public void Set_DamageDigits(Transform _parent, int textIdx, int _value, int _colorIdx, Vector3 _pos, bool _hit, int comboCount)
	{
		this.damageDigits[this.m_iDigitIndex].myTransform.gameObject.SetActive(true);
		this.damageDigits[this.m_iDigitIndex].myTransform.SetParent(_parent);
		this.damageDigits[this.m_iDigitIndex].myTransform.localPosition = _pos;
		this.damageDigits[this.m_iDigitIndex].myTransform.rotation = FollowTarget.cameraInfo.myRotation;
		// Dividing by the parent's scale cancels it, and the next call leaves the digit at a world
		// size of 2 divided by the parent's x scale. For example, a parent scale of 2 gives a
		// local scale of 0.5 and a world size of 1.
		this.damageDigits[this.m_iDigitIndex].myTransform.localScale = new Vector3(1f / _parent.localScale.x, 1f / _parent.localScale.y, 1f);

		this.damageDigits[this.m_iDigitIndex].existedTime = 1.5f;
		Set_Scale(this.m_iDigitIndex, 2f / this.damageDigits[this.m_iDigitIndex].myTransform.parent.localScale.x);
		// At 10000 or more, the digit and combo texts are left as the slot last had them.
		if (_value < 10000)
        {
			Set_Digits(this.m_iDigitIndex, _value, m_Color[_colorIdx]);
			if (_hit && comboCount > 1)
            {
				Set_Hits(this.m_iDigitIndex, comboCount);
			}
			else
            {
				this.damageDigits[this.m_iDigitIndex].ComboText.gameObject.SetActive(false);
			}
		}
		Set_Texts(this.m_iDigitIndex, textIdx);

		Timing.RunCoroutine(Do_DigitCtrl(this.m_iDigitIndex));
		this.m_iDigitIndex = (this.m_iDigitIndex + 1) % 7;
	}

	private void Set_Scale(int _idx, float _value)
	{
		// Vector3.Lerp clamps t to 1, so the scale is simply multiplied by _value.
		this.damageDigits[_idx].scaleVector = this.damageDigits[_idx].myTransform.localScale * _value;
		this.damageDigits[_idx].myTransform.localScale = Vector3.Lerp(this.damageDigits[_idx].myTransform.localScale, this.damageDigits[_idx].scaleVector, 1.5f);
	}

	private void Set_Digits(int _idx, int digit, Color color)
    {
		// A zero value hides the whole slot, which also ends its coroutine at the next loop check.
		if (digit.Equals(0))
        {
			this.damageDigits[_idx].myTransform.gameObject.SetActive(false);
			return;
		}

		// Signs are inverted for display: -25 shows as +25 and 25 shows as -25.
		if (digit < 0)
        {
			this.damageDigits[_idx].DamageText.text = "+" + (-digit);
		}
        else
        {
			this.damageDigits[_idx].DamageText.text = "-" + digit;
		}

		this.damageDigits[_idx].DamageText.color = color;
	}

	private void Set_Texts(int _idx, int textIdx)
    {
        // A negative index hides the sprite; otherwise the index selects from spr_Texts.
        if (textIdx < 0)
        {
			this.damageDigits[_idx].TextEffect.enabled = false;
			return;
		}

		this.damageDigits[_idx].TextEffect.enabled = true;
		this.damageDigits[_idx].TextEffect.sprite = spr_Texts[textIdx];
    }

	private void Set_Hits(int _idx, int _hit)
	{
		this.damageDigits[_idx].ComboText.gameObject.SetActive(true);
		this.damageDigits[_idx].ComboText.text = "";
	}

	public class DamageDigits
	{
		public Transform myTransform;
		public SpriteRenderer TextEffect;
		public TextMeshPro DamageText;
		public TextMeshPro ComboText;
		public Vector3 scaleVector;
		public float existedTime;

		public DamageDigits(Transform _transform)
		{
			this.myTransform = _transform;
			this.TextEffect = this.myTransform.Find("TextEffect").GetComponent<SpriteRenderer>();
			this.DamageText = this.myTransform.Find("DamageDigits").GetComponent<TextMeshPro>();
			this.DamageText.text = "";
			this.ComboText = this.myTransform.Find("ComboDigits").GetComponent<TextMeshPro>();
			this.ComboText.text = "";
			this.existedTime = 0f;
		}
	}
}

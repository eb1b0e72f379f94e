/*
 * Drives a rotating sensor panel in the UI and spawns creature face icons on it. Awake caches the
 * panel's RectTransform and its Img_Vision child. It also publishes Create_DinoImage through a
 * static delegate, so other code can add icons without holding a reference. On enable, a MEC
 * coroutine in the LateUpdate segment turns the panel against the camera's yaw and the vision
 * image against the player's yaw every 0.1 s until game over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MEC;

public class DinoSensorCtrl : MonoBehaviour {
	public delegate RectTransform dlg_createDinoImage(GameManager.DINO_IDX dinoIndex, float _x, float _y);

	public GameObject prefab_ImgDino;

	public Sprite[] spr_Faces;

	private RectTransform m_RectTransform;
	private RectTransform rect_VisionImage;

	/// <summary>
	/// Static, so the most recent instance to run Awake is the one that receives new icons.
	/// </summary>
	public static dlg_createDinoImage create_DinoImage = null;

	private void Awake() {
		this.m_RectTransform = GetComponent<RectTransform>();
		this.rect_VisionImage = transform.Find("Img_Vision").GetComponent<RectTransform>();
		create_DinoImage = new dlg_createDinoImage(Create_DinoImage);
	}

	private void OnEnable() {
		// During the opening state no rotation loop starts, and none starts later unless the
		// object is disabled and enabled again.
		if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.OPENING)) {
			return;
		}
		Timing.RunCoroutine(Check_Direction().CancelWith(gameObject), Segment.LateUpdate);
	}

	IEnumerator<float> Check_Direction() {
		while (!GameManager.m_iGameState.Equals(GameManager.GAME_STATE.GAMEOVER)) {
			// A Slerp factor of 1.0 returns the target directly, so each tick snaps rather than
			// smooths. For example, a camera yaw of 90 gives a z rotation of 270.
			m_RectTransform.localRotation = Quaternion.Slerp(m_RectTransform.localRotation, Quaternion.Euler(0, 0, 360.0f - GameManager.gData.m_vCameraAngle.y), 1.0f);
			rect_VisionImage.localRotation = Quaternion.Slerp(rect_VisionImage.localRotation, Quaternion.Euler(0, 0, 360.0f - PlayerManager.pData.myRotation.eulerAngles.y), 1.0f);
			yield return Timing.WaitForSeconds(0.1f);
		}
	}

	private RectTransform Create_DinoImage(GameManager.DINO_IDX dinoIndex, float _x, float _y) {

		GameObject _go = Instantiate(prefab_ImgDino);
		// The sprite index comes from the GameManager.m_DinoTypes lookup rather than from the enum
		// value itself.
		_go.GetComponent<Image>().sprite = spr_Faces[GameManager.m_DinoTypes[dinoIndex]];

		RectTransform _imgDinoRect = _go.GetComponent<RectTransform>();
		_go.transform.SetParent(this.transform);
		// Positions are scaled by 0.67 in local space: (100, 50) becomes (67, 33.5).
		_imgDinoRect.localPosition = new Vector3(_x * 0.67f, _y * 0.67f, 0);

		return _imgDinoRect;
	}
}

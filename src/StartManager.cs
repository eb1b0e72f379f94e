/*
 * Runs the lobby start panel. The start button works only in READY, with either no popup or just
 * the tips popup open. It plays a sound, closes the item shop and the tips, marks the player as
 * starting, sets the START state and hides this panel. Awake needs Panel_Tips and Panel_Items as
 * direct children, or it throws on the missing one.
 */
using UnityEngine;

public class StartManager : MonoBehaviour
{
    private GameObject panel_Tips;
    private UIItemShopCtrl itemShop;

    void Awake()
    {
        panel_Tips = transform.Find("Panel_Tips").gameObject;
        itemShop = transform.Find("Panel_Items").GetComponent<UIItemShopCtrl>();
    }

    // 상점이 열리면 로비의 팁을 닫음
    public void Close_Tips()
    {
        if (panel_Tips.activeSelf)
        {
            panel_Tips.SetActive(false);
            if (GameManager.m_iPopupIndex.Equals(GameManager.POPUP_IDX.TIPS)) GameManager.Set_Popup(GameManager.POPUP_IDX.NONE);
        }
    }

    // 로비의 시작 버튼: START 동안 카메라 연출 (PlayerManager가 이어서 PLAY)
    public void Button_Start()
    {
        if (!GameManager.m_iGameState.Equals(GameManager.GAME_STATE.READY)) return;
        if (!GameManager.m_iPopupIndex.Equals(GameManager.POPUP_IDX.NONE) && !GameManager.m_iPopupIndex.Equals(GameManager.POPUP_IDX.TIPS)) return;

        UISoundManager.play_UISound(UISoundManager.UISOUND_IDX.KUNG);

        itemShop.Start_CloseItemShop();
        Close_Tips();

        PlayerManager.pData.isStarting = true;
        GameManager.Set_GameState(GameManager.GAME_STATE.START);

        gameObject.SetActive(false);
    }
}

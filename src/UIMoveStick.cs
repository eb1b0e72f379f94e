/*
 * Forwards touches on a joystick guide image to the Player object's PlayerManager through
 * delegates bound in Start. A press reports stick-down once. Each press and drag then turns the
 * pointer into a local point in the guide's rect and passes it on. Release clears the drag flag
 * and reports stick-up.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIMoveStick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    // declaration
    private Image img_Guide;
    private bool isDragging;
    private Vector2 m_vMovedPos;

    private delegate bool dlg_SetStickDown();
    private delegate void dlg_SetStickUp();
    private delegate void dlg_GetStickMove(Vector2 pos);
    private dlg_SetStickDown set_StickDown;
    private dlg_SetStickUp set_StickUp;
    private dlg_GetStickMove get_StickMove;



    // Functions

    // startup
    void Start()
    {
        img_Guide = GetComponent<Image>();
        isDragging = false;
        m_vMovedPos = new Vector2(0f, 0f);

        PlayerManager player = GameObject.Find("Player").GetComponent<PlayerManager>();
        set_StickDown = new dlg_SetStickDown(player.Set_StickDown);
        set_StickUp = new dlg_SetStickUp(player.Set_StickUp);
        get_StickMove = new dlg_GetStickMove(player.Get_StickMove);
    }



    // Stick
    public virtual void OnPointerDown(PointerEventData eventData)
    {
        // The bool returned by Set_StickDown is not used.
        if(!isDragging)
        {
            set_StickDown();
        }
        OnDrag(eventData);
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        isDragging = false;
        set_StickUp();
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        // If the conversion fails, the point is not forwarded and isDragging keeps its old value.
        if(RectTransformUtility.ScreenPointToLocalPointInRectangle(img_Guide.rectTransform, eventData.position, eventData.pressEventCamera, out m_vMovedPos))
        {
            isDragging = true;
            get_StickMove(m_vMovedPos);
        }
    }
}

// Stand-in for Unity's UI (UnityEngine.UI: Graphic, Image, Text, Selectable, Button, Shadow, Outline) and
// RectTransformUtility for a screen-overlay canvas, written for this project; no rendering/audio/physics engine.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }
    public class Image : Graphic
    {
        float m_Fill = 1f;
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get; set; }
        public float fillAmount { get => m_Fill; set => m_Fill = Mathf.Clamp01(value); }
    }
    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
    }
    public class Selectable : MonoBehaviour
    {
        public Image image { get; set; }
        public bool interactable { get; set; } = true;
    }
    public class Button : Selectable { }
    public class Shadow : MonoBehaviour { public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f); }
    public class Outline : Shadow { }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        // Overlay UI: world units are screen pixels and cam is null; the point goes through the rect's inverse world transform.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }
    }
}

// Stand-in for TextMesh Pro's world-space text (TMPro.TextMeshPro), written for this project; no rendering/audio/physics engine.
namespace TMPro
{
    public class TextMeshPro : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = "";
    }
}

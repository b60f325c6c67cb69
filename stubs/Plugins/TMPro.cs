// Stand-in for the TextMesh Pro plug-in (TMPro): text holder only.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        [UnityEngine.SerializeField] string m_text = "";
        [UnityEngine.SerializeField] float m_fontSize = 36f;

        public string text { get => m_text; set => m_text = value ?? ""; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
    }
}

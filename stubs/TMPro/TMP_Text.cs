// Stand-in for TextMesh Pro (TMPro): TMP_Text, TextMeshProUGUI, TextMeshPro. Plain text holders, nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        [SerializeField]
        protected string m_text = string.Empty;

        public string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }

    // The UI (canvas) kind.
    public class TextMeshProUGUI : TMP_Text
    {
    }

    // The kind placed in the world.
    public class TextMeshPro : TMP_Text
    {
    }
}

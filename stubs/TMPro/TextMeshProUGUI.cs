// Stand-in for TextMesh Pro (Unity): the TextMeshProUGUI text component, a Graphic with text and fontSize.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        // Serialized so that Instantiate copies them.
        [SerializeField]
        private string m_text = string.Empty;

        [SerializeField]
        private float m_fontSize = 36f;

        public string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public float fontSize
        {
            set { m_fontSize = value; }
        }
    }
}

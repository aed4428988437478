// Stand-in for TextMesh Pro, which no registry serves: a text prints its new value as one console
// line, the host's screen.
using System;
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        [SerializeField] private string m_text = string.Empty;
        public int maxVisibleCharacters = 99999;

        public string text
        {
            get => m_text;
            set
            {
                m_text = value;
                if (value != string.Empty) { Console.WriteLine(name + ": " + value); }
            }
        }
    }
}

namespace TMPro.Examples
{
    /// <summary>
    /// Reveals the text on the same object one character a frame.
    /// </summary>
    public class TeleType : MonoBehaviour
    {
        private TextMeshProUGUI textMesh;

        public void Replay()
        {
            textMesh = GetComponent<TextMeshProUGUI>();
            textMesh.maxVisibleCharacters = 0;
        }

        void Update()
        {
            if (textMesh != null && textMesh.maxVisibleCharacters < textMesh.text.Length) { textMesh.maxVisibleCharacters++; }
        }
    }
}

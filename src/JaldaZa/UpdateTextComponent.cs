/*
 * Animates a TextMeshPro label by appending zero to three dots to a base text, stepping every half
 * second. The base text is captured from the label the first time it is non-empty, or set through
 * SafeText. SetActive pauses the animation without resetting the dot count.
 */
using CoreFramework;

using TMPro;
using UnityEngine;

namespace JaldaZa
{
    public sealed class UpdateTextComponent : MonoBehaviour
    {
        private const float k_timer = 0.5f;

        [SerializeField] private TextMeshProUGUI m_bodyText;

        private string m_bodyBaseText = string.Empty;

        private float m_timer;
        private int m_dots = 0;

        /// <summary>
        /// Each entry formats the base text with a growing dot suffix. m_dots indexes this array.
        /// </summary>
        private readonly string[] k_dottedStrings = new[]
        {
            "{0}",
            "{0}.",
            "{0}..",
            "{0}...",
        };

        private bool m_active = true;

        public void Update()
        {
            if (m_active && m_bodyText != null)
            {
                // An empty base text means none has been captured yet. The label's first non-empty
                // text becomes the base once.
                if (m_bodyBaseText == string.Empty && m_bodyText.text != string.Empty)
                {
                    m_bodyBaseText = m_bodyText.text;
                    UpdateBodyText();
                }

                m_timer += Time.deltaTime;
                if (m_timer >= k_timer)
                {
                    m_timer = 0f;
                    // Cycles 0, 1, 2, 3 and back to 0, so the dots grow to three and then reset.
                    m_dots = (++m_dots) % k_dottedStrings.Length;
                    UpdateBodyText();
                }
            }
        }

        /// <summary>
        /// Replaces the base text and redraws immediately with the current dot count, without
        /// resetting the timer.
        /// </summary>
        public void SafeText(string text)
        {
            m_bodyBaseText = text;
            UpdateBodyText();
        }

        public void SetActive(bool active)
        {
            m_active = active;
        }

        private void UpdateBodyText()
        {
            string text = string.Format(k_dottedStrings[m_dots], m_bodyBaseText);
            m_bodyText.SafeText(text);
        }
    }
}

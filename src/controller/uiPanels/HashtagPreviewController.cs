/*
 * Shows a live hashtag preview for an input field. While listening, each text change extracts a
 * topic through ChatUtils and shows "writing to #topic" in bold blue. The preview is hidden when
 * no topic is found.
 */
using UnityEngine;
using TMPro;
using chat.utils;

namespace chat.controller.uiPanels
{
    public class HashtagPreviewController : Panel
    {
        [SerializeField] private GameObject previewPanel;
        [SerializeField] private TMP_Text previewText;

        /// <summary>
        /// OnValueChanged does nothing while this is false; StopListening also hides the panel, so
        /// no stale topic stays on screen.
        /// </summary>
        private bool isListening;

        public void StartListening()
        {
            isListening = true;
        }
        public void StopListening()
        {
            isListening = false;
            previewPanel.SetActive(false);
        }

        void UpdatePreview(string hashtag)
        {
            if (string.IsNullOrEmpty(hashtag))
            {
                previewPanel.SetActive(false);
            }
            else
            {
                previewPanel.SetActive(true);
                string formatted = $"writing to <b><color=\"blue\">#{hashtag}</color></b>";
                previewText.text = formatted;
            }
        }

        public void OnValueChanged(string text)
        {
            if (isListening)
            {
                string hashtag = ChatUtils.ExtractTopic(text);
                UpdatePreview(hashtag);
            }
        }
    }
}

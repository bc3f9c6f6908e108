using UnityEngine;

namespace chat.controller
{
    /// <summary>
    /// The sliding panel that holds the topic filter.
    /// </summary>
    public class TopicFilterSwipeController : MonoBehaviour
    {
        [SerializeField] private GameObject filterPanel;

        public void OpenPanel()
        {
            filterPanel.SetActive(true);
        }

        public void ClosePanel()
        {
            filterPanel.SetActive(false);
        }
    }
}

using chat.manager;
using UnityEngine;
using UnityEngine.UI;

namespace chat.controller.uiPanels
{
    /// <summary>
    /// Blocking panel with no back navigation; it is left only through its own controls.
    /// </summary>
    public class InternetConnectivityController : Panel
    {
        [SerializeField] private Button retryButton;

        private void Awake()
        {
            retryButton.onClick.AddListener(Retry);
        }

        /// <summary>
        /// Starts the app again (ChatStart shows this panel anew while still offline).
        /// </summary>
        public void Retry()
        {
            Destroy(transform.parent.gameObject);
            FindObjectOfType<ChatStart>().StartApp();
        }

        public override bool CanGoBack()
        {
            return false;
        }
    }
}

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

        public override bool CanGoBack()
        {
            return false;
        }
    }
}

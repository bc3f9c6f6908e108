using System;
using chat.manager;
using TMPro;
using UnityEngine;

namespace chat.controller.uiPanels
{
    /// <summary>
    /// Lets an app at least as new as the config's minimum version go on; an older one stays on
    /// this panel.
    /// </summary>
    public class VersionCheckerController : Panel
    {
        [SerializeField] private TextMeshProUGUI messageText;

        public void CheckVersion()
        {
            Version minimumVersion = new Version(ChatManagers.Instance.chatSettingsManager.minimumVersion);
            if (new Version(Application.version) >= minimumVersion)
            {
                ChatManagers.Instance.geofireManager.ContinueWithInitAfterVersionCheck();
            }
            else
            {
                Debug.LogFormat("App version {0} is older than {1}", Application.version, minimumVersion);
                ChatManagers.Instance.uiManager.ShowPanel<VersionCheckerController>();
                messageText.text = string.Format("Please update the app to version {0} or later.", minimumVersion);
            }
        }

        public override bool CanGoBack()
        {
            return false;
        }
    }
}

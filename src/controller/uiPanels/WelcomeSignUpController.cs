using chat.manager;
using UnityEngine;
using UnityEngine.UI;

namespace chat.controller.uiPanels
{
    /// <summary>
    /// Sign-up choices: Facebook or email. The Facebook button stays disabled while a Facebook
    /// sign-in runs; FacebookAuth re-enables it.
    /// </summary>
    public class WelcomeSignUpController : Panel
    {
        [SerializeField] private Button facebookButton;

        public void EnableButton()
        {
            facebookButton.interactable = true;
        }

        public void SignUpWithFacebook()
        {
            facebookButton.interactable = false;
            ChatManagers.Instance.facebookAuth.AuthenticateFacebook();
        }

        public void SignUpWithEmail()
        {
            ChatManagers.Instance.uiManager.ShowEmailSignUp();
        }
    }
}

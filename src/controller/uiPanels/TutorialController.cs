using chat.manager;

namespace chat.controller.uiPanels
{
    /// <summary>
    /// The first screen a signed-out user sees; it leads on to sign-up.
    /// </summary>
    public class TutorialController : Panel
    {
        public void Next()
        {
            ChatManagers.Instance.uiManager.ShowPanel<WelcomeSignUpController>();
        }

        public override bool CanGoBack()
        {
            return false;
        }
    }
}

/*
 * Backs an email sign-up and login panel. SignUp and Login read the two input fields and run the
 * same local checks on email and password. If a check fails, they show an error text and stop.
 * Otherwise they lock the sign-up and back buttons and hand the credentials to the shared email
 * auth manager. Nothing in this class unlocks the buttons after a request; EnableButton,
 * EnableResendVerificationButton and DisplayErrorMessage are the public entry points for restoring
 * the panel and reporting results.
 */
using chat.manager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace chat.controller.uiPanels
{
    public class EmailSignUpController : Panel
    {   
        [SerializeField] private TMP_InputField inputEmailField;
        [SerializeField] private TMP_InputField inputPasswordField;
        [SerializeField] private Button emailSignUpButton;
        [SerializeField] private Button backButton;
        [SerializeField] private Button resendVerificationButton;
        [SerializeField] private TextMeshProUGUI errorText;

        /// <summary>
        /// Shared lower bound for both SignUp and Login: a 5-character password is rejected and a
        /// 6-character one passes.
        /// </summary>
        private readonly int minPasswordLength = 6;

        public void GoBack()
        {
            ChatManagers.Instance.uiManager.GoBack();
        }

        /// <summary>
        /// Locks sign-up and back while a request is pending, so the request cannot be sent again
        /// and the panel cannot be left until EnableButton runs; the resend button is handled
        /// separately.
        /// </summary>
        public void DisableButton() {
            emailSignUpButton.interactable = false;
            backButton.interactable = false;
        }

        public void EnableButton() {
            emailSignUpButton.interactable = true;
            backButton.interactable = true;
        }

        public void EnableResendVerificationButton() {
            resendVerificationButton.interactable = true;
        }
        /// <summary>
        /// The resend button is disabled right after sending, so another send first needs a call to
        /// EnableResendVerificationButton.
        /// </summary>
        public void ResendVerificationEmail() {
            ChatManagers.Instance.emailAuth.SendVerification();
            resendVerificationButton.interactable = false;
        }



        public void ClearErrorMessage()
        {
            errorText.text = string.Empty;
        }

        public void DisplayErrorMessage(string error)
        {
            errorText.text = error;
        }

        public void SignUp()
        {
            var email = inputEmailField.text;
            var password = inputPasswordField.text;
            if (email.Length <= 5 || !(email.Contains("@") && email.Contains("."))) {
                DisplayErrorMessage($"invalid email address");
                return;
            }
            if (password.Length < minPasswordLength) {
                DisplayErrorMessage($"passwords must be at least {minPasswordLength} characters long");
                return;
            }
            // The buttons are locked only after both checks pass, so rejected input leaves the
            // panel usable; the error text is not cleared here.
            DisableButton();
            ChatManagers.Instance.emailAuth.SignUp(email, password);
        }

        public void Login()
        {
            var email = inputEmailField.text;
            var password = inputPasswordField.text;
            // These are the same checks as in SignUp, so changing one without the other would make
            // login and sign-up accept different input.
            if (email.Length <= 5 || !(email.Contains("@") && email.Contains("."))) {
                DisplayErrorMessage($"invalid email address");
                return;
            }
            if (password.Length < minPasswordLength) {
                DisplayErrorMessage($"passwords must be at least {minPasswordLength} characters long");
                return;
            }
            DisableButton();
            ChatManagers.Instance.emailAuth.Login(email, password);
        }
    }
}

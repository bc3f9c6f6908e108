/*
 * Handles email and password sign-up, verification mail and login through the FirebaseAuth
 * instance owned by firebaseAuthManager, and reports results on the EmailSignUpController panel.
 * Each callback runs on the main thread and re-enables the panel's button before checking the
 * outcome, so cancellations and errors also unlock it. A new unverified account is sent a
 * verification mail. Login hands over to CheckIfVerifiedThenLogin, which admits a password user
 * only after the email is verified.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using chat.api;
using chat.entity;
using chat.utils;
using chat.manager;
using chat.controller.uiPanels;
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Extensions;
using Facebook.Unity;

namespace chat.manager {
	public class EmailAuth {

		public EmailAuth() {}
		public void SignUp(string email, string password) {

			FirebaseAuth auth = Singleton<ChatManagers>.Instance.firebaseAuthManager.auth;

			auth.CreateUserWithEmailAndPasswordAsync(email, password).ContinueWithOnMainThread(task => {
				EmailSignUpController emailSignUpController = Singleton<ChatManagers>.Instance.uiManager.GetUIController<EmailSignUpController>();

				emailSignUpController.EnableButton(); 
				// A cancelled task only logs; the panel shows no message.
				if (task.IsCanceled) {
					Debug.LogError("CreateUserWithEmailAndPasswordAsync was canceled.");
					return;
				}
				if (task.IsFaulted) {
					Debug.LogError("CreateUserWithEmailAndPasswordAsync encountered an error: " + task.Exception);
					// The failure's own reason: the email in use or badly formatted, a weak password...
					emailSignUpController.DisplayErrorMessage(task.Exception.GetBaseException().Message);
					return;
				}

				// Firebase user has been created.
				FirebaseUser newUser = task.Result;
				// Creating the account leaves the new user as the auth's current user, which
				// SendVerification uses.
				if (! newUser.IsEmailVerified) {
					SendVerification();
				}

				Debug.LogFormat("Firebase user created successfully: {0} ({1})",
								newUser.DisplayName, newUser.UserId);
			});
		}
		/// <summary>
		/// Sends to whichever user is currently signed in, so it can only run after sign-up or
		/// login has set CurrentUser.
		/// </summary>
		public void SendVerification() {
			Debug.Log("SendVerification");

			FirebaseAuth auth = Singleton<ChatManagers>.Instance.firebaseAuthManager.auth;
			// The message is shown only once sending succeeded.
			auth.CurrentUser.SendEmailVerificationAsync().ContinueWithOnMainThread(t => {
				if (t.IsCanceled) {
					Debug.LogError("SendEmailVerificationAsync was canceled.");
					return;
				}
				if (t.IsFaulted) {
					Debug.LogError("SendEmailVerificationAsync encountered an error: " + t.Exception);
					Singleton<ChatManagers>.Instance.uiManager.GetUIController<EmailSignUpController>().DisplayErrorMessage(t.Exception.GetBaseException().Message);
					return;
				}
				Debug.Log("SendEmailVerificationAsync Success");
				// The success notice goes through the same error-message display, so it appears
				// where failures do.
				Singleton<ChatManagers>.Instance.uiManager.GetUIController<EmailSignUpController>().DisplayErrorMessage("A verification email was sent to your address. Please login below once verified.");
			});
		}
		public void Login(string email, string password) {
			EmailSignUpController emailSignUpController = Singleton<ChatManagers>.Instance.uiManager.GetUIController<EmailSignUpController>();
			Debug.Log(String.Format("Login {0}", email));

			FirebaseAuth auth = Singleton<ChatManagers>.Instance.firebaseAuthManager.auth;
			Credential credential = EmailAuthProvider.GetCredential(email, password);

			auth.SignInWithCredentialAsync(credential).ContinueWithOnMainThread(task => {
				Debug.Log("SignInWithCredentialAsync task has returned.");
				emailSignUpController.EnableButton();
				if (task.IsCanceled) {
					Debug.LogError("SignInWithCredentialAsync was canceled.");
					return;
				}
				if (task.IsFaulted) {
					Debug.LogError("SignInWithCredentialAsync encountered an error: " + task.Exception);
					emailSignUpController.DisplayErrorMessage(task.Exception.GetBaseException().Message);
					return;
				}

				// An unverified user is still signed in to Firebase at this point. The message and
				// resend button are shown, and the call below then finds the user unverified and
				// does not add a device user.
				if (! auth.CurrentUser.IsEmailVerified) {
					emailSignUpController.DisplayErrorMessage("A verification email was already sent to your address. Please tap this text to send again.");
					emailSignUpController.EnableResendVerificationButton();
				}
				Singleton<ChatManagers>.Instance.firebaseAuthManager.CheckIfVerifiedThenLogin();
			});	
		}
	}
}

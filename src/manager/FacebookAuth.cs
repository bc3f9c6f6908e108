/*
 * Signs in to Firebase with a Facebook access token. The chain runs AuthenticateFacebook, then SDK
 * init if needed, then a login asking for public_profile and email, then a Graph request for the
 * email, and finally a Firebase credential sign-in; each step continues only from the previous
 * callback. The Welcome panel's button is re-enabled when the login dialog returns, on init
 * failure and after the Firebase call. Success is not handled here: FirebaseAuthManager's auth
 * state handler picks up the new user.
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
using System.Collections.Generic;
using Facebook.MiniJSON;

namespace chat.manager {
	public class FacebookAuth {

		public FacebookAuth() 
		{
		
		}
		public void AuthenticateFacebook() {

			if (!FB.IsInitialized) {
				// Initialize the Facebook SDK
				FB.Init(InitCallback, null);
			} else {
				// Already initialized, signal an app activation App Event
				Debug.Log("AuthenticateFacebook : FB already initialized.");
				FBGO();
			}			

		}		
		private void FBGO() {

			FB.ActivateApp();
			CallFBLogin();
		}		
		private void CallFBLogin() {
			List<string> permissions = new List<string>();
			permissions.Add("public_profile");
			permissions.Add("email");
			FB.LogInWithReadPermissions(permissions, FBLoginAuthCallback);						
		}
		/// <summary>
		/// The button is unlocked here, before the Graph and Firebase steps finish, and unlocked
		/// again once Firebase answers.
		/// </summary>
		private void FBLoginAuthCallback(ILoginResult result) {

			Singleton<ChatManagers>.Instance.uiManager.GetUIController<WelcomeSignUpController>().EnableButton();
			if (FB.IsLoggedIn) {

				AccessToken aToken = AccessToken.CurrentAccessToken;

				// Print current access token's User ID
				Debug.Log(aToken.UserId);

				// Print current access token's granted permissions
				foreach (string perm in aToken.Permissions) {
					Debug.Log(perm);
				}
				FB.API("/me?fields=email", HttpMethod.GET, FBEmailCallback);
			} else {
				Debug.Log("ChatUser cancelled StartLogin");
			}
		}
		private void FBEmailCallback(IGraphResult graphResult) {

			// Fallback when the user withholds email. The value, found or not, is only logged and
			// never reaches Firebase, which receives just the token.
			string email = "notFound@email.com";
			if (graphResult.ResultDictionary.ContainsKey("email")){
				email = graphResult.ResultDictionary["email"] as string;
				// valid email
				Debug.Log(email);
			} else {
				Debug.Log("ChatUser decided not to provide email.");
			}
			AccessToken aToken = AccessToken.CurrentAccessToken;
			AuthFirebaseWithFacebook(aToken.TokenString);
		}
		private void InitCallback() {
			if (FB.IsInitialized) {
				// Continue with Facebook SDK
				FBGO();
			} else {
				Debug.Log("Failed to Initialize the Facebook SDK");
				Singleton<ChatManagers>.Instance.uiManager.GetUIController<WelcomeSignUpController>().EnableButton();
			}
		}		
		// Let's log user in
		private void AuthFirebaseWithFacebook(string accessToken) {

			FirebaseAuth auth = Singleton<ChatManagers>.Instance.firebaseAuthManager.auth;		

			Credential credential = FacebookAuthProvider.GetCredential(accessToken);
			
			auth.SignInWithCredentialAsync(credential).ContinueWithOnMainThread(task => {
				Singleton<ChatManagers>.Instance.uiManager.GetUIController<WelcomeSignUpController>().EnableButton();
				if (task.IsCanceled) {
					Debug.LogError("SignInWithCredentialAsync was canceled.");
					return;
				}
				// Failure is only logged; the panel shows no message.
				if (task.IsFaulted) {
					Debug.LogError("SignInWithCredentialAsync encountered an error: " + task.Exception);
					return;
				}
			});				
		}

	}
}

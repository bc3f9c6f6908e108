/*
 * Owns the FirebaseAuth instance and a cached copy of its current user. It admits a user to the
 * app by passing the user id to ChatManagers.AddDeviceUserManager, but only when that user is
 * signed in and is not a password user with an unverified email. Init subscribes to auth state
 * changes, calls the handler once to sync, then shows the tutorial panel if no user was admitted.
 */
using System;
using System.Linq;
using chat.controller.uiPanels;
using Firebase.Auth;
using UnityEngine;

namespace chat.manager {
	public class FirebaseAuthManager {
		public FirebaseAuthManager() {}

		public FirebaseAuth auth { get; private set; }
		public FirebaseUser user { get; private set; }

		public void Init() {
			InitializeFirebase();

			if (!GetCurrentUser()) {
				Debug.Log("GetCurrentUser failed: showing SignUp UI");
				Singleton<ChatManagers>.Instance.uiManager.ShowPanel<TutorialController>();
			}
		}
		public void CheckIfVerifiedThenLogin() {
			GetCurrentUser();
		}
		private bool GetCurrentUser() {

			user = auth.CurrentUser;
			if (user != null && !IsUserPasswordAuthedAndNotVerified()) {
				string email = user.Email;
				string userId = user.UserId;		
				Debug.LogFormat("FirebaseAuthManager.GetCurrentUser: Got user with email {0} and id {1}", email, userId);

				Singleton<ChatManagers>.Instance.AddDeviceUserManager(userId);
				return true;
			} 
			return false;
		}		
		private void InitializeFirebase() {
			Debug.Log("Setting up Firebase Auth");
			auth = FirebaseAuth.DefaultInstance;
			auth.StateChanged += AuthStateChanged;
			// The cached user starts null, so a user already signed in from a previous session
			// counts as a new sign-in here. Init's own GetCurrentUser then repeats the add, which
			// AddDeviceUserManager ignores.
			AuthStateChanged(this, null);
		}
		private void AuthStateChanged(object sender, System.EventArgs eventArgs) {
			Debug.Log("AuthStateChanged");
			if (auth.CurrentUser != user) {
				// Only a new non-null user triggers the admission check; a sign-out just clears
				// the cache.
				bool signedIn = user != auth.CurrentUser && auth.CurrentUser != null;
				if (!signedIn && user != null) {
					Debug.Log("Signed out " + user.UserId);
				}
				user = auth.CurrentUser;
				if (signedIn) {
					GetCurrentUser();
				}
			}
		}
		/// <summary>
		/// True only when some provider is "password" and the email is unverified; a Facebook-only
		/// user returns false.
		/// </summary>
		private bool IsUserPasswordAuthedAndNotVerified() {

			Debug.Log(string.Format("user has {0} providers", user.ProviderData.Count()));
			foreach (IUserInfo profile in user.ProviderData) {
     		// Check each provider listed:
				if (profile.ProviderId.Equals("password")) {
					Debug.Log("User is using password as a provider");
					if (!user.IsEmailVerified) {
						Debug.Log("User has not verified their email yet");
						return true;
					} else {
						Debug.Log("User has verified their email");
					}
				}
			}
			return false;
		}	
	}
}

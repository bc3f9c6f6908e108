/*
 * Keeps the signed-in user's id and photo quota count, and builds the player's avatar once GPS is
 * available. The quota check reads its limit from chatSettingsManager, so it needs SetConfig to
 * have run. Avatar creation is deferred to a coroutine that waits for a GPS fix, then builds the
 * scene objects, and only afterwards requests GeoFire subscriptions.
 */
using System.Collections;
using UnityEngine;
using chat.api;
using chat.entity;
using chat.controller;

namespace chat.manager {

	public class DeviceUserManager {

		private ScaleClosestBalloonController scaleClosestBalloonController;
		public DeviceAvatarController deviceAvatarController { get; private set; }

		private string userId;
		public int quotaProgress { get; private set; }

		public DeviceUserManager(string userId) {
			this.userId = userId;
		}
		public void SetQuotaProgress(int quotaProgress) {
			Debug.LogFormat("SetQuotaProgress {0}", quotaProgress);
			this.quotaProgress = quotaProgress;
		}
		/// <summary>
		/// With a limit of 5, a count of 4 allows a post; after IncrementQuotaProgress the count is
		/// 5 and posting is refused.
		/// </summary>
		public bool CanPostPhoto() {
			return quotaProgress < Singleton<ChatManagers>.Instance.chatSettingsManager.phototQuotaLimit;
		}
		public void IncrementQuotaProgress() {
			quotaProgress++;
		}

		public void CreateDeviceUserController(ChatUserLocationContent chatUserLocationContent, ChatUserStatic chatUserStatic) {

			// When the app starts up, GPS may not be ready,
			// so wait for it before creating the controller
			Singleton<RunnableManager>.Instance.Run(CreateDeviceAfterGPSReady(chatUserLocationContent, chatUserStatic));
		}
		private IEnumerator CreateDeviceAfterGPSReady(ChatUserLocationContent chatUserLocationContent, ChatUserStatic chatUserStatic) {

			// Polls once per frame until GetGPS returns a value; nothing below runs before that.
			while (Singleton<ChatManagers>.Instance.gpsManager.GetGPS() == null) {
				yield return null;
			}

			Singleton<ChatManagers>.Instance.uiManager.ShowLocationConsent();
			this.deviceAvatarController = new GameObject(typeof(DeviceAvatarController).Name).AddComponent<DeviceAvatarController>();
			this.deviceAvatarController.Init(chatUserLocationContent, chatUserStatic);

			this.scaleClosestBalloonController = new GameObject(typeof(ScaleClosestBalloonController).Name).AddComponent<ScaleClosestBalloonController>();

			Singleton<ChatManagers>.Instance.uiManager.GetCameraTrackingController().LockToPlayer();

			// Create simulation

			if (ChatBuild.enableSimulation && !ChatBuild.isProduction) {
				chat.TestSimulation.ChatSimulator simulator = new GameObject(typeof(chat.TestSimulation.ChatSimulator).Name).AddComponent<chat.TestSimulation.ChatSimulator>();
				simulator.Init(false, true, false, false, false, false);
			}
			// Requested last, after the avatar, balloon scaler and camera lock are in place.
			Singleton<ChatManagers>.Instance.geofireManager.GetSubscriptions();
		}
		public string GetDeviceID() {
			return userId;
		}
   }
}

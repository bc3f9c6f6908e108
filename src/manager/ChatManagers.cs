/*
 * Holds one instance of each chat subsystem, reachable anywhere through the singleton, and
 * converts between GPS coordinates and Unity world positions using the map held by
 * cameraAndMapManager. Init builds the managers that need no user. The device user manager and
 * GeoFire manager appear only once a Firebase user id is known, through AddDeviceUserManager, and
 * chatSettingsManager appears only through SetConfig. SetConfig must therefore come after a user
 * has been added.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using chat.entity;
using chat.api;
using chat.controller;
using chat.controller.uiPanels;
using chat.utils;
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Extensions;
using Firebase.Unity.Editor;
using com.draconianmarshmallows.geofire;
using Mapbox.Utils;

namespace chat.manager {
	public class ChatManagers : Singleton<ChatManagers> {

		#region Singleton
		protected ChatManagers() {}
		#endregion

		#region Public Properties	

		/// <summary>
		/// Every property has a private setter, so these references change only inside this class.
		/// </summary>
		public GPSManager gpsManager { get; private set; }
		public CameraAndMapManager cameraAndMapManager { get; private set; }
		public PinAndPhotoManager pinAndPhotoManager { get; private set; }
		public AvatarManager avatarManager { get; private set; }
		public GeoFireManager geofireManager { get; private set; }
		public DeviceUserManager deviceUserManager { get; private set; }
		public FacebookAuth facebookAuth { get; private set; }
		public EmailAuth emailAuth { get; private set; }
		public FirebaseAuthManager firebaseAuthManager { get; private set; }
		public CacheManager cacheManager { get; private set; }
		public ChatSettingsManager chatSettingsManager { get; private set; }
		public TopicManager topicManager { get; private set; }
		public CloudStorageManager cloudStorageManager { get; private set; }
		public TransformManager transformManager { get; private set; }
		public FlagManager flagManager { get; private set; }
		public PlayerDresser playerDresser { get; private set; }
		public AdjustPositionManager adjustPositionManager { get; private set; }
		public UIManager uiManager { get; private set; }	
		public InboxManager InboxManager { get; private set; }		


		#endregion

		#region Creation Funcs
		public void Init() {
			cameraAndMapManager = new CameraAndMapManager();
			uiManager = new UIManager();	
			gpsManager = new GPSManager();		
			pinAndPhotoManager = new PinAndPhotoManager();
			avatarManager = new AvatarManager();
			firebaseAuthManager = new FirebaseAuthManager();
			facebookAuth = new FacebookAuth();
			emailAuth = new EmailAuth();
			cacheManager = new CacheManager();
			// Firebase auth starts partway through creation, and its Init can show a panel through
			// uiManager and add the device user. So uiManager must be set before this line, while
			// managers created below it are still null during that call.
			firebaseAuthManager.Init();
			topicManager = new TopicManager();
			cloudStorageManager = new CloudStorageManager();
			transformManager = new TransformManager();
			flagManager = new FlagManager();
			playerDresser = new PlayerDresser();
			adjustPositionManager = new AdjustPositionManager();
			InboxManager = new InboxManager();
		}
		/// <summary>
		/// Only the first call creates the user manager; later calls, even with another id, change
		/// nothing.
		/// </summary>
		public void AddDeviceUserManager(string userId) {
			if (deviceUserManager == null) {
				Debug.LogFormat("AddDeviceUserManager: with uid {0}", userId);
				deviceUserManager = new DeviceUserManager(userId);
				AddGeoFireManager();
			}
		}
		/// <summary>
		/// GeoFireManager is created only when a device user exists, so geofireManager stays null
		/// until AddDeviceUserManager has run.
		/// </summary>
		private void AddGeoFireManager() {
			Debug.Log("AddGeoFireManager");
			if (deviceUserManager == null) {
				Debug.LogError("DeviceUserManager is null!!!");
				return;
			}
			geofireManager = new GeoFireManager();
		}
		/// <summary>
		/// Needs both geofireManager and deviceUserManager, so it must run after
		/// AddDeviceUserManager; the photo quota lookup is keyed by the device user's id.
		/// </summary>
		public void SetConfig(Config config) {
			chatSettingsManager = new ChatSettingsManager(config);
			geofireManager.GetPhotoQuotaCount(deviceUserManager.GetDeviceID());
		}
		#endregion
		#region Api Funcs
		public Vector3 GetWorldPositionV3(GPSPoint gpsPoint) {
			Vector3 v3 = GetWorldPositionV3(new Vector2d(gpsPoint.latitude, gpsPoint.longitude));
			return v3;
		}
		public Vector3 GetWorldPositionV3(Vector2d location) {
			// Squaring tests the magnitude: a latitude or longitude between -1 and 1, such as 0.5
			// (0.25 < 1), counts as invalid, but the error is only logged and the conversion still
			// runs.
			if (location.x * location.x < 1 || location.y * location.y < 1) {
				Debug.LogError("GetWorldPositionV3: location is invalid");
			}
			Vector3 v3 = cameraAndMapManager.map.GeoToWorldPosition(location, true);
			return v3;
		}

		public Vector2d WorldToGeoVector2d(Vector3 position) {
			Vector2d vector2d = cameraAndMapManager.map.WorldToGeoPosition(position);
			return vector2d;
		}

		public GPSPoint WorldToGpsPoint(Vector3 position) {
			Vector2d vector2d = WorldToGeoVector2d(position);
			return new GPSPoint(vector2d.x, vector2d.y);
		}

		public Vector2d WorldToGeoVector2dIgnoreScale(Vector3 position, Vector2d refCenterLatLong) {
			Vector2d vector2d = cameraAndMapManager.map.WorldToGeoPosition(position, refCenterLatLong);
			return vector2d;
		}

		/// <summary>
		/// The height axis is dropped: a world point (3, 0, 7) becomes the 2D vector (3, 7).
		/// </summary>
		public Vector2 GetWorldPositionV2IgnoreScale(Vector2d location, Vector2d refCenterLatLong) {
			Vector3 v3 = cameraAndMapManager.map.GeoToWorldPositionXZ(location, refCenterLatLong);
			return new Vector2(v3.x, v3.z);
		}
		#endregion

	}
}

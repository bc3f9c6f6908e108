/*
 * Moves photo bytes between Firebase Storage and the device, keyed by message id under the photo
 * storage directory. A finished upload hands the message to geofireManager so its location is
 * written. A finished download is saved to disk and reported to pinAndPhotoManager. Both callbacks
 * run on Unity's main thread, and failures are only logged.
 */
using System;
using System.IO;
using chat.api;
using chat.entity;
using chat.utils;
using chat.manager;
using Firebase.Storage;
using UnityEngine;
using UnityEngine.SceneManagement;
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Extensions;
using com.draconianmarshmallows.geofire;

namespace chat.manager {
	public class CloudStorageManager {

		private FirebaseStorage storage;
		private StorageReference storage_ref;

		public CloudStorageManager() {
			storage = FirebaseStorage.DefaultInstance;
			storage_ref = storage.RootReference;
		}

		public void UploadImage(byte[] custom_bytes, String messageId, GeoLocation geoLocation, ChatMessageLocationContent chatMessageContent) {
			Debug.Log("UploadImage");
			storage_ref = storage.RootReference;
			StorageReference photo_ref = storage_ref.Child(ChatConstants.GetPhotoStorageDir() + "/" + messageId);
			photo_ref.PutBytesAsync(custom_bytes).ContinueWithOnMainThread(task => {
				// On failure or cancellation GeoFire is never written, so no location entry points
				// at a photo that did not upload.
				if (task.IsFaulted || task.IsCanceled) {
					Debug.Log(task.Exception.ToString());
				} else {
					Debug.Log("Finished uploading...");
					Singleton<ChatManagers>.Instance.geofireManager.PhotoUploadedSoWriteToGeofire(messageId, geoLocation, chatMessageContent);
				}
			});
		}

		public void DownloadImageFile(String messageId) {
			Debug.Log("DownloadImageFile");
			// Makes sure the local photo subdirectory under persistentDataPath exists before any
			// download result arrives.
			String localSubDir = Path.Combine(Application.persistentDataPath, ChatConstants.GetPhotoStorageDir());
			DirectoryInfo dir = new DirectoryInfo(localSubDir);
			if (!dir.Exists) {
				Debug.LogFormat("Creating subdirectory {0}", localSubDir);
				dir.Create();
			}			

			StorageReference photo_ref = storage_ref.Child(ChatConstants.GetPhotoStorageDir() + "/" + messageId);
			String localPhotoPath = Path.Combine(Application.persistentDataPath, Path.Combine(ChatConstants.GetPhotoStorageDir(), messageId));
			// Downloads are capped at 256 * 1024 = 262144 bytes; a larger stored photo makes the
			// task fail and reach the logging branch.
			photo_ref.GetBytesAsync(256 * 1024).ContinueWithOnMainThread(task => {
				if (task.IsFaulted || task.IsCanceled) {
					Debug.Log(task.Exception.ToString());
				} else {
					Debug.LogFormat("Photo downloaded to {0}", localPhotoPath);

					byte[] fileContents = task.Result;
					PhotoUtils.SavePhotoToDisk(messageId, fileContents);
					Singleton<ChatManagers>.Instance.pinAndPhotoManager.OnPhotoDownloaded(messageId);
				}
			});
		}

	}
}

/*
 * Stores and reads photo files in a subdirectory of Unity's persistent data path, keyed by a file
 * name that callers supply as the message id when saving. Saving creates the subdirectory on first
 * use. Loading decodes the bytes into a Texture2D, or returns null when the file is absent, and
 * the existence check lets callers test before loading.
 */
using System.IO;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Firebase;
using Firebase.Database;
using Firebase.Storage;
using Newtonsoft.Json;

using UnityEngine.SceneManagement;
using Firebase.Auth;

using Mapbox.Utils;
using chat.entity;

namespace chat.utils
{
    public static class PhotoUtils
    {
        public static bool DoesPhotoExistLocally(string photoName)
        {
            Debug.Log("DoesPhotoExistLocally");
            var filePath = Path.Combine(Application.persistentDataPath, 
                                        Path.Combine(ChatConstants.GetPhotoStorageDir(), photoName));
            return File.Exists(filePath);          
        }

        public static Texture2D LoadPhotoFromDisk(string photoName)
        {
            Texture2D photoAsTexture = null;
            byte[] photoAsFileData;
            var path = Path.Combine(Application.persistentDataPath, Path.Combine(ChatConstants.GetPhotoStorageDir(), photoName));
            if (File.Exists(path))
            {
                photoAsFileData = File.ReadAllBytes(path);
                // The 2×2 size is a placeholder; LoadImage replaces it with the decoded image's
                // dimensions.
                photoAsTexture = new Texture2D(2, 2);
                photoAsTexture.LoadImage(photoAsFileData);
            }
            else
            {
                Debug.LogFormat("Photo at {0} does not exist", path);
            }
            return photoAsTexture;
        }

        public static void SavePhotoToDisk(string messageId, byte[] photo)
        {
            var path = Path.Combine(Application.persistentDataPath, ChatConstants.GetPhotoStorageDir());
            DirectoryInfo directoryInfo = new DirectoryInfo(path);

            // The directory must exist first because WriteAllBytes does not create missing
            // folders.
            if (!directoryInfo.Exists)
            {
                Debug.LogFormat("Creating subdirectory {0}", path);
                directoryInfo.Create();
            }                        

            var finalPath = Path.Combine(Application.persistentDataPath, Path.Combine(ChatConstants.GetPhotoStorageDir(), messageId));
            // Overwrites any existing file with the same message id.
            File.WriteAllBytes(finalPath, photo);
        }
    }
}

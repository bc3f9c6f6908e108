using chat.manager;
using chat.utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace chat.controller.uiPanels
{
    /// <summary>
    /// A photo the user took, with a caption, posted at the user's location while today's photo
    /// quota allows.
    /// </summary>
    public class PostPhotoController : Panel
    {
        /// <summary>
        /// A larger photo is shrunk to this longest side before encoding, so that even a phone
        /// camera's photo stays under the 256 KB that CloudStorageManager downloads.
        /// </summary>
        private const int maxPhotoSide = 640;

        [SerializeField] private Image photoImage;
        [SerializeField] private TMP_InputField captionField;
        [SerializeField] private TextMeshProUGUI quotaText;

        private Texture2D photo;

        public void ShowPostPhotoPanel(Texture2D photo)
        {
            this.photo = photo;
            photoImage.sprite = Sprite.Create(photo, new Rect(0, 0, photo.width, photo.height), new Vector2(0.5f, 0.5f));
            captionField.text = string.Empty;
            ChatManagers chatManagers = ChatManagers.Instance;
            quotaText.text = string.Format("{0} of {1} photos posted today", chatManagers.deviceUserManager.quotaProgress,
                chatManagers.chatSettingsManager.phototQuotaLimit);
        }

        public void PostPhoto()
        {
            ChatManagers chatManagers = ChatManagers.Instance;
            if (!chatManagers.deviceUserManager.CanPostPhoto())
            {
                quotaText.text = "You have posted all of today's photos.";
                return;
            }
            Texture2D photoToPost = photo;
            float scale = (float)maxPhotoSide / Mathf.Max(photo.width, photo.height);
            if (scale < 1f)
            {
                photoToPost = photo.ResampleAndCrop(Mathf.RoundToInt(photo.width * scale), Mathf.RoundToInt(photo.height * scale));
            }
            byte[] photoBytes = photoToPost.EncodeToJPG(chatManagers.chatSettingsManager.photoCompressionValue);
            chatManagers.geofireManager.DeviceWriteNewPhoto(captionField.text, chatManagers.deviceUserManager.GetDeviceID(),
                chatManagers.gpsManager.GetGPS(), photoBytes);
            chatManagers.uiManager.GoBack();
        }

        public void GoBack()
        {
            ChatManagers.Instance.uiManager.GoBack();
        }
    }
}

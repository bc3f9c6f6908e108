using chat.manager;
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
            byte[] photoBytes = photo.EncodeToJPG(chatManagers.chatSettingsManager.photoCompressionValue);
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

/*
 * Controls one user's avatar on the map. Init adds the name and speech-balloon texts as children
 * and attaches a TransformConvertorController that places the avatar from a GPS location and a
 * rank. Hide releases the avatar's cell and deactivates it, and Show places it again from its
 * stored location. The latest message is always kept, but the balloon appears only while the
 * avatar manager's displayMessages is on.
 */
using chat.entity;
using chat.manager;
using chat.utils;
using TMPro;
using UnityEngine;

namespace chat.controller
{
    /// <summary>
    /// A user on the map: the skin, the display name above it and a speech balloon with the user's
    /// latest message.
    /// </summary>
    public class AvatarController : MonoBehaviour
    {
        public TransformConvertorController transformConvertorController { get; private set; }

        private TextMeshPro displayNameText;
        private TextMeshPro speechBalloonText;
        private MessageBundle lastMessageBundle;

        public void Init(string userId, GPSPoint location, int rank)
        {
            displayNameText = CreateText("displayName");
            speechBalloonText = CreateText("speechBalloon");
            // The balloon starts hidden until a message is shown.
            speechBalloonText.gameObject.SetActive(false);
            transformConvertorController = TransformConvertorController.AddComponent(gameObject, location, userId, rank);
        }

        private TextMeshPro CreateText(string name)
        {
            TextMeshPro text = new GameObject(name).AddComponent<TextMeshPro>();
            // Passing false keeps the child's local position, so the text sits relative to the
            // avatar rather than keeping its world position.
            text.transform.SetParent(transform, false);
            return text;
        }

        public void UpdatePosition(GPSPoint location)
        {
            transformConvertorController.SetLocation(location);
        }

        public void Hide()
        {
            // The cell is released before the avatar is deactivated; Show later sets the location
            // again through UpdatePosition.
            transformConvertorController.ReleaseCell();
            gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);
            UpdatePosition(transformConvertorController.GetLocation());
        }

        public void ShowDisplayName(string displayName)
        {
            displayNameText.text = displayName;
        }

        public void ShowSpeechBalloon(MessageBundle messageBundle)
        {
            // The bundle is stored even while messages are hidden, so ResumeSpeechBalloon can show
            // it once they are turned back on.
            lastMessageBundle = messageBundle;
            if (ChatManagers.Instance.avatarManager.displayMessages)
            {
                ResumeSpeechBalloon();
            }
        }

        public void HideSpeechBalloon()
        {
            speechBalloonText.gameObject.SetActive(false);
        }

        public void ResumeSpeechBalloon()
        {
            if (lastMessageBundle != null)
            {
                // The body is censored each time the balloon is shown, not when it is stored.
                speechBalloonText.text = Censor.CensorText(lastMessageBundle.chatMessageLocationContent.body);
                speechBalloonText.gameObject.SetActive(true);
            }
        }

        public void DestroyRightNow()
        {
            // As in Hide, the cell is released first; Destroy removes the object at the end of the
            // frame.
            transformConvertorController.ReleaseCell();
            Destroy(gameObject);
        }
    }
}

/*
 * Shows a given list of photo messages in a MessageOSA list and forwards per-message updates
 * (downloaded photos, display names, comments, votes) to that list. SetPhotoMessages stores the
 * list, and OnShow starts a coroutine that waits frame by frame until the list reports it is
 * initialized before handing it the stored messages. Each forwarding method drops its update while
 * the list is not initialized, so this controller does not deliver anything that arrives before
 * then, and nothing is queued for later.
 */
using System.Collections;
using System.Collections.Generic;
using chat.entity;
using chat.manager;
using UnityEngine;

namespace chat.controller.uiPanels
{
    /// <summary>
    /// The photos of the open thread. What arrives for them (photos, names, votes, comments) is
    /// handed on to the list as in the message thread.
    /// </summary>
    public class PhotoThreadController : Panel
    {
        [SerializeField] private MessageOSA messageOSA;

        /// <summary>
        /// Starts empty, so showing the panel before SetPhotoMessages has been called fills the
        /// list with nothing.
        /// </summary>
        private List<MessageBundle> photoMessages = new List<MessageBundle>();

        /// <summary>
        /// Called before the panel is shown; the list fills once it is (OnShow).
        /// </summary>
        public void SetPhotoMessages(List<MessageBundle> photoMessages)
        {
            // The caller's list is kept by reference, not copied, so changes the caller makes
            // before OnShow runs are what the list receives.
            this.photoMessages = photoMessages;
        }

        public override void OnShow()
        {
            StartCoroutine(SetPhotoMessagesTimed());
        }

        private IEnumerator SetPhotoMessagesTimed()
        {
            // Checks once per frame, so SetItems is called only after the list reports it is
            // initialized.
            while (!messageOSA.IsInitialized)
            {
                yield return null;
            }
            messageOSA.SetItems(photoMessages);
        }

        public void OnPhotoDownloaded(string messageId)
        {
            if (messageOSA.IsInitialized)
            {
                messageOSA.OnPhotoDownloaded(messageId);
            }
        }

        public void OnGotDisplayName(string userId, string displayName, Color color)
        {
            if (messageOSA.IsInitialized)
            {
                messageOSA.OnGotDisplayName(userId, displayName, color);
            }
        }

        public void SetComments(string messageId, List<CommentBundle> commentBundles)
        {
            if (messageOSA.IsInitialized)
            {
                messageOSA.SetComments(messageId, commentBundles);
            }
        }

        public void AddComment(string messageId, CommentBundle commentBundle)
        {
            if (messageOSA.IsInitialized)
            {
                messageOSA.AddComment(messageId, commentBundle);
            }
        }

        public void SetVotes(string messageId, Dictionary<string, int> voteMap, int userVote)
        {
            if (messageOSA.IsInitialized)
            {
                messageOSA.SetVotes(messageId, voteMap, userVote);
            }
        }

        public void GoBack()
        {
            ChatManagers.Instance.uiManager.GoBack();
        }
    }
}

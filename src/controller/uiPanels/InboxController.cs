/*
 * Hosts the inbox list view. SetThreadMessages sorts bundles by unread comment count and hands
 * them to the list once the list reports it is initialized. Display names, comments, votes and
 * photo downloads are passed on only if the list is already initialized; until then they are
 * dropped rather than queued.
 */
using chat.entity;
using chat.manager;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace chat.controller.uiPanels
{
    public class InboxController : Panel
    {
        [SerializeField] private MessageOSA messageOSA;

        public void SetThreadMessages(List<MessageBundle> messageBundles)
        {
            // Sorts the caller's list in place, so the caller also sees the new order.
            messageBundles.Sort(new SortByUnreadCommentCount());
            StartCoroutine(SetThreadMessagesTimed(messageBundles));
        } 
        /// <summary>
        /// Polls once per frame until the list view is initialized, so messages passed in early are
        /// held and applied later, unlike the updates below.
        /// </summary>
        private IEnumerator SetThreadMessagesTimed(List<MessageBundle> messageBundles)
        {
            while (!messageOSA.IsInitialized)
            {
                yield return null;
            }
            messageOSA.SetItems(messageBundles);
        }
        public void GoBack()
        {
            ChatManagers.Instance.uiManager.GoBack();
        }
        public void OnPhotoDownloaded(string messageId)
        {
            if (messageOSA.IsInitialized)
            {
                messageOSA.OnPhotoDownloaded(messageId);
            }
        }
        /// <summary>
        /// Refreshes votes only for the rows on screen when the panel is shown; nothing happens if
        /// the list is not yet initialized.
        /// </summary>
        public override void OnShow()
        {
            if (messageOSA.IsInitialized)
            {
                messageOSA.RefreshVotesForVisibleViews();
            }
        }

        // comments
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
    }
}

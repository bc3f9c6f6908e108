/*
 * Adds each incoming message to the geohash tree once, at geohash precision 8. It then passes the
 * message to the avatar manager and, when the message falls inside the open thread's node and the
 * current topic filter, to the open message thread. Photo messages follow the same path and also
 * start a download when their image is not stored locally. Updates for messages (photos, display
 * names, votes, comments) go to the message thread, inbox and photo thread controllers, which are
 * fetched from the UI manager on every call. Subscription status goes to every MessageOSA in the
 * scene.
 */
using System.Collections.Generic;
using chat.controller;
using chat.controller.uiPanels;
using chat.entity;
using chat.utils;
using com.draconianmarshmallows.geofire;
using com.draconianmarshmallows.geofire.core;
using UnityEngine;

namespace chat.manager
{
    /// <summary>
    /// Puts the messages and photos around the user into the pin tree, and hands what arrives for
    /// them (photos, names, votes, comments) on to the thread, photo thread and inbox panels.
    /// </summary>
    public class PinAndPhotoManager
    {
        /// <summary>
        /// This precision is passed to GeoHash, and the thread's messageNodeIndex is matched as a
        /// prefix of the resulting string.
        /// </summary>
        private const int messageGeohashPrecision = 8;

        public GeohashTree geohashTree { get; private set; }
        /// <summary>
        /// Gains one entry per distinct user id and is never cleared here.
        /// </summary>
        private Dictionary<string, Color> displayNameColors = new Dictionary<string, Color>();

        public PinAndPhotoManager()
        {
            geohashTree = GeohashTree.BuildDefaultGeoHashLayeredTree();
        }

        public void RefreshMessages(string topic, MessageBundle messageBundle, long age)
        {
            // A message already in the tree is ignored entirely, so a repeated refresh neither
            // adds a second pin nor refreshes the speech balloon or the thread.
            if (geohashTree.ContainsMessage(messageBundle.messageId))
            {
                return;
            }
            GeoLocation location = messageBundle.location;
            string geohash = new GeoHash(location.latitude, location.longitude, messageGeohashPrecision).getGeoHashString();
            geohashTree.AddMessage(geohash, new GPSPoint(location.latitude, location.longitude), topic, messageBundle);

            ChatManagers.Instance.avatarManager.RefreshSpeechBalloon(messageBundle);

            UIManager uiManager = ChatManagers.Instance.uiManager;
            MessageThreadController messageThreadController = uiManager.GetUIController<MessageThreadController>();
            string filter = ChatManagers.Instance.topicManager.GetCurrentTopicFilter();
            // The message joins the open thread only when four things hold: the thread panel is
            // displayed, the thread has a node index, the message's geohash begins with that
            // index, and the filter is NO_FILTER or equals this message's topic. For example,
            // index "u4pru" matches geohash "u4pruydq" but not "u4prvabc".
            if (uiManager.IsMessageThreadDisplayed() && messageThreadController.messageNodeIndex != null
                && geohash.StartsWith(messageThreadController.messageNodeIndex)
                && (filter.Equals(TopicManager.NO_FILTER) || filter.Equals(topic)))
            {
                messageThreadController.AddMessage(messageBundle);
            }
        }

        public void RefreshPhotos(string topic, MessageBundle messageBundle, long age)
        {
            // RefreshMessages returns early for a message it already knows, but the check below
            // still runs, so a photo missing locally is requested again on every refresh.
            RefreshMessages(topic, messageBundle, age);
            if (!PhotoUtils.DoesPhotoExistLocally(messageBundle.messageId))
            {
                ChatManagers.Instance.cloudStorageManager.DownloadImageFile(messageBundle.messageId);
            }
        }

        public void OnPhotoDownloaded(string messageId)
        {
            // Each of the three controllers gets the update; the photo thread drops it while its
            // list is not initialized.
            GetThread().OnPhotoDownloaded(messageId);
            GetInbox().OnPhotoDownloaded(messageId);
            GetPhotoThread().OnPhotoDownloaded(messageId);
        }

        public void RefreshDisplayName(string userId, string displayName)
        {
            // The colour is fetched once before the three calls, so every panel gets the same
            // colour for this user.
            Color color = GetDisplayNameColor(userId);
            GetThread().OnGotDisplayName(userId, displayName, color);
            GetInbox().OnGotDisplayName(userId, displayName, color);
            GetPhotoThread().OnGotDisplayName(userId, displayName, color);
        }

        /// <summary>
        /// The colour a user's name is shown in, picked once for the user.
        /// </summary>
        public Color GetDisplayNameColor(string userId)
        {
            if (!displayNameColors.ContainsKey(userId))
            {
                displayNameColors[userId] = ChatUtils.RandomColor();
            }
            return displayNameColors[userId];
        }

        public void OnVotesDownloaded(string messageId, Dictionary<string, int> voteCounts, int myVote)
        {
            GetThread().SetVotes(messageId, voteCounts, myVote);
            GetInbox().SetVotes(messageId, voteCounts, myVote);
            GetPhotoThread().SetVotes(messageId, voteCounts, myVote);
        }

        public void OnCommentsDownloaded(string messageId, List<CommentBundle> commentBundles)
        {
            GetThread().SetComments(messageId, commentBundles);
            GetInbox().SetComments(messageId, commentBundles);
            GetPhotoThread().SetComments(messageId, commentBundles);
        }

        public void AddComment(string messageId, CommentBundle commentBundle)
        {
            GetThread().AddComment(messageId, commentBundle);
            GetInbox().AddComment(messageId, commentBundle);
            GetPhotoThread().AddComment(messageId, commentBundle);
        }

        public void OnGotMessageSubscriptionStatus(string messageId, bool isSubscribed)
        {
            // Passing true makes FindObjectsOfType return inactive objects too, so hidden lists
            // also get the status; the scene is searched on every call.
            foreach (MessageOSA messageOSA in Object.FindObjectsOfType<MessageOSA>(true))
            {
                messageOSA.SetSubscriptionStatus(messageId, isSubscribed);
            }
        }

        /// <summary>
        /// Looked up through the UI manager on each call rather than cached.
        /// </summary>
        private MessageThreadController GetThread()
        {
            return ChatManagers.Instance.uiManager.GetUIController<MessageThreadController>();
        }

        private PhotoThreadController GetPhotoThread()
        {
            return ChatManagers.Instance.uiManager.GetUIController<PhotoThreadController>();
        }

        private InboxController GetInbox()
        {
            return ChatManagers.Instance.uiManager.GetUIController<InboxController>();
        }
    }
}

/*
 * Keeps the followed messages' inbox entries and builds the inbox list from them. UpdateInbox
 * replaces the entries and totals the unread counts of active entries for the map's badge.
 * OpenInbox clears the list, shows an empty inbox, and asks the geofire manager for each active
 * message. Each bundle then handed to OnGotMessageBundle (directly, or through the photo variant)
 * replaces any earlier bundle with the same id, and the inbox is redrawn only while its panel is
 * active.
 */
using System.Collections.Generic;
using chat.controller.uiPanels;
using chat.entity;
using chat.utils;

namespace chat.manager
{
    /// <summary>
    /// The messages this user follows (their inbox entries): the unread count on the map's inbox
    /// button, and the inbox panel's list.
    /// </summary>
    public class InboxManager
    {
        private Dictionary<string, InboxEntry> inboxEntries = new Dictionary<string, InboxEntry>();
        private List<MessageBundle> inboxBundles = new List<MessageBundle>();

        public void UpdateInbox(Dictionary<string, InboxEntry> subscribedMessages)
        {
            // Keeps the caller's dictionary itself, not a copy, and Unsubuscribe later removes
            // entries from that same dictionary.
            inboxEntries = subscribedMessages;
            int unreadCount = 0;
            foreach (InboxEntry inboxEntry in inboxEntries.Values)
            {
                // Inactive entries count toward neither the badge nor the list. For example,
                // active entries with 2 and 3 unread plus an inactive one with 4 give a badge of
                // 5.
                if (inboxEntry.IsMessageActive())
                {
                    unreadCount += inboxEntry.GetUnreadCount();
                }
            }
            ChatManagers.Instance.uiManager.SetUnreadCount(unreadCount);
        }

        /// <summary>
        /// Shows the inbox at once; the followed messages fill it as they arrive.
        /// </summary>
        public void OpenInbox()
        {
            inboxBundles.Clear();
            // A new empty list is shown, so the view starts blank and is never handed inboxBundles
            // itself.
            ChatManagers.Instance.uiManager.ShowInbox(new List<MessageBundle>());
            foreach (KeyValuePair<string, InboxEntry> entry in inboxEntries)
            {
                if (entry.Value.IsMessageActive())
                {
                    ChatManagers.Instance.geofireManager.GetMessageBundle(entry.Key);
                }
            }
        }

        public void OnGotMessageBundle(string messageId, MessageBundle messageBundle)
        {
            InboxEntry inboxEntry;
            // A bundle for a message that is no longer in the entries, such as one unsubscribed in
            // the meantime, is dropped.
            if (!inboxEntries.TryGetValue(messageId, out inboxEntry))
            {
                return;
            }
            messageBundle.unreadCommentCount = inboxEntry.GetUnreadCount();
            // Removing before adding keeps a single bundle per message when the same message
            // arrives twice.
            inboxBundles.RemoveAll(bundle => bundle.messageId.Equals(messageId));
            inboxBundles.Add(messageBundle);
            if (ChatManagers.Instance.uiManager.GetUIController<InboxController>().gameObject.activeSelf)
            {
                // The view is given a copy, not inboxBundles itself.
                ChatManagers.Instance.uiManager.ShowInbox(new List<MessageBundle>(inboxBundles));
            }
        }

        public void OnGotMessageBundleForPhoto(string messageId, MessageBundle messageBundle)
        {
            // The photo mark and any download happen even when OnGotMessageBundle then drops the
            // bundle as no longer followed.
            ChatManagers.Instance.cacheManager.chatCache.MarkMessageAsPhoto(messageId);
            if (!PhotoUtils.DoesPhotoExistLocally(messageId))
            {
                ChatManagers.Instance.cloudStorageManager.DownloadImageFile(messageId);
            }
            OnGotMessageBundle(messageId, messageBundle);
        }

        public void Unsubuscribe(string messageId)
        {
            inboxEntries.Remove(messageId);
            inboxBundles.RemoveAll(bundle => bundle.messageId.Equals(messageId));
        }
    }
}

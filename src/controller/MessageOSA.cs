/*
 * Holds a list of message bundles and, keyed by message or user id, the data fetched for them:
 * display names and colours, vote maps, the device user's own vote, comments and follow state.
 * Adding items fires requests through the geofire manager, and the answers come back through the
 * public setters, each of which redraws every view. RefreshViews grows a pool of text and photo
 * objects by index and deactivates the surplus. Only one message's comments are open at a time;
 * opening one subscribes to its live topic, which is dropped when another opens or the component
 * is disabled.
 */
using System.Collections.Generic;
using System.Linq;
using chat.entity;
using chat.manager;
using chat.utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace chat.controller
{
    /// <summary>
    /// The list of messages in the thread, photo and inbox panels. Each item shows its author (in
    /// the colour picked for the name), the censored body with its topic highlighted, its age,
    /// votes, comments (oldest first) and photo; the user votes, follows a message, opens its
    /// comments and writes one.
    /// </summary>
    public class MessageOSA : MonoBehaviour
    {
        [SerializeField] private TMP_InputField commentInputField;

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// The int index taken by Upvote, Downvote, ToggleSubscription, OpenComments and ZoomPhoto
        /// is a position in this list, matching the view at that position in itemViews and
        /// itemPhotos.
        /// </summary>
        private List<MessageBundle> items = new List<MessageBundle>();
        /// <summary>
        /// Pooled views grown by RefreshViews and never destroyed; those past items.Count are only
        /// deactivated.
        /// </summary>
        private List<TextMeshProUGUI> itemViews = new List<TextMeshProUGUI>();
        /// <summary>
        /// Parallel to itemViews; each Image is a child of the text view at the same index.
        /// </summary>
        private List<Image> itemPhotos = new List<Image>();
        private Dictionary<string, string> displayNames = new Dictionary<string, string>();
        private Dictionary<string, Color> displayNameColors = new Dictionary<string, Color>();
        /// <summary>
        /// Per message, the vote of each user id; when present, FormatItem counts from it instead
        /// of the bundle's stored total.
        /// </summary>
        private Dictionary<string, Dictionary<string, int>> voteMaps = new Dictionary<string, Dictionary<string, int>>();
        /// <summary>
        /// The device user's own vote per message; a missing key means NOVOTE.
        /// </summary>
        private Dictionary<string, int> userVotes = new Dictionary<string, int>();
        private Dictionary<string, List<CommentBundle>> comments = new Dictionary<string, List<CommentBundle>>();
        private HashSet<string> subscribedMessages = new HashSet<string>();
        /// <summary>
        /// The message whose comments are shown and whose live topic is subscribed; null when none.
        /// </summary>
        private string openMessageId;

        private void Awake()
        {
            // Pressing submit in the comment field writes the comment.
            commentInputField.onSubmit.AddListener(WriteComment);
        }

        private void Start()
        {
            IsInitialized = true;
        }

        private void OnDisable()
        {
            // The null check makes sure the live topic is dropped only when one is held, and
            // clearing the id keeps a later disable from unsubscribing twice.
            if (openMessageId != null)
            {
                ChatManagers.Instance.geofireManager.UnsubscribeFromTopicMessage();
                openMessageId = null;
            }
        }

        public void SetItems(List<MessageBundle> messageBundles)
        {
            // The list is copied, so AddItemAt inserts don't touch the caller's list; data cached
            // for earlier items stays in the dictionaries.
            items = new List<MessageBundle>(messageBundles);
            foreach (MessageBundle messageBundle in items)
            {
                // Each item only fires its requests here; the results arrive later through the
                // setters below.
                FetchItemData(messageBundle);
            }
            RefreshViews();
        }

        public void AddItemAt(int index, MessageBundle messageBundle)
        {
            // index must lie in 0..items.Count, or Insert throws.
            items.Insert(index, messageBundle);
            FetchItemData(messageBundle);
            RefreshViews();
        }

        private void FetchItemData(MessageBundle messageBundle)
        {
            GeoFireManager geofireManager = ChatManagers.Instance.geofireManager;
            RequestDisplayName(messageBundle.chatMessageLocationContent.userId);
            geofireManager.GetVoteCount(messageBundle.messageId);
            geofireManager.GetComments(messageBundle.messageId);
            geofireManager.GetMessageSubscriptionStatus(messageBundle.messageId);
        }

        private void RequestDisplayName(string userId)
        {
            ChatCache chatCache = ChatManagers.Instance.cacheManager.chatCache;
            // A cached name fills both dictionaries at once; otherwise a query goes out and
            // OnGotDisplayName fills them later, with "..." shown until then.
            if (chatCache.ContainsDisplayName(userId))
            {
                displayNames[userId] = chatCache.GetDisplayName(userId);
                displayNameColors[userId] = ChatManagers.Instance.pinAndPhotoManager.GetDisplayNameColor(userId);
            }
            else
            {
                ChatManagers.Instance.geofireManager.GetUserStaticDataQuery(userId);
            }
        }

        public void OnPhotoDownloaded(string messageId)
        {
            // messageId is not used: every view is redrawn, which reloads each cached photo from
            // disk.
            RefreshViews();
        }

        public void RefreshVotesForVisibleViews()
        {
            // Only re-requests the count for every item in the list; the numbers come back through
            // SetVotes.
            foreach (MessageBundle messageBundle in items)
            {
                ChatManagers.Instance.geofireManager.GetVoteCount(messageBundle.messageId);
            }
        }

        public void OnGotDisplayName(string userId, string displayName, Color color)
        {
            displayNames[userId] = displayName;
            displayNameColors[userId] = color;
            RefreshViews();
        }

        public void SetComments(string messageId, List<CommentBundle> commentBundles)
        {
            // Replaces the message's list; AddComment then skips repeated ids within
            // commentBundles, asks for each author's name and redraws once per comment.
            comments[messageId] = new List<CommentBundle>();
            foreach (CommentBundle commentBundle in commentBundles)
            {
                AddComment(messageId, commentBundle);
            }
            RefreshViews();
        }

        public void AddComment(string messageId, CommentBundle commentBundle)
        {
            if (!comments.ContainsKey(messageId))
            {
                comments[messageId] = new List<CommentBundle>();
            }
            // A comment whose commentId is already held is ignored, so the same comment arriving
            // from more than one call is shown once.
            if (comments[messageId].Exists(comment => comment.commentId.Equals(commentBundle.commentId)))
            {
                return;
            }
            comments[messageId].Add(commentBundle);
            RequestDisplayName(commentBundle.chatComment.userId);
            RefreshViews();
        }

        public void SetVotes(string messageId, Dictionary<string, int> voteMap, int userVote)
        {
            // Replaces the cached vote map and own vote, overriding any optimistic values left by
            // Vote.
            voteMaps[messageId] = voteMap;
            userVotes[messageId] = userVote;
            RefreshViews();
        }

        public void SetSubscriptionStatus(string messageId, bool isSubscribed)
        {
            if (isSubscribed)
            {
                subscribedMessages.Add(messageId);
            }
            else
            {
                subscribedMessages.Remove(messageId);
            }
            RefreshViews();
        }

        public void Upvote(int index)
        {
            Vote(index, 1);
        }

        public void Downvote(int index)
        {
            Vote(index, -1);
        }

        /// <summary>
        /// Voting the same way again takes the vote back.
        /// </summary>
        private void Vote(int index, int vote)
        {
            // From -1, an upvote gives newVote 1 and sends a change of 2; from 1, a second upvote
            // gives NOVOTE and sends NOVOTE - 1.
            string messageId = items[index].messageId;
            string userId = ChatManagers.Instance.deviceUserManager.GetDeviceID();
            int oldVote = userVotes.ContainsKey(messageId) ? userVotes[messageId] : ChatConstants.NOVOTE;
            int newVote = oldVote == vote ? ChatConstants.NOVOTE : vote;
            ChatManagers.Instance.geofireManager.CastVote(messageId, userId, newVote, newVote - oldVote);
            // The local map and own vote change at once, before any server reply, so the count
            // shown moves immediately.
            if (!voteMaps.ContainsKey(messageId))
            {
                voteMaps[messageId] = new Dictionary<string, int>();
            }
            voteMaps[messageId][userId] = newVote;
            userVotes[messageId] = newVote;
            RefreshViews();
        }

        public void ToggleSubscription(int index)
        {
            MessageBundle messageBundle = items[index];
            // Only asks the server; subscribedMessages changes when SetSubscriptionStatus reports
            // the outcome.
            if (subscribedMessages.Contains(messageBundle.messageId))
            {
                ChatManagers.Instance.geofireManager.UnSubscribeFromMessageForPN(messageBundle.messageId);
            }
            else
            {
                ChatManagers.Instance.geofireManager.SubscribeToMessageForPN(messageBundle.messageId, messageBundle.chatMessageLocationContent.created);
            }
        }

        /// <summary>
        /// Shows the item's comments and follows its new comments and votes live.
        /// </summary>
        public void OpenComments(int index)
        {
            MessageBundle messageBundle = items[index];
            GeoFireManager geofireManager = ChatManagers.Instance.geofireManager;
            // Only one live topic at a time: the previous message's is dropped before the new
            // subscription.
            if (openMessageId != null)
            {
                geofireManager.UnsubscribeFromTopicMessage();
            }
            openMessageId = messageBundle.messageId;
            geofireManager.SubscribeToTopicMessage(openMessageId);
            // The unread count is cleared locally and on the server only when there was any.
            if (messageBundle.unreadCommentCount > 0)
            {
                messageBundle.unreadCommentCount = 0;
                geofireManager.UserViewedUnreadComments(openMessageId);
            }
            RefreshViews();
        }

        public void ZoomPhoto(int index)
        {
            // Reads the photo file; when nothing loads, no panel opens.
            Texture2D photo = PhotoUtils.LoadPhotoFromDisk(items[index].messageId);
            if (photo != null)
            {
                ChatManagers.Instance.uiManager.ShowZoomPhotoPanel(photo);
            }
        }

        private void WriteComment(string text)
        {
            // Needs an open message; text that fails IsMessageBodyValid is left in the field.
            if (openMessageId == null || !ChatUtils.IsMessageBodyValid(text))
            {
                return;
            }
            commentInputField.text = string.Empty;
            string userId = ChatManagers.Instance.deviceUserManager.GetDeviceID();
            GPSPoint location = ChatManagers.Instance.gpsManager.GetGPS();
            // The returned bundle is added at once, so the comment shows without waiting for the
            // server.
            CommentBundle commentBundle = ChatManagers.Instance.geofireManager.WriteNewComment(openMessageId, text, userId, location);
            AddComment(openMessageId, commentBundle);
        }

        private void RefreshViews()
        {
            for (int i = 0; i < items.Count; i++)
            {
                // When i reaches the pool size, a text view and its child photo are created
                // together, keeping both lists aligned with items.
                if (i == itemViews.Count)
                {
                    TextMeshProUGUI view = new GameObject("item" + i).AddComponent<TextMeshProUGUI>();
                    view.transform.SetParent(transform, false);
                    Image photoImage = new GameObject("photo").AddComponent<Image>();
                    photoImage.transform.SetParent(view.transform, false);
                    itemViews.Add(view);
                    itemPhotos.Add(photoImage);
                }
                itemViews[i].gameObject.SetActive(true);
                itemViews[i].text = FormatItem(items[i]);
                // Only messages the cache marks as having a photo are read from disk, and a new
                // sprite is built on every refresh.
                Texture2D photo = ChatManagers.Instance.cacheManager.chatCache.IsPhoto(items[i].messageId) ? PhotoUtils.LoadPhotoFromDisk(items[i].messageId) : null;
                Image image = itemPhotos[i];
                image.sprite = photo == null ? null : Sprite.Create(photo, new Rect(0, 0, photo.width, photo.height), new Vector2(0.5f, 0.5f));
                // The Image is disabled when there is no photo, so an empty Image isn't drawn.
                image.enabled = photo != null;
            }
            // Views past the current item count are hidden but kept for reuse.
            for (int i = items.Count; i < itemViews.Count; i++)
            {
                itemViews[i].gameObject.SetActive(false);
            }
        }

        private string FormatItem(MessageBundle messageBundle)
        {
            string messageId = messageBundle.messageId;
            var content = messageBundle.chatMessageLocationContent;
            // Votes come from the live map when one is held, else from the total stored in the
            // message.
            int votes = voteMaps.ContainsKey(messageId) ? ChatUtils.CountVotes(voteMaps[messageId]) : (int)content.votes;
            int userVote = userVotes.ContainsKey(messageId) ? userVotes[messageId] : ChatConstants.NOVOTE;
            List<CommentBundle> messageComments = comments.ContainsKey(messageId) ? comments[messageId] : new List<CommentBundle>();

            var text = new System.Text.StringBuilder();
            text.AppendFormat("{0}: {1}\n", GetDisplayName(content.userId), Censor.CensorText(ChatUtils.AddTopicHighlightToMessage(content.body)));
            // A user vote of 1 adds " (you +1)" and -1 adds " (you -1)"; NOVOTE adds nothing.
            text.AppendFormat("{0} | {1} votes{2} | {3} comments", TimeUtils.TimestampToFormattedString(content.created), votes,
                userVote == ChatConstants.NOVOTE ? string.Empty : string.Format(" (you {0:+0;-0})", userVote), messageComments.Count);
            if (messageBundle.unreadCommentCount > 0)
            {
                text.AppendFormat(" ({0} unread)", messageBundle.unreadCommentCount);
            }
            if (subscribedMessages.Contains(messageId))
            {
                text.Append(" | following");
            }
            // Comments are listed only under the open message, oldest first by creation time.
            if (messageId.Equals(openMessageId))
            {
                foreach (CommentBundle commentBundle in messageComments.OrderBy(comment => comment.chatComment.created))
                {
                    text.AppendFormat("\n  {0}: {1}", GetDisplayName(commentBundle.chatComment.userId), Censor.CensorText(commentBundle.chatComment.body));
                }
            }
            return text.ToString();
        }

        private string GetDisplayName(string userId)
        {
            // A name not yet fetched shows "..."; a known one is wrapped in a TextMeshPro colour
            // tag with the RGBA hex, so pure red gives <color=#FF0000FF>.
            return displayNames.ContainsKey(userId)
                ? string.Format("<color=#{0}>{1}</color>", ColorUtility.ToHtmlStringRGBA(displayNameColors[userId]), displayNames[userId]) : "...";
        }
    }
}

/*
 * Drives the message thread view for one map node. SetThreadMessages waits for the list view to
 * initialize, keeps only bundles that match the current topic filter, stores the node center and
 * index, and then re-applies the last chosen sort. The newest sort orders the stored list in
 * place. The popular sort works on copies whose vote counts include the device user's locally
 * cached votes. Focus on the input field shows or hides the hashtag preview, and submitting writes
 * a new message at the stored node center.
 */
using chat.entity;
using chat.manager;
using chat.utils;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace chat.controller.uiPanels
{
    public class MessageThreadController : Panel
    {
        [SerializeField] private TMP_InputField inputTextField;

        /// <summary>
        /// Set only when a thread load finishes, and used as the location for messages written from
        /// this panel; until then it keeps its default value.
        /// </summary>
        public GPSPoint nodeCenter { get; private set; }
        public string messageNodeIndex { get; private set; }
        /// <summary>
        /// Bundles that passed the topic filter for the current node; SortByNewest reorders this
        /// list in place and AddMessage appends to it.
        /// </summary>
        private List<MessageBundle> filteredMessageBundles = new List<MessageBundle>();
        [SerializeField] private Image newestUnderline;
        [SerializeField] private Image popularUnderline;
        [SerializeField] private MessageOSA messageOSA;
        /// <summary>
        /// Remembers the last sort chosen, so the next thread load re-applies it.
        /// </summary>
        private bool sortByNewest = true;

        private void OnSelect(string foo)
        {
            ChatManagers.Instance.uiManager.ShowHashtagPreview(inputTextField);
        }
        private void OnDeselect(string foo)
        {
            ChatManagers.Instance.uiManager.HideHashtagPreview(inputTextField);
        }

        /// <summary>
        /// Registers the focus and submit handlers once per instance; submitting the field sends
        /// the message through OnSubmit.
        /// </summary>
        void Awake()
        {
            inputTextField.onSelect.AddListener(OnSelect);
            inputTextField.onDeselect.AddListener(OnDeselect);
            inputTextField.onSubmit.AddListener(OnSubmit);
        }

        // items
        public void OnPhotoDownloaded(string messageId)
        {
            if (messageOSA.IsInitialized)
            {
                messageOSA.OnPhotoDownloaded(messageId);
            }
        }
        /// <summary>
        /// Collects photo messages from the stored list in its current order. That is the newest
        /// order after SortByNewest, but not after SortByPopular, which sorts copies. The photo
        /// panel opens only if at least one photo is found.
        /// </summary>
        public void ShowPhotoMessagesPanel()
        {
            List<MessageBundle> photoMessages = new List<MessageBundle>();
            foreach(var messageBundle in filteredMessageBundles)
            {
                if (ChatManagers.Instance.cacheManager.chatCache.IsPhoto(messageBundle.messageId))
                {
                    photoMessages.Add(messageBundle);
                }
            }
            if (photoMessages.Count > 0)
            {
                ChatManagers.Instance.uiManager.ShowPhotoThreadPanel(photoMessages);
            }
        }
        /// <summary>
        /// Reads the current filter for each bundle. With NO_FILTER every bundle is kept; with a
        /// filter of "food", only bundles whose topic equals "food" exactly pass, because string
        /// Equals is case-sensitive.
        /// </summary>
        private List<MessageBundle> FilterMessageBundlesByTag(List<MessageBundle> messageBundles)
        {
            List<MessageBundle> filteredMessageBundles = new List<MessageBundle>();
            foreach (MessageBundle messageBundle in messageBundles)
            {
                // keep the message if it matches the current topic filter, or if no filter is set
                if (messageBundle.topic.Equals(ChatManagers.Instance.topicManager.GetCurrentTopicFilter()) ||
                    ChatManagers.Instance.topicManager.GetCurrentTopicFilter().Equals(TopicManager.NO_FILTER))
                {
                    filteredMessageBundles.Add(messageBundle);
                }
            }
            return filteredMessageBundles;
        }

        public void SetThreadMessages(List<MessageBundle> messageBundles, GPSPoint nodeCenter, string messageNodeIndex)
        {
            StartCoroutine(SetThreadMessagesTimed(messageBundles, nodeCenter, messageNodeIndex));
        }

        private IEnumerator SetThreadMessagesTimed(List<MessageBundle> messageBundles, GPSPoint nodeCenter, string messageNodeIndex)
        {
            while (!messageOSA.IsInitialized)
            {
                yield return null;
            }

            // Filtering runs after the wait, so it uses the topic filter that is in effect when
            // the list becomes ready, not the one in effect when the call was made.
            filteredMessageBundles = FilterMessageBundlesByTag(messageBundles);
            this.nodeCenter = nodeCenter;
            this.messageNodeIndex = messageNodeIndex;
            if (sortByNewest)
            {
                SortByNewest();
            }
            else
            {
                SortByPopular();
            }
        }

        /// <summary>
        /// Builds fresh copies of every filtered bundle so that the added local votes do not change
        /// the stored ones. For example, a message with 4 server votes and a cached local vote of
        /// +1 appears with 5 votes in the popular view only.
        /// </summary>
        private List<MessageBundle> GetFilteredMessagesAppendByLocalVotes()
        {
            Dictionary<string, MessageBundle> tempedMessages = new Dictionary<string, MessageBundle>();
            foreach (var messageBundle in filteredMessageBundles)
            {
                var messageContent = new chat.api.ChatMessageLocationContent(
                        messageBundle.chatMessageLocationContent.body,
                        messageBundle.chatMessageLocationContent.userId,
                        messageBundle.chatMessageLocationContent.created,
                        messageBundle.chatMessageLocationContent.votes);
                MessageBundle tempedMessage = new MessageBundle(
                        messageContent,
                        messageBundle.messageId,
                        new com.draconianmarshmallows.geofire.GeoLocation(
                            messageBundle.location.latitude, messageBundle.location.longitude), messageBundle.topic);
                // Dictionary.Add throws ArgumentException if two filtered bundles share a
                // messageId, which would abort the popular sort.
                tempedMessages.Add(messageBundle.messageId, tempedMessage);
            }
            // Only cached votes for messages in this thread are applied; votes for any other
            // message are skipped.
            foreach (var localVoteMessageID in ChatManagers.Instance.cacheManager.chatCache.messageToUserVoteMap)
            {
                if (tempedMessages.ContainsKey(localVoteMessageID.Key))
                {
                    tempedMessages[localVoteMessageID.Key].chatMessageLocationContent.votes += localVoteMessageID.Value;
                }
            }

            // Dictionary value order is not defined, which does not matter here because the caller
            // sorts the result right away.
            return tempedMessages.Values.ToList();
        }
        public override void OnShow()
        {
            if (messageOSA.IsInitialized)
            {
                messageOSA.RefreshVotesForVisibleViews();
            }
        }
        public void SortByNewest()
        {
            // Sorts the stored list in place, so later AddMessage and photo lookups see this
            // order.
            filteredMessageBundles.Sort(new SortByNewest());
            messageOSA.SetItems(filteredMessageBundles);
            newestUnderline.enabled = true;
            popularUnderline.enabled = false;
            sortByNewest = true;
        }
        public void SortByPopular()
        {
            // Works on copies, so filteredMessageBundles keeps its previous order and vote counts.
            var data = GetFilteredMessagesAppendByLocalVotes();
            data.Sort(new SortByPopular());
            messageOSA.SetItems(data);
            popularUnderline.enabled = true;
            newestUnderline.enabled = false;
            sortByNewest = false;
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
        public void GoBack()
        {
            ChatManagers.Instance.uiManager.GoBack();
        }
        /// <summary>
        /// New messages go to the top of the view but to the end of the stored list, so the two
        /// orders differ until the next sort.
        /// </summary>
        public void AddMessage(MessageBundle messageBundle)
        {
            filteredMessageBundles.Add(messageBundle);
            messageOSA.AddItemAt(0, messageBundle);
        }
        public void WriteMessageAtThreadLocation()
        {
            string text = inputTextField.text;
            // Invalid text stays in the field. Valid text is cleared before the write is sent with
            // the device ID and the stored nodeCenter.
            if (ChatUtils.IsMessageBodyValid(text))
            {
                inputTextField.text = string.Empty;
                ChatManagers.Instance.geofireManager.DeviceWriteNewMessage(text, ChatManagers.Instance.deviceUserManager.GetDeviceID(), nodeCenter);
            }
        }
        /// <summary>
        /// The submitted string is ignored; the field's current text is read instead.
        /// </summary>
        private void OnSubmit(string text)
        {
            WriteMessageAtThreadLocation();
        }
    }
}

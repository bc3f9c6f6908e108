using chat.entity;
using chat.manager;
using TMPro;
using UnityEngine;

namespace chat.controller
{
    /// <summary>
    /// A pin for the messages of one geohash cell (one precision layer of GeohashTree). It stands
    /// at the centre of the cell's messages of the current topic and shows their count and how
    /// many are new; tapping it opens them in the thread.
    /// </summary>
    public class PinController : MonoBehaviour
    {
        private MessageNode messageNode;
        private string geohash;
        private int precisionIndex;
        private int notificationCount;
        private TextMeshPro countText;
        private bool hiddenByFilter;
        public Color color { get; private set; }

        public void Init(string tag, GPSPoint location, MessageBundle messageBundle, string geohash, int precisionIndex, Color color)
        {
            this.geohash = geohash;
            this.precisionIndex = precisionIndex;
            this.color = color;
            messageNode = new MessageNode(tag, location, messageBundle);
            notificationCount = 1;
            countText = new GameObject("count").AddComponent<TextMeshPro>();
            countText.transform.SetParent(transform, false);
            countText.color = color;
            // The grid cell is taken once the pin is shown (Start), so a pin hidden at once never
            // pushes a shown one out of its cell.
            TransformConvertorController.Create(gameObject, geohash, TransformManager.pinRank).SetLocationButIgnoreManager(location);
            RefreshCount();
            // Created under a topic filter it doesn't match, it starts hidden as ApplyFilter would
            // leave it; GeohashTree hides it anyway where its layer isn't shown.
            if (!messageNode.ContainsMessagesOfTag(GetFilter()))
            {
                ToggleDisplayAndInteraction(GetFilter());
            }
        }

        private void Start()
        {
            UpdateNodePosition(GetFilter());
        }

        public void AddMessage(string tag, GPSPoint location, MessageBundle messageBundle)
        {
            if (messageNode.ContainsMessageBundle(messageBundle))
            {
                return;
            }
            messageNode.AddMessagePoint(tag, location, messageBundle);
            notificationCount++;
            UpdateNodePosition(GetFilter());
            if (hiddenByFilter)
            {
                ToggleDisplayAndInteraction(GetFilter());
            }
        }

        public void UpdateColor(Color color)
        {
            this.color = color;
            countText.color = color;
        }

        public void SetInvisibileAndNotInteractable()
        {
            hiddenByFilter = false;
            GetComponent<TransformConvertorController>().ReleaseCell();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Moves the pin to the centre of its messages of the topic, where it holds any. A hidden pin
        /// holds no grid cell; it takes one when it is shown.
        /// </summary>
        public void UpdateNodePosition(string tag)
        {
            if (gameObject.activeSelf && messageNode.ContainsMessagesOfTag(tag))
            {
                GetComponent<TransformConvertorController>().SetLocation(messageNode.GetCenter(tag));
            }
            RefreshCount();
        }

        /// <summary>
        /// Shown, and tappable, only while it holds messages of the topic; one hidden for the topic
        /// is shown again when a message of the topic joins it.
        /// </summary>
        public void ToggleDisplayAndInteraction(string tag)
        {
            if (messageNode.ContainsMessagesOfTag(tag))
            {
                gameObject.SetActive(true);
                UpdateNodePosition(tag);
            }
            else
            {
                SetInvisibileAndNotInteractable();
                hiddenByFilter = true;
            }
        }

        public void ReduceNotificationCount(int readCount)
        {
            notificationCount = Mathf.Max(0, notificationCount - readCount);
            RefreshCount();
        }

        public void ShowThread()
        {
            string filter = GetFilter();
            if (!messageNode.ContainsMessagesOfTag(filter))
            {
                return;
            }
            ChatManagers.Instance.uiManager.ShowThread(messageNode.GetMessageIds(filter), messageNode.GetCenter(filter), geohash);
            ChatManagers.Instance.pinAndPhotoManager.geohashTree.ReduceNotificationCount(geohash, precisionIndex, notificationCount);
        }

        private void RefreshCount()
        {
            string count = messageNode.ContainsMessagesOfTag(GetFilter()) ? messageNode.GetCount(GetFilter()).ToString() : "0";
            countText.text = notificationCount > 0 ? string.Format("{0} ({1} new)", count, notificationCount) : count;
        }

        private string GetFilter()
        {
            return ChatManagers.Instance.topicManager.GetCurrentTopicFilter();
        }
    }
}

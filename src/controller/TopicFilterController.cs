using System.Collections.Generic;
using chat.manager;
using chat.utils;
using com.draconianmarshmallows.geofire;
using chat.entity;
using TMPro;
using UnityEngine;

namespace chat.controller
{
    /// <summary>
    /// The topics the user follows (push notifications for the cells around them) and the topic
    /// the map is filtered by.
    /// </summary>
    public class TopicFilterController : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI topicsText;

        /// <summary>
        /// The geohash cell the push topics were last subscribed around.
        /// </summary>
        public string oldGeohash;

        private List<string> subscriptions = new List<string>();

        public void InitTopics(string geohash, List<string> topics)
        {
            oldGeohash = geohash;
            subscriptions = new List<string>(topics);
            RefreshText();
            FollowFix();
        }

        /// <summary>
        /// Moves the push subscriptions of the followed topics to the cells around the fix when it
        /// lies in another topic cell than the one they were made around.
        /// </summary>
        public void FollowFix()
        {
            if (subscriptions.Count > 0 && ChatManagers.Instance.gpsManager.GetGPS() != null && !GetCurrentGeohash().Equals(oldGeohash))
            {
                ChatManagers.Instance.geofireManager.ResubscribeAll(GetCurrentGeohash());
            }
        }

        public List<string> GetSubscriptions()
        {
            return subscriptions;
        }

        public void SelectTopic(string topic)
        {
            ChatManagers.Instance.topicManager.SetCurrentTopicFilter(ChatUtils.ExtractTopic("#" + topic));
            RefreshText();
        }

        public void ClearFilter()
        {
            ChatManagers.Instance.topicManager.SetCurrentTopicFilter(TopicManager.NO_FILTER);
            RefreshText();
        }

        public void SubscribeToTopic(string topic)
        {
            topic = ChatUtils.ExtractTopic("#" + topic);
            if (topic.Length == 0 || subscriptions.Contains(topic))
            {
                return;
            }
            subscriptions.Add(topic);
            ChatManagers.Instance.geofireManager.SubscribeToTopic(topic, GetCurrentGeohash());
            RefreshText();
        }

        public void DropTopic(string topic)
        {
            topic = ChatUtils.ExtractTopic("#" + topic);
            if (subscriptions.Remove(topic))
            {
                ChatManagers.Instance.geofireManager.UnsusbscribeFromTopic(topic, GetCurrentGeohash());
                RefreshText();
            }
        }

        private string GetCurrentGeohash()
        {
            GPSPoint gps = ChatManagers.Instance.gpsManager.GetGPS();
            return GeohashNeighbors.GetGeoHashTopicPrefix(new GeoLocation(gps.latitude, gps.longitude));
        }

        private void RefreshText()
        {
            string filter = ChatManagers.Instance.topicManager.GetCurrentTopicFilter();
            topicsText.text = string.Format("filter: {0} | following: {1}",
                filter.Equals(TopicManager.NO_FILTER) ? "all" : "#" + filter,
                subscriptions.Count == 0 ? "none" : "#" + string.Join(" #", subscriptions));
        }
    }
}

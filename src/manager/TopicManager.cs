namespace chat.manager
{
    /// <summary>
    /// The topic the map and the thread are filtered by.
    /// </summary>
    public class TopicManager
    {
        public const string NO_FILTER = "NO_FILTER";

        private string currentTopicFilter = NO_FILTER;

        public string GetCurrentTopicFilter()
        {
            return currentTopicFilter;
        }

        public void SetCurrentTopicFilter(string topic)
        {
            currentTopicFilter = topic;
            ChatManagers.Instance.pinAndPhotoManager.geohashTree.ApplyFilter(topic);
        }
    }
}

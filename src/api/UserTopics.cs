using System.Collections.Generic;

namespace chat.api
{
    /// <summary>
    /// The topics a user follows and the geohash cell their push subscriptions were made around.
    /// </summary>
    public class UserTopics
    {
        public string geohash;
        public List<string> topics;

        public UserTopics(string geohash, List<string> topics)
        {
            this.geohash = geohash;
            // The database keeps no empty list, so a record read back without one follows none.
            this.topics = topics ?? new List<string>();
        }
    }
}

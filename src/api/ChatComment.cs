/*
 * Holds one comment on a message and turns it into the dictionary written to the database. One
 * public constructor takes a server timestamp placeholder and the other a known creation time.
 * ToMap writes whichever was given under "created", and writes the location as a nested
 * latitude/longitude map.
 */
using System.Collections.Generic;
using chat.entity;
using Newtonsoft.Json;

namespace chat.api
{
    /// <summary>
    /// A comment on a message. Built with ServerValue.Timestamp, ToMap writes that placeholder for
    /// the server to fill in.
    /// </summary>
    public class ChatComment
    {
        public string body;
        public string userId;
        public long created;
        public GPSPoint location;

        private object serverTimestamp;

        /// <summary>
        /// Lets Newtonsoft.Json build the object when a comment is read back and fill its public
        /// fields. serverTimestamp stays null then, so ToMap writes the created value that was
        /// read.
        /// </summary>
        [JsonConstructor]
        private ChatComment()
        {
        }

        public ChatComment(string body, string userId, object serverTimestamp, GPSPoint location)
        {
            this.body = body;
            this.userId = userId;
            this.serverTimestamp = serverTimestamp;
            this.location = location;
        }

        public ChatComment(string body, string userId, long created, GPSPoint location)
        {
            this.body = body;
            this.userId = userId;
            this.created = created;
            this.location = location;
        }

        public Dictionary<string, object> ToMap()
        {
            // location must not be null: ToMap reads its latitude and longitude, so a null
            // location makes it throw.
            return new Dictionary<string, object>
            {
                { "body", body },
                { "userId", userId },
                { "created", serverTimestamp ?? created },
                { "location", new Dictionary<string, object> { { "latitude", location.latitude }, { "longitude", location.longitude } } }
            };
        }
    }
}

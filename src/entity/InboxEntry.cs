/*
 * Holds one inbox record: when the message was created, when a comment was last written and how
 * many comments are unread. It converts that record to a dictionary and checks whether the message
 * is still within the configured lifespan.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using chat.utils;
using chat.manager;

namespace chat.entity
{
    public class InboxEntry
    {
        [JsonProperty]
        public long created;

        [JsonProperty]
        public long timestampOfLastCommentWrite;

        [JsonProperty]
        public int unreadCommentCount;

        public InboxEntry(long created)
        {
            this.created = created;
            // A new entry counts its creation as its last comment write.
            this.timestampOfLastCommentWrite = created;
            this.unreadCommentCount = 0;
        }

        [JsonConstructor]
        private InboxEntry()
        {

        }

        /// <summary>
        /// The keys match the field names, so this dictionary mirrors the JSON shape.
        /// </summary>
        public Dictionary<string, object> ToDictionary()
        {
            return new Dictionary<string, object>
            {
                { "created",  created},
                { "timestampOfLastCommentWrite",  timestampOfLastCommentWrite},
                { "unreadCommentCount",  unreadCommentCount}
            };
        }

        public bool IsMessageActive()
        {
            // This is the message age, taken as the current timestamp minus created. The message
            // is active while that age stays below the lifespan from chatSettingsManager.
            long interval = TimeUtils.GetTimestampinMS() - created;
            return interval < ChatManagers.Instance.chatSettingsManager.GetMessageLifespan();
        }

        public int GetUnreadCount()
        {
            return unreadCommentCount;
        }
    }
}

using System.Collections.Generic;

namespace chat.api
{
    /// <summary>
    /// The content of a message (and of a photo) in the geo collections. A copy built with
    /// ServerValue.Timestamp writes that placeholder, so the server fills in the creation time.
    /// </summary>
    public class ChatMessageLocationContent : BaseLocationContent
    {
        public string body;
        public string userId;
        public long created;
        public long votes;

        private object serverTimestamp;

        public ChatMessageLocationContent(string body, string userId, object serverTimestamp)
        {
            this.body = body;
            this.userId = userId;
            this.serverTimestamp = serverTimestamp;
        }

        public ChatMessageLocationContent(string body, string userId, long created) : this(body, userId, created, 0)
        {
        }

        public ChatMessageLocationContent(string body, string userId, long created, long votes)
        {
            this.body = body;
            this.userId = userId;
            this.created = created;
            this.votes = votes;
        }

        public override Dictionary<string, object> toMap()
        {
            var output = base.toMap();
            output.Add("body", body);
            output.Add("userId", userId);
            output.Add("created", serverTimestamp ?? created);
            output.Add("votes", votes);
            return output;
        }
    }
}

using System;
using System.Collections.Generic;
using chat.api;
using com.draconianmarshmallows.geofire;
using Firebase.Database;

namespace chat.manager
{
    /// <summary>
    /// Reads a geo entry of the message or photo collection: its "l" pair and its content.
    /// </summary>
    public class MessageLocationParser : ILocationParser
    {
        public GeoLocation parse(DataSnapshot snapshot)
        {
            var l = (List<object>)snapshot.Child("l").Value;
            DataSnapshot content = snapshot.Child("content");
            var chatMessageLocationContent = new ChatMessageLocationContent(
                (string)content.Child("body").Value,
                (string)content.Child("userId").Value,
                Convert.ToInt64(content.Child("created").Value),
                Convert.ToInt64(content.Child("votes").Value));
            return new GeoLocation(Convert.ToDouble(l[0]), Convert.ToDouble(l[1]), chatMessageLocationContent);
        }
    }
}

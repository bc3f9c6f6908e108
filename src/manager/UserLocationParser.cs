/*
 * Turns one users-collection snapshot into a GeoLocation. Latitude and longitude come from the
 * first two items of its "l" list, and skin name, last-action time and visibility come from its
 * "content" child.
 */
using System;
using System.Collections.Generic;
using chat.api;
using com.draconianmarshmallows.geofire;
using Firebase.Database;

namespace chat.manager
{
    /// <summary>
    /// Reads a geo entry of the users collection: its "l" pair and its content.
    /// </summary>
    public class UserLocationParser : ILocationParser
    {
        public GeoLocation parse(DataSnapshot snapshot)
        {
            var l = (List<object>)snapshot.Child("l").Value;
            DataSnapshot content = snapshot.Child("content");
            var chatUserLocationContent = new ChatUserLocationContent(
                (string)content.Child("skinName").Value,
                Convert.ToInt64(content.Child("lastAction").Value),
                Convert.ToBoolean(content.Child("isVisible").Value));
            return new GeoLocation(Convert.ToDouble(l[0]), Convert.ToDouble(l[1]), chatUserLocationContent);
        }
    }
}

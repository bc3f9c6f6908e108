/*
 * Pairs a user's static profile and id with their latest geo location. Only UpdateLocation can
 * replace the location.
 */
using chat.api;
using com.draconianmarshmallows.geofire;

namespace chat.entity
{
    public class UserBundle
    {
        public readonly ChatUserStatic chatUser;
        public readonly string userId;
        public GeoLocation location { get; private set; }
        
        public UserBundle(ChatUserStatic chatUser, string userId, GeoLocation location)
        {
            this.chatUser = chatUser;
            this.userId = userId;
            this.location = location;
        }

        /// <summary>
        /// The stored location is replaced outright; no earlier value is kept.
        /// </summary>
        public void UpdateLocation(GeoLocation location)
        {
            this.location = location;
        }
    }
}
